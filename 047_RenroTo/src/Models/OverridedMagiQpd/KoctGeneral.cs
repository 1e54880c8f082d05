// An editable octave-band correction row: the A value and the eight band corrections.
namespace RenroTo.Models.OverridedMagiQpd
{
    /// <summary>
    /// One octave-band correction row: the A value and eight band levels are held as text cells,
    /// and the As* members convert between those cells and numbers through Shape.
    /// </summary>
    public class KoctGeneral : Shape
    {
        /// <summary>
        /// Leaves every cell "", so each As* getter on a new row returns -999 until a value is set.
        /// </summary>
        public KoctGeneral() { }

        public KoctGeneral(double a, double lw63, double lw125, double lw250, double lw500, double lw1000, double lw2000, double lw4000, double lw8000)
        {
            // Any argument of -999 is stored as "", not as the text "-999"; other values are
            // written with the invariant culture, so 2.5 becomes "2.5" whatever the user's locale.
            A = ToText(a);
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
        /// Each cell starts as "" so no getter meets null, even when the parameterless constructor
        /// is used.
        /// </summary>
        public string A { get; set; } = string.Empty;
        public string Lw63 { get; set; } = string.Empty;
        public string Lw125 { get; set; } = string.Empty;
        public string Lw250 { get; set; } = string.Empty;
        public string Lw500 { get; set; } = string.Empty;
        public string Lw1000 { get; set; } = string.Empty;
        public string Lw2000 { get; set; } = string.Empty;
        public string Lw4000 { get; set; } = string.Empty;
        public string Lw8000 { get; set; } = string.Empty;
        /// <summary>
        /// Reads A as a float, giving -999 when the cell is empty or not a number; writing -999
        /// back clears the cell to "".
        /// </summary>
        public float AAsFloat { get => ToFloat(A); set => A = ToText(value); }
        /// <summary>
        /// The band levels are read as whole numbers: "63" gives 63, while "" gives -999, and
        /// writing -999 clears the cell.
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
