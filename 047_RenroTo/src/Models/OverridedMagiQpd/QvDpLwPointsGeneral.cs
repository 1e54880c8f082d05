// An editable sound point: fan speed, reference level, flow, pressure and the eight octave-band levels.
namespace RenroTo.Models.OverridedMagiQpd
{
    /// <summary>
    /// One sound point with fan speed, reference level, flow, pressure and eight octave-band
    /// levels, each kept as a text cell with numeric As* views on top.
    /// </summary>
    public class QvDpLwPointsGeneral : Shape
    {
        /// <summary>
        /// Every cell starts as "", so a new point reads -999 through each As* getter.
        /// </summary>
        public QvDpLwPointsGeneral() { }

        /// <summary>
        /// A shallow copy is enough here because every member is a string, and strings are
        /// immutable: setting a cell on the copy replaces its reference and leaves the source point
        /// unchanged.
        /// </summary>
        public QvDpLwPointsGeneral Clone()
        {
            return (QvDpLwPointsGeneral)MemberwiseClone();
        }

        /// <summary>
        /// Each argument of -999 becomes an empty cell; any other value is written in
        /// invariant-culture text.
        /// </summary>
        public QvDpLwPointsGeneral(double fanspeed, double reflw, double qv, double dp, double lw63, double lw125, double lw250, double lw500, double lw1000, double lw2000, double lw4000, double lw8000)
        {
            FanSpeed = ToText(fanspeed);
            RefLw = ToText(reflw);
            Qv = ToText(qv);
            Dp = ToText(dp);
            Lw63 = ToText(lw63);
            Lw125 = ToText(lw125);
            Lw250 = ToText(lw250);
            Lw500 = ToText(lw500);
            Lw1000 = ToText(lw1000);
            Lw2000 = ToText(lw2000);
            Lw4000 = ToText(lw4000);
            Lw8000 = ToText(lw8000);
        }

        /// <summary>
        /// The "" defaults keep the cells non-null for the parameterless constructor and for Clone.
        /// </summary>
        public string FanSpeed { get; set; } = string.Empty;
        public string RefLw { get; set; } = string.Empty;
        public string Qv { get; set; } = string.Empty;
        public string Dp { get; set; } = string.Empty;
        public string Lw63 { get; set; } = string.Empty;
        public string Lw125 { get; set; } = string.Empty;
        public string Lw250 { get; set; } = string.Empty;
        public string Lw500 { get; set; } = string.Empty;
        public string Lw1000 { get; set; } = string.Empty;
        public string Lw2000 { get; set; } = string.Empty;
        public string Lw4000 { get; set; } = string.Empty;
        public string Lw8000 { get; set; } = string.Empty;
        /// <summary>
        /// Fan speed, flow and pressure are read as floats, so a cell like "0.5" keeps its
        /// fraction, while an empty or unparsable cell gives -999.
        /// </summary>
        public float FanSpeedAsFloat { get => ToFloat(FanSpeed); set => FanSpeed = ToText(value); }
        /// <summary>
        /// The reference level is read as a whole number, and writing -999 leaves the cell empty.
        /// </summary>
        public long RefLwAsLong { get => ToLong(RefLw); set => RefLw = ToText(value); }
        public float QvAsFloat { get => ToFloat(Qv); set => Qv = ToText(value); }
        public float DpAsFloat { get => ToFloat(Dp); set => Dp = ToText(value); }
        /// <summary>
        /// Band levels follow the same rule as RefLw: "" reads -999, and -999 writes "".
        /// </summary>
        public long Lw63AsLong { get => ToLong(Lw63); set => Lw63 = ToText(value); }
        public long Lw125AsLong { get => ToLong(Lw125); set => Lw125 = ToText(value); }
        public long Lw250AsLong { get => ToLong(Lw250); set => Lw250 = ToText(value); }
        public long Lw500AsLong { get => ToLong(Lw500); set => Lw500 = ToText(value); }
        public long Lw1000AsLong { get => ToLong(Lw1000); set => Lw1000 = ToText(value); }
        public long Lw2000AsLong { get => ToLong(Lw2000); set => Lw2000 = ToText(value); }
        public long Lw4000AsLong { get => ToLong(Lw4000); set => Lw4000 = ToText(value); }
        public long Lw8000AsLong { get => ToLong(Lw8000); set => Lw8000 = ToText(value); }

    }
}
