/*
 * Rounds a DateTime down to a calendar unit or to any tick interval, and compares two instants
 * within a tolerance. The enum-based Truncate builds Year and Month results with the DateTime
 * constructor, and hands Day through Millisecond to the TimeSpan overload.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.Common.Extensions
{
    public static class DateTimeExtensions
    {
        public static bool IsAlmostEqual(this DateTime time, DateTime other, TimeSpan tolerance)
        {
            // Putting the later instant first keeps the difference non-negative, so the tolerance
            // check works whichever argument is earlier; a difference exactly equal to the
            // tolerance counts as equal.
            TimeSpan diff = time >= other ? time - other : other - time;
            return diff <= tolerance;
        }

        public static DateTime Truncate(this DateTime dateTime, TruncateTo truncate)
        {
            switch (truncate)
            {
                case TruncateTo.Year:
                    // The input's Kind is passed to the DateTime constructor, so Year and
                    // Month keep the input's Kind as the smaller units do.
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
                    throw new ArgumentOutOfRangeException(nameof(truncate), truncate, null);
            }
        }

        public static DateTime Truncate(this DateTime dateTime, TimeSpan timeSpan)
        {
            // A zero span returns the input unchanged; without this check the modulo below would
            // divide by zero.
            if (timeSpan == TimeSpan.Zero)
                return dateTime;

            // Subtracts the remainder of Ticks modulo the span, and AddTicks keeps the Kind. For
            // example, 10:37:45 with a one-hour span has a remainder of 37m45s, so the result is
            // 10:00:00.
            return dateTime.AddTicks(-(dateTime.Ticks % timeSpan.Ticks));
        }
    }
}
