// Mirror of the database record CRectangles (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CRectangles
    {
        public short Width;
        public short Height;
    }
}
