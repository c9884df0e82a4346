/*
 * A command whose CanExecute asks an optional callback, true when none is given, and whose Execute
 * runs the action, ignoring the parameter.
 */
using System;
using System.Windows.Input;

namespace FTM.Shared.ViewModels
{
    /// <summary>A WPF command whose controls ask CanExecute again whenever WPF re-queries its commands (CommandManager.InvalidateRequerySuggested).</summary>
    public class RelayCommandEx : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommandEx(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Handlers join CommandManager.RequerySuggested, so WPF's own re-queries reach them and no
        /// RaiseCanExecuteChanged is needed.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        public void Execute(object parameter) => _execute();
    }
}
