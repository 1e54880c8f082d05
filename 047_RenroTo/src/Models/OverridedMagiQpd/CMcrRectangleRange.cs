// Mirror of the database record CMcrRectangleRange (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CMcrRectangleRange
    {
        public short MinWidth;
        public short MaxWidth;
        public short WidthStep;
        public short MinHeight;
        public short MaxHeight;
        public short HeightStep;
    }
}
