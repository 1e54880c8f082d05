// Flow unit conversion between l/s (the unit the products are stored in) and the unit the add-on's project shows.
using System;

namespace BelviLix.Plugins.Common
{
    public static class UnitConverter
    {
        /// <summary>How many l/s one of the unit is; an unknown unit counts as l/s.</summary>
        private static float LitersPerSecondPerUnit(string unit)
        {
            switch ((unit ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "m3/h":
                case "m³/h":
                    return 1f / 3.6f;
                case "m3/s":
                case "m³/s":
                    return 1000f;
                case "l/min":
                    return 1f / 60f;
                case "l/h":
                    return 1f / 3600f;
                default:
                    return 1f;
            }
        }

        public static float LitersPerSecondToTargetUnit(float litersPerSecond, string unit)
        {
            return litersPerSecond / LitersPerSecondPerUnit(unit);
        }

        public static float UnitToLitersPerSecond(float value, string unit)
        {
            return value * LitersPerSecondPerUnit(unit);
        }
    }
}
