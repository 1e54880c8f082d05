/*
 * Runs an async delegate to completion and blocks the caller until it finishes, returning its
 * result or rethrowing its exception. The delegate starts on the default thread-pool scheduler,
 * not on the caller's context.
 */
namespace UnderfloorHeating.Common.Helpers
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public static class AsyncUtil
    {
        private static readonly TaskFactory _taskFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);

        public static void RunSync(Func<Task> task)
        {
            _taskFactory
                .StartNew(task)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }

        public static TResult RunSync<TResult>(Func<Task<TResult>> task)
        {
            return _taskFactory
                .StartNew(task)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }
    }
}
