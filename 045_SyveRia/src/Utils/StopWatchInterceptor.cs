using Castle.DynamicProxy;
using SyveRia.Interfaces;
using System;
using System.Diagnostics;

namespace SyveRia.Utils
{
    /// <summary>
    /// Times each intercepted call and records the elapsed milliseconds under the method name.
    /// </summary>
    public class StopWatchInterceptor : IInterceptor
    {
        private readonly IMethodPerformanceCounterService _methodPerformanceCounterService;
        /// <summary>
        /// Stopwatch is an instance field, so overlapping calls on one interceptor instance share
        /// it.
        /// </summary>
        private Stopwatch _stopwatch;

        [DebuggerHidden]
        static StopWatchInterceptor()
        {
            Console.WriteLine(string.Format("Is timer high resolution: {0}", Stopwatch.IsHighResolution));
        }

        [DebuggerHidden]
        public StopWatchInterceptor(IMethodPerformanceCounterService methodPerformanceCounterService)
        {
            _methodPerformanceCounterService = methodPerformanceCounterService;
        }

        [DebuggerHidden]
        public virtual void Intercept(IInvocation invocation)
        {
            long elapsedTime;

            try
            {
                // Started inside the try so the finally always has a running stopwatch to stop.
                _stopwatch = Stopwatch.StartNew();
                invocation.Proceed();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs on both success and exception, so failed calls are recorded as well.
                _stopwatch.Stop();
                elapsedTime = _stopwatch.ElapsedMilliseconds;
                // Only the method name is recorded, so overloads and methods of the same name on
                // different services share one entry.
                _methodPerformanceCounterService.InsertForMethod(invocation.Method.Name, elapsedTime);
            }
        }
    }
}
