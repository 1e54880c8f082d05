// Mirror of the database record CMcrSoundPointsExhaust: the reference sound level of one fan speed (a).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CMcrSoundPointsExhaust
    {
        public float a;
        public short RefLw;
    }
}
