// Mirror of the database record QvDpPointsPump (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QvDpPointsPump
    {
        public float Rpm;
        public float Qv;
        public float dP;
    }
}
