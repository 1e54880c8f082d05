/*
 * Accumulates invocation times per method name and produces summaries of them. Every read or write
 * of the dictionary is done inside one shared lock.
 */
namespace SyveRia.Services
{
    using SyveRia.Interfaces;
    using SyveRia.Models;
    using System.Collections.Generic;
    using System.Linq;

    public class MethodPerformanceCounterService : IMethodPerformanceCounterService
    {
        private readonly Dictionary<string, MethodInvocationInfo> _miDict;
        private readonly object threadLock = new object();

        public MethodPerformanceCounterService()
        {
            // 100 is only the initial capacity, and the dictionary grows beyond it as needed.
            _miDict = new Dictionary<string, MethodInvocationInfo>(100);
        }

        public MethodInvocationSummary MethodInvocationSummary
        {
            get
            {
                lock (threadLock)
                {
                    // The list of entries is taken inside the lock, so it cannot change while it
                    // is being copied.
                    return new MethodInvocationSummary(_miDict.Values.ToList());
                }
            }
        }

        public void InsertForMethod(string methodName, long invocationTime)
        {
            lock (threadLock)
            {
                // The first call for a name creates its entry. Names are matched with the
                // dictionary's default comparer, which is case-sensitive, and a null name throws.
                if (!_miDict.ContainsKey(methodName))
                {
                    _miDict.Add(methodName, new MethodInvocationInfo(methodName));
                }

                _miDict[methodName].AddInvocation(invocationTime);
            }
        }

        public void Reset()
        {
            lock (threadLock)
            {
                // Clear removes every method entry, so the next summary starts empty.
                _miDict.Clear();
            }
        }
    }
}
