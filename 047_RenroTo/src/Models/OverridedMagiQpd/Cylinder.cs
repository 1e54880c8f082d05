// A circular size row (diameter).
namespace RenroTo.Models.OverridedMagiQpd
{
    /// <summary>
    /// A diameter row whose value is kept as text; an empty diameter reads back as -999.
    /// </summary>
    public class Cylinder : Shape
    {
        public Cylinder(double diameter)
        {
            // A diameter of -999 becomes "" here, so the row shows an empty cell.
            Diameter = ToText(diameter);
        }

        public string Diameter { get; set; }

        public long DiameterAsLong { get => ToLong(Diameter); set => Diameter = ToText(value); }
    }
}
