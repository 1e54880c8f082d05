// Mirror of the database record QvDpLimits (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QvDpLimits
    {
        public float qvmin;
        public float qvmax;
    }
}
