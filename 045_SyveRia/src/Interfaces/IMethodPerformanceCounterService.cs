/*
 * Records per-method invocation times into a summary, which Reset clears.
 */
using SyveRia.Models;

namespace SyveRia.Interfaces
{
    public interface IMethodPerformanceCounterService
    {
        MethodInvocationSummary MethodInvocationSummary { get; }
        void InsertForMethod(string methodName, long invocationTime);
        void Reset();
    }
}
