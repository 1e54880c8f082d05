/*
 * Extension helpers for DateTime: a tolerance-based equality check and two Truncate overloads. The
 * enum-based Truncate handles Year and Month by rebuilding the date, and sends Day through
 * Millisecond to the TimeSpan overload. That overload rounds down by removing the remainder of the
 * ticks.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.Common.Extensions
{
    internal static class DateTimeExtensions
    {
        #region Methods

        public static bool IsAlmostEqual(this DateTime time, DateTime other, TimeSpan tolerance)
        {
            // The ordering check keeps the delta non-negative, so the result does not depend on
            // which argument is later.
            TimeSpan delta = (time >= other) ? (time - other) : (other - time);
            // Inclusive: a delta exactly equal to the tolerance counts as equal.
            return (delta <= tolerance);
        }

        public static DateTime Truncate(this DateTime dateTime, TruncateTo truncate)
        {
            // Year and Month cannot be expressed as a fixed TimeSpan, so they are built by
            // constructor; every other unit goes through tick truncation.
            switch (truncate)
            {
            case TruncateTo.Year:
                // Year and Month truncation keep the input's Kind, as the tick-based cases do.
                return new DateTime(dateTime.Year, 1, 1, 0, 0, 0, dateTime.Kind);
            case TruncateTo.Month:
                return new DateTime(dateTime.Year, dateTime.Month, 1, 0, 0, 0, dateTime.Kind);
            case TruncateTo.Day:
                return dateTime.Truncate(TimeSpan.FromDays(1));
            case TruncateTo.Hour:
                return dateTime.Truncate(TimeSpan.FromHours(1));
            case TruncateTo.Minute:
                return dateTime.Truncate(TimeSpan.FromMinutes(1));
            case TruncateTo.Second:
                return dateTime.Truncate(TimeSpan.FromSeconds(1));
            case TruncateTo.Millisecond:
                return dateTime.Truncate(TimeSpan.FromMilliseconds(1));
            default:
                // Any enum value not listed here, including an undefined cast value, throws.
                throw new ArgumentOutOfRangeException(nameof(truncate), truncate, null);
            }
        }

        public static DateTime Truncate(this DateTime dateTime, TimeSpan timeSpan)
        {
            // A zero span would make the modulo below divide by zero, so the input is returned
            // unchanged.
            if (timeSpan == TimeSpan.Zero)
            {
                return dateTime;
            }

            // Subtracts the ticks past the last whole multiple of timeSpan. For 10:37:45.5 and one
            // hour the remainder is 37:45.5, giving 10:00:00.
            return dateTime.AddTicks(-(dateTime.Ticks % timeSpan.Ticks));
        }

        #endregion
    }
}
