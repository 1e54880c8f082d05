// Mirror of the database record CRectangleRange (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CRectangleRange
    {
        public short MinWidth;
        public short MaxWidth;
        public short WidthStep;
        public short MinHeight;
        public short MaxHeight;
        public short HeightStep;
    }
}
