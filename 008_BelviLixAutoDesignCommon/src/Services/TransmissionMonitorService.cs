/*
 * Tracks in-flight transmissions by Guid. Start registers one with an optional context, and End
 * stamps a UTC end time and moves it into a bounded completed list. Start and End change the
 * shared collections under accessLock. During application shutdown, OnApplicationClosing blocks
 * and polls every 50 ms until no transmissions remain or the granted time runs out.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Models.Events;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace BelviLix.AutoDesign.Common.Services
{
    public class TransmissionMonitorService : ITransmissionMonitorService
    {
        private readonly object accessLock = new object();

        public int OnGoingTransmissionsCount => Transmissions.Count;

        public bool HasOnGoingTransmissions => OnGoingTransmissionsCount > 0;

        /// <summary>
        /// Upper bound on the number of entries kept in Completed.
        /// </summary>
        private readonly int MaxHistory = 100;

        private List<Transmission> Completed { get; } = new List<Transmission>();

        private Dictionary<Guid, Transmission> Transmissions { get; } = new Dictionary<Guid, Transmission>();

        public void OnApplicationClosing(object sender, ApplicationClosingArgs args)
        {
            if (args == null)
                throw new ArgumentNullException(nameof(args));

            if (OnGoingTransmissionsCount <= 0)
                return;

            var timeRemaining = args.TimeRemaining;
            if ( timeRemaining <= TimeSpan.Zero )
                return;

            // The token source cancels itself once timeRemaining has elapsed. The pending
            // Task.Delay then throws OperationCanceledException, which ends the wait. For example,
            // 2 seconds allows roughly 40 polls before the method returns with transmissions still
            // open.
            var tokenSource = new CancellationTokenSource(timeRemaining);
            var token = tokenSource.Token;
            while (OnGoingTransmissionsCount > 0 && !token.IsCancellationRequested)
            {
                try
                {
                    Task.Delay(50, token).GetAwaiter().GetResult();
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }

        public Guid Start(object context = null)
        {
            lock (accessLock)
            {
                var id = Guid.NewGuid();
                var transmission = new Transmission(id);
                transmission.Context = context;
                Transmissions[id] = transmission;
                return id;
            }
        }

        public void End(Guid id)
        {
            lock (accessLock)
            {
                // Unknown or already ended ids are ignored, so calling End twice is harmless.
                if (!Transmissions.ContainsKey(id))
                    return;

                var transmission = Transmissions[id];
                if (Transmissions.Remove(id))
                {
                    transmission.End = DateTime.UtcNow;
                    Completed.Add(transmission);
                    // Trims by cutting every entry from index MaxHistory onward. With 101 entries,
                    // the entry at index 100, which is the one just added, is removed.
                    if(Completed.Count > MaxHistory)
                    {
                        Completed.RemoveRange(MaxHistory, Completed.Count - MaxHistory);
                    }
                }
            }
        }
    }
}
