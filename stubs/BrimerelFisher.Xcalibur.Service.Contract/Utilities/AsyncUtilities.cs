// Stand-in for the task helpers of the service utilities (not available here); see README.md.
using System;
using System.Threading.Tasks;

namespace Brimerel.Xcalibur.Service.Utilities
{
    /// <summary>
    /// Helpers for tasks.
    /// </summary>
    public static class AsyncUtilities
    {
        /// <summary>
        /// Lets the task run without waiting for it; when it fails, its exception is passed to
        /// <paramref name="onError"/>.
        /// </summary>
        public static void FireAndForget(Task task, Action<Exception> onError)
        {
            task.ContinueWith(
                t => onError?.Invoke(t.Exception?.InnerExceptions.Count == 1 ? t.Exception.InnerException : t.Exception),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
