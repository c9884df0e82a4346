using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace FTM.Shared.ViewModels
{
    /// <summary>A view model whose properties keep their values by name and tell the view when they change.</summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected T Get<T>([CallerMemberName] string name = null)
        {
            return _values.TryGetValue(name, out var value) ? (T)value : default(T);
        }

        /// <summary>Stores the value of the calling property; a change is told to the view.</summary>
        protected void Set<T>(T value, [CallerMemberName] string name = null)
        {
            if (_values.TryGetValue(name, out var old) && Equals(old, value))
            {
                return;
            }

            _values[name] = value;
            RaisePropertyChanged(name);
        }

        protected void RaisePropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>Makes the command of the calling property (or the one named) and keeps it there.</summary>
        protected RelayCommand CreateCommand(Action execute, Func<bool> canExecute = null, [CallerMemberName] string name = null)
        {
            var command = new RelayCommand(execute, canExecute);
            Set(command, name);
            return command;
        }

        /// <summary>Makes the command kept under the name given and keeps it there.</summary>
        protected RelayCommand CreateCommand(Action execute, string name)
        {
            return CreateCommand(execute, null, name);
        }

        /// <summary>Makes the command with a parameter of the calling property (or the one named) and keeps it there.</summary>
        protected RelayCommand<T> CreateCommand<T>(Action<T> execute, [CallerMemberName] string name = null)
        {
            var command = new RelayCommand<T>(execute);
            Set(command, name);
            return command;
        }
    }

    /// <summary>A command that runs an action.</summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        /// <summary>Tells the controls bound to the command to ask CanExecute again.</summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Execute(object parameter) => _execute();
    }

    /// <summary>A command that runs an action with the command's parameter.</summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke((T)parameter) ?? true;

        /// <summary>Tells the controls bound to the command to ask CanExecute again.</summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Execute(object parameter) => _execute((T)parameter);
    }
}
