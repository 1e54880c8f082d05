/*
 * Computes a growing delay per caller id from how often that id called within the last minute,
 * recording each call in a shared in-memory history guarded by one lock.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using System;
using System.Collections.Generic;


namespace BelviLix.AutoDesign.Common.Services.Auth
{
    using AccessHistoryCollection = Dictionary<string, List<DateTime>>;

    internal class BruteForceProtectionService : IBruteForceProtectionService
    {
        private readonly object accessLock = new object();
        private readonly TimeSpan delayIncrement = new TimeSpan(0, 0, 1);
        private readonly TimeSpan accessHistorySpan = new TimeSpan(0, 1, 0);
        private AccessHistoryCollection AccessHistory = new AccessHistoryCollection();

        /// <summary>
        /// Example: an id with three recorded calls in the past minute gets a 3-second delay and a
        /// fourth timestamp, while its first call ever gets zero; a null id throws
        /// ArgumentNullException from the dictionary.
        /// </summary>
        public TimeSpan GetDelay(string id)
        {
            DateTime now;
            List<DateTime> ids;
            int i;
            TimeSpan delay;
            lock (accessLock)
            {
                now = DateTime.UtcNow;
                if (AccessHistory.ContainsKey(id))
                    ids = AccessHistory[id];
                else
                {
                    ids = new List<DateTime>();
                    AccessHistory.Add(id, ids);
                }

                // Scans from the newest end and removes every entry older than one minute.
                for (i = ids.Count - 1; i >= 0; i--)
                {
                    // An entry is kept while its time plus one minute is not earlier than now, so
                    // an entry exactly one minute old still counts.
                    if (!(ids[i] + accessHistorySpan < now))
                    {
                        continue;
                    }
                    else
                    {
                        ids.RemoveAt(i);
                    }
                }

                delay = delayIncrement;
                // The current access is recorded after the delay is computed from the earlier ones.
                delay = TimeSpan.FromTicks(delay.Ticks * ids.Count);
                ids.Add(now);
            }

            return delay;
        }
    }
}
