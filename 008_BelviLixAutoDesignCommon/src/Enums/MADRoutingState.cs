/*
 * Routing states kept beside the app state. The state machine holds one and checks each move to
 * another.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum MADRoutingState
    {
        NONE,
        ERROR,
        INITERROR,
        INITIALIZING,
        IDLE,
        PENDING,
        PROCESSING,
        VALIDATING,
        PREPARING,
        ROUTING,
        USERINTERACTION,
        FINISHING,
        BUSY,
        WAITINGREMOTE,
        CLOSING
    }
}
