using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;

namespace BelviLix.AutoDesign.Common.Services
{
    /// <summary>
    /// Holds the app's and the routing's current state for the whole process. No order of states
    /// is enforced: every transition is allowed.
    /// </summary>
    public class MADStateMachine : IMADStateMachine
    {
        public MADAppState AppState { get; set; }

        public MADRoutingState RoutingState { get; set; }

        public bool IsTransitionAllowed(MADAppState to) => true;

        public bool IsTransitionAllowed(MADRoutingState to) => true;
    }
}
