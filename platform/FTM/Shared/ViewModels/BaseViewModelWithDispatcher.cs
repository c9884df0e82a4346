using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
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

        /// <summary>Runs the action on the view's thread; the task ends when it has run.</summary>
        protected Task ExecuteTask(Action action)
        {
            return ExecuteTask(() =>
            {
                action();
                return Task.FromResult(0);
            });
        }

        /// <summary>Runs the asynchronous action on the view's thread; the task ends when the action's task ends.</summary>
        protected Task ExecuteTask(Func<Task> action)
        {
            if (_dispatcher.CheckAccess())
            {
                return action();
            }

            var started = new TaskCompletionSource<Task>();
            _dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    started.SetResult(action());
                }
                catch (Exception e)
                {
                    started.SetException(e);
                }
            }));
            return started.Task.Unwrap();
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
