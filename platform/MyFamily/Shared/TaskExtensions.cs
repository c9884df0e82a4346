using System.Threading.Tasks;

namespace MyFamily.Shared
{
    /// <summary>Helpers for background tasks whose failures are not to be reported.</summary>
    public static class TaskExtensions
    {
        /// <summary>Observes the task's exception, so an unobserved failure is not raised later.</summary>
        public static Task IgnoreExceptions(this Task task)
        {
            task.ContinueWith(t => { _ = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
            return task;
        }

        /// <summary>Observes the task's exception, so an unobserved failure is not raised later.</summary>
        public static Task<T> IgnoreExceptions<T>(this Task<T> task)
        {
            ((Task) task).IgnoreExceptions();
            return task;
        }
    }
}
