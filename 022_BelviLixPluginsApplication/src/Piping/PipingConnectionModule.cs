using BelviLix.Plugins.Application.ConnectionModule;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Models.Pump;

namespace BelviLix.Plugins.Application.Piping
{
    /// <summary>
    ///     Implements connection module functionalities,
    ///     which are related to pump operations.
    /// </summary>
    public abstract class PipingConnectionModule : BaseConnectionModule
    {
        /// <summary>
        /// Returns the pump to insert, or null to end the insert command without inserting.
        /// </summary>
        public abstract BelviLix.Plugins.Models.Pump.Pump StartInsertPumpOperation(PumpPipeworkSelectionViewModel viewModel);

    }
}
