/*
 * Holds an angle as a number plus its units and serializes the units by name through UnitsStr,
 * which keeps the enum itself out of the contract. ValueInDegrees and ValueInRadians convert on
 * read and leave the stored value unchanged.
 */
using System;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Data.Numerics
{
    /// <summary>
    /// An angle value with its units.
    /// </summary>
    [DataContract(Name = "Angle", Namespace = "", IsReference = false)]
    public class Angle : IAngle
    {
        public Angle() { }

        public Angle(double value, AngleUnits units)
        {
            Value = value;
            Units = units;
        }

        public static Angle FromDegrees(double degrees) => new Angle(degrees, AngleUnits.Degrees);

        [DataMember(Name = "Value", EmitDefaultValue = true, IsRequired = true)]
        public double Value { get; set; }

        [DataMember(Name = "Units", EmitDefaultValue = false, IsRequired = true)]
        public string UnitsStr
        {
            get => Units.ToString();
            // Case is ignored, and a name that matches no AngleUnits gives None instead of failing
            // deserialization.
            set => Units = AngleUnits.TryParse(value, true, out AngleUnits v) ? v : AngleUnits.None;
        }

        [IgnoreDataMember]
        public AngleUnits Units { get; set; }

        /// <summary>
        /// Any units other than Radians, None included, count as degrees: 90 with None reads as 90
        /// degrees and about 1.5708 radians.
        /// </summary>
        [IgnoreDataMember]
        public double ValueInDegrees => Units == AngleUnits.Radians ? Value * 180 / Math.PI : Value;

        [IgnoreDataMember]
        public double ValueInRadians => Units == AngleUnits.Radians ? Value : Value * Math.PI / 180;
    }
}
