// Mirror of the database record CMcrRectanglesWV (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CMcrRectanglesWV
    {
        public short Width;
        public short Height;
        public float Volume;
    }
}
