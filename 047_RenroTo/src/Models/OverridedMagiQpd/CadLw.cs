// Mirror of the database record CadLw (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CadLw
    {
        public float a;
        public byte dLw63;
        public byte dLw125;
        public byte dLw250;
        public byte dLw500;
        public byte dLw1000;
        public byte dLw2000;
        public byte dLw4000;
        public byte dLw8000;

        /// <summary>The band corrections are bytes and never negative, so nothing is left to set to zero.</summary>
        public void FixNegativeValuesToZero()
        {
        }
    }
}
