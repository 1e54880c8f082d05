using System;
using System.Collections.Generic;
using System.Linq;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;

namespace BelviLix.AutoDesign.Common.Services.Auth;

/// <summary>
/// Brute force protection for non-authenticated calls to exposed API (authentication primarily).
/// </summary>
public class BruteForceProtectionService : IBruteForceProtectionService
{
    #region Private fields
    private readonly object accessLock = new object();
    /// <summary>
    /// Each recent attempt adds one second. For example, a fourth attempt within a minute waits 3
    /// s.
    /// </summary>
    private readonly TimeSpan delayIncrement = new TimeSpan(0, 0, 1);
    /// <summary>
    /// Attempts older than one minute no longer count toward the delay.
    /// </summary>
    private readonly TimeSpan accessHistorySpan = new TimeSpan(0, 1, 0);
    private Dictionary<string, List<DateTime>> AccessHistory = new Dictionary<string, List<DateTime>>();
    #endregion

    #region Public methods
    /// <summary>
    /// Get longest delay per access request.
    /// </summary>
    public TimeSpan GetDelay(string id)
    {
        lock (accessLock)
        {
            DateTime now = DateTime.UtcNow;

            // Drop access records that are older than the history span, and ids without any remaining records.
            foreach (string key in AccessHistory.Keys.ToList())
            {
                List<DateTime> history = AccessHistory[key];
                history.RemoveAll(r => (r + accessHistorySpan) < now);
                if (history.Count == 0)
                    AccessHistory.Remove(key);
            }

            List<DateTime> requests;
            if (AccessHistory.ContainsKey(id))
            {
                requests = AccessHistory[id];
            }
            else
            {
                requests = new List<DateTime>();
                AccessHistory.Add(id, requests);
            }

            // The delay depends on the attempts made before this one; the first attempt in a
            // window waits zero.
            TimeSpan delay = TimeSpan.FromTicks(delayIncrement.Ticks * requests.Count);
            // Every call counts as an attempt, whether or not the login that follows succeeds.
            requests.Add(now);

            return delay;
        }
    }
    #endregion
}
