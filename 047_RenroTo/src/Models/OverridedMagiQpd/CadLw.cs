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

        /// <summary>Sets the negative band corrections to zero.</summary>
        public void FixNegativeValuesToZero()
        {
            if (dLw63 < 0) dLw63 = 0;
            if (dLw125 < 0) dLw125 = 0;
            if (dLw250 < 0) dLw250 = 0;
            if (dLw500 < 0) dLw500 = 0;
            if (dLw1000 < 0) dLw1000 = 0;
            if (dLw2000 < 0) dLw2000 = 0;
            if (dLw4000 < 0) dLw4000 = 0;
            if (dLw8000 < 0) dLw8000 = 0;
        }
    }
}
