using BelviLix.AutoDesign.Models.Interfaces;

namespace SyveRia.Adapter.Interfaces
{
    /// <summary>
    /// Interface for providers of the routing parameter together with optional custom value providers.
    /// </summary>
    public interface IDesignParameterProvider
    {
        /// <summary>The parameter to route with.</summary>
        IMADParameter Parameter { get; }

        /// <summary>Optional custom room cost provider.</summary>
        IRoomCostProvider CustomRoomCostProvider { get; }

        /// <summary>Optional custom room type discount provider.</summary>
        IRoomTypeDiscountProvider CustomRoomTypeDiscountProvider { get; }

        /// <summary>Optional custom option value provider.</summary>
        IOptionValueProvider CustomOptionValueProvider { get; }
    }
}
