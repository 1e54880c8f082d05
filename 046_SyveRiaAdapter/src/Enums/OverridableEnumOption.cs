namespace SyveRia.Adapter.Enums
{
    /// <summary>
    /// AutoRouting enum options that could be overridden via <see cref="SyveRia.Adapter.Interfaces.IOptionValueProvider"/>;
    /// no modelled options type has one yet.
    /// </summary>
    public enum OverridableEnumOption
    {
    }
}
