// Behaviour flags written into a part's behaviour list (as their integer values).
namespace BelviLix.Plugins.Common
{
    public enum Behavior
    {
        ShuntValveConfTypeDisabledInPP = 1,
        ShuntValveKVValuesDisabledInPP = 2,
        ShuntSizingFlowDisabledInPP = 3,
        ShuntTempDiffDisabledinPP = 4
    }
}
