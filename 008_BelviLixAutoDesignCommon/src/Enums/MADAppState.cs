/*
 * Top-level application states, held by the state machine and checked before each change.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum MADAppState
    {
        NONE,
        ERROR,
        INITERROR,
        INITIALIZING,
        IDLE,
        BUSY,
        USERINTERACTION,
        WAITINGREMOTE,
        CLOSING,
    }
}
