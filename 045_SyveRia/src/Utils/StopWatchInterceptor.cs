/*
 * Times each intercepted call and reports it to the method performance counter service. Intercept
 * starts a fresh Stopwatch, lets the call proceed, and in the finally block records the elapsed
 * time under the method's name. Calls that throw are recorded too before the exception propagates.
 */
using Castle.DynamicProxy;
using SyveRia.Interfaces;
using System;
using System.Diagnostics;

namespace SyveRia.Utils
{
    public class StopWatchInterceptor : IInterceptor
    {
        private readonly IMethodPerformanceCounterService _methodPerformanceCounterService;
        /// <summary>
        /// Not used for timing; each call uses its own local stopwatch, so overlapping calls on one
        /// interceptor instance do not share it.
        /// </summary>
        private Stopwatch _stopwatch;

        [DebuggerHidden]
        static StopWatchInterceptor()
        {
            // Runs once per process, before the first use of the type, and writes the timer
            // resolution to the console.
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
            Stopwatch stopwatch = new Stopwatch();

            try
            {
                stopwatch.Start();
                invocation.Proceed();
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace; the finally block still
                // records the time.
                throw;
            }
            finally
            {
                stopwatch.Stop();
                // ElapsedMilliseconds is whole milliseconds, so calls under 1 ms are recorded as
                // 0.
                elapsedTime = stopwatch.ElapsedMilliseconds;
                // Only the method name is passed, not the declaring type, so same-named methods on
                // different services are reported under one name.
                _methodPerformanceCounterService.InsertForMethod(invocation.Method.Name, elapsedTime);
            }
        }
    }
}
