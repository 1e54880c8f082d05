// Mirror of the database record CMcrKoctExtract (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CMcrKoctExtract
    {
        public float a;
        public int Lw63;
        public int Lw125;
        public int Lw250;
        public int Lw500;
        public int Lw1000;
        public int Lw2000;
        public int Lw4000;
        public int Lw8000;
    }
}
