using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace FTM.Shared.ViewModels
{
    /// <summary>A view model that runs its view's changes on the thread that made it (the view's dispatcher).</summary>
    public abstract class BaseViewModelWithDispatcher : ViewModelBase
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>Runs the action on the view's thread: at once when called there, else queued.</summary>
        protected void Execute(Action action)
        {
            if (_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>Makes the command of the calling property and keeps it there.</summary>
        protected RelayCommand CreateCommand(Action execute, Func<bool> canExecute = null, [CallerMemberName] string name = null)
        {
            var command = new RelayCommand(execute, canExecute);
            Set(command, name);
            return command;
        }
    }
}
