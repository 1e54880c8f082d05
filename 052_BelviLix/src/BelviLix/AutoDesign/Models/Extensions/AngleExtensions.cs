/*
 * Builds a 2D coordinate system whose X and Y axes are the unit axes turned by the angle,
 * clockwise by default and counter-clockwise when the flag is false. The angle is first folded
 * into about -180..180. Exact quarter and half turns get fixed axes. Any other angle is split into
 * a quadrant and a remainder below 90 degrees, whose sine and cosine are placed by quadrant.
 */
using BelviLix.AutoDesign.Models.Data.Numerics;
using System;

namespace BelviLix.AutoDesign.Models.Extensions
{
    public static class AngleExtensions
    {
        public static CoordinateSystem2D ToCoordinateSystem2D(this Angle angle, bool clockwise = true)
        {
            double val = angle.ValueInDegrees;
            if (!clockwise) {
                val *= -1;
            }
            // Adds a whole number of turns. For 270, (int)270/180 is 1 and Round(-0.5, away from
            // zero) is -1, so the result is 270-360 = -90. For -270 the same steps add 360, giving
            // 90.
            val = val + Math.Round(-((int)val / 180) / 2d, MidpointRounding.AwayFromZero) * 360;

            if (val.IsAlmostEqual(0)) {
                return new CoordinateSystem2D(new Vector2(1, 0f), new Vector2(0f, 1f));
            }
            else if (val.IsAlmostEqual(180) || val.IsAlmostEqual(-180)) {
                return new CoordinateSystem2D(new Vector2(-1, 0f), new Vector2(0f, -1f));
            }
            else if (val.IsAlmostEqual(90)) {
                return new CoordinateSystem2D(new Vector2(0, -1f), new Vector2(1f, 0f));
            }
            else if (val.IsAlmostEqual(-90))
            {
                return new CoordinateSystem2D(new Vector2(0, 1), new Vector2(-1f, 0f));
            }

            // Sector is ±1 when the magnitude is under 90 and ±2 beyond that. Direction is the
            // angle measured from that quadrant's edge, so 120 gives sector 2 and direction 30,
            // and -30 gives sector -1 and direction 60.
            int sector = Math.Sign(val) + (int)val / 90;
            var direction = val + (Math.Sign(sector) < 0 ? -sector * 90 : -(sector - 1) * 90);
            var angle0To90 = new Angle(direction, Enums.AngleUnits.Degrees);
            var sineAngle = Math.Sin(angle0To90.ValueInRadians);
            var cosAngle = Math.Cos(angle0To90.ValueInRadians);

            switch (sector)
            {
                case -2:
                    return new CoordinateSystem2D(new Vector2(-cosAngle, sineAngle), new Vector2(-sineAngle, -cosAngle));
                case -1:
                    return new CoordinateSystem2D(new Vector2(sineAngle, cosAngle), new Vector2(-cosAngle, sineAngle));
                case 1:
                    return new CoordinateSystem2D(new Vector2(cosAngle, -sineAngle), new Vector2(sineAngle, cosAngle));
                case 2:
                    return new CoordinateSystem2D(new Vector2(-sineAngle, -cosAngle), new Vector2(cosAngle, -sineAngle));
                default:
                    // Zero and the quarter turns return early, so only a value outside the folded
                    // range reaches here.
                    throw new IndexOutOfRangeException($"Value {nameof(sector)}={sector} was unexpectedly out of expected range.");
            }
        }
    }
}
