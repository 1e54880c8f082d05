// Mirror of the database record CQvDpLimits (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CQvDpLimits
    {
        public float qvmin;
        public float qvmax;
    }
}
