/*
 * Says whether configuration is not loaded yet, loaded offline, or loaded online.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum ConfigLoadStatus
    {
        NotLoaded,
        Offline,
        Online
    }
}
