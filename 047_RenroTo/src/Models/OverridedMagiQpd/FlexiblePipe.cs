// Mirror of the database record FlexiblePipe: a flexible pipe size with its length and equivalent length.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class FlexiblePipe
    {
        public short Size;
        public float Length;
        public float EquivalentLength_mm;

        public FlexiblePipe() { }

        public FlexiblePipe(short size, float length, float equivalentLength_mm)
        {
            Size = size;
            Length = length;
            EquivalentLength_mm = equivalentLength_mm;
        }
    }
}
