using BelviLix.AutoDesign.Models.Enums;
using System.Collections.Generic;

namespace SyveRia.Adapter.Interfaces
{
    /// <summary>
    /// Interface for room type discount providers, should any custom room discount should be used during routing.
    /// </summary>
    public interface IRoomTypeDiscountProvider
    {
        /// <summary>
        /// Gets the complete discounts dictionary to apply during serial routing. 
        /// </summary>
        Dictionary<RoomType, int> GetRoomTypeDiscounts();
    }
}
