using SyveRia.Adapter.Enums;
using System;

namespace SyveRia.Adapter.Interfaces
{
    /// <summary>
    /// Interface for custom option(s) value providers,
    /// should any specific routing preference value be used during routing.
    /// </summary>
    public interface IOptionValueProvider
    {
        /// <summary>Gets the value for given option of type <see cref="double"/>, possibly <paramref name="currentValue"/> of the same option.</summary>
        double GetValue(OverridableDoubleOption opt, double currentValue);

        /// <summary>Gets the value for given <paramref name="opt"/>, possibly a <paramref name="currentValue"/> of the same option.</summary>
        TEnum GetValue<TEnum>(OverridableEnumOption opt, TEnum currentValue) where TEnum: Enum;
    }
}
