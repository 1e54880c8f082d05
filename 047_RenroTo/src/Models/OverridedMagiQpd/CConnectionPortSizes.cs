// Mirror of the database record CConnectionPortSizes (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CConnectionPortSizes
    {
        public short connectionpointID;
        public short shape;
        public float b;
        public float h;
    }
}
