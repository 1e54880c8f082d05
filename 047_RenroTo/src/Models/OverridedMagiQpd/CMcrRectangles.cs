// Mirror of the database record CMcrRectangles (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CMcrRectangles
    {
        public short Width;
        public short Height;
    }
}
