/*
 * Holds the app and routing states and says whether a move to a given state is allowed.
 */
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface IMADStateMachine
    {
        MADAppState AppState { get; set; }
        MADRoutingState RoutingState { get; set; }

        bool IsTransitionAllowed(MADAppState to);
        bool IsTransitionAllowed(MADRoutingState to);
    }
}
