/*
 * Tracks ongoing transmissions. Start returns an id and End closes the transmission with that id;
 * the service also handles application closing.
 */
using BelviLix.AutoDesign.Common.Models.Events;
using System;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface ITransmissionMonitorService
    {
        bool HasOnGoingTransmissions { get;  }
        void OnApplicationClosing(object sender, ApplicationClosingArgs args);

        Guid Start(object context = null);
        void End(Guid id);
    }
}
