/*
 * Collects timing samples per method name and sums them into a summary of total time and call
 * count. MethodInvocationInfo holds the samples of one name, and MethodInvocationSummary
 * aggregates a list of those values.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SyveRia.Models
{
    public readonly struct MethodInvocationInfo
    {
        public MethodInvocationInfo(string name)
        {
            Name = name;
            _invocationTimes = new List<long>();
        }
        /// <summary>
        /// The struct is readonly but this list reference is shared by every copy, so AddInvocation
        /// on a copy is seen by all copies; a default-constructed value has a null list.
        /// </summary>
        private readonly List<long> _invocationTimes;
        public string Name { get; }
        public int Count => _invocationTimes.Count;
        public long TotalTimeMs => _invocationTimes.Sum();
        /// <summary>
        /// Max, Min and Average throw on an empty list while Sum gives 0; AvgTimeMs truncates, e.g.
        /// samples 3 and 4 average 3.5 and give 3.
        /// </summary>
        public long MaxTimeMS => _invocationTimes.Max();
        public long MinTimeMs => _invocationTimes.Min();
        public long AvgTimeMs => (int)_invocationTimes.Average(); 

        public void AddInvocation(long timeMs)
        {
            _invocationTimes.Add(timeMs);
        }
    }

    [DebuggerDisplay("Spent {TotalTimeMs}ms in {TotalCount} methods in total")]
    public class MethodInvocationSummary
    {
        private List<MethodInvocationInfo> _methodInvocationInfos;
        public MethodInvocationSummary(List<MethodInvocationInfo> methodInvocationInfos)
        {
            _methodInvocationInfos = methodInvocationInfos;
        }

        public long TotalTimeMs => _methodInvocationInfos.Sum(mii => mii.TotalTimeMs);
        public int TotalCount => _methodInvocationInfos.Sum(mii => mii.Count);
        
        public List<(string, long)> MethodInvocationTotalTimes => _methodInvocationInfos
            .Select(mii => (mii.Name, mii.TotalTimeMs)).ToList();
    }
}
