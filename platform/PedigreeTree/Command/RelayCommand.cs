using System;

namespace PedigreeTree.Command
{
    /// <summary>The pedigree view's name for the command that runs an action (FTM.Shared.ViewModels.RelayCommand).</summary>
    public class RelayCommand : FTM.Shared.ViewModels.RelayCommand
    {
        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : base(execute, canExecute)
        {
        }
    }
}
