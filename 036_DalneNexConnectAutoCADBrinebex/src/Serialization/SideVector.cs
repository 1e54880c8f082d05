// The side of the wall a unit faces, as its JSON data holds it.
namespace DalneNex.Connect.AutoCAD.Brinebex.Serialization
{
    public class SideVector
    {
        public SideVector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }
}
