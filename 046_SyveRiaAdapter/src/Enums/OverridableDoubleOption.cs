namespace SyveRia.Adapter.Enums
{
    /// <summary>AutoRouting parameters, possible to override with a custom value via <see cref="SyveRia.Adapter.Interfaces.IOptionValueProvider"/></summary>
    public enum OverridableDoubleOption
    {
        /// <summary>
        /// Values of these options can be replaced through IOptionValueProvider.GetValue.
        /// </summary>
        PreferWallsFactor,
        BendFactor,
        ObstacleCostFactor
    }
}
