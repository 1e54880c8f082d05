/*
 * Holds an integer discount per room type, filled by reflection from any parameter object, and
 * reads through an indexer that yields 0 for room types never set.
 */
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using SyveRia.Adapter.Interfaces;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SyveRia.Adapter.Services;

public class RoomTypeDiscountProvider : IRoomTypeDiscountProvider
{
    Dictionary<RoomType, int> mappingDiscountValues = new Dictionary<RoomType, int>();

    public RoomTypeDiscountProvider()
    {

    }

    /// <summary>
    /// Existing entries are not cleared, so a room type with no matching property keeps any value
    /// set earlier.
    /// </summary>
    public void Initialize(object userParameters)
    {
        foreach (RoomType type in Enum.GetValues(typeof(RoomType)))
        {
            // For an enum member X this looks up a public property named XDiscount; the unboxing
            // cast to int throws if that property's value is not an int.
            var propertyInfo = userParameters.GetType().GetProperty(type.ToString("G") + "Discount");
            if (propertyInfo != null)
            {
                this[type] = (int)propertyInfo.GetValue(userParameters);
            }
        }
    }

    public int this[RoomType roomType]
    {
        get
        {
            if (!mappingDiscountValues.ContainsKey(roomType))
            {
                return 0;
            }
            return mappingDiscountValues[roomType];
        }
        set
        {
            if (!mappingDiscountValues.ContainsKey(roomType))
            {
                mappingDiscountValues.Add(roomType, value);
            }
            // Once the key exists this assignment overwrites it, so setting the same room type
            // twice keeps the last value.
            mappingDiscountValues[roomType] = value;
        }
    }

    public Dictionary<RoomType, int> GetRoomTypeDiscounts()
    {
        // Returns the live dictionary, so a caller's changes show up in later indexer reads.
        return mappingDiscountValues;
    }
}
