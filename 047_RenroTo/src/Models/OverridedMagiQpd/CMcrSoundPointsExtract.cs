// Mirror of the database record CMcrSoundPointsExtract: the reference sound level of one fan speed (a).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CMcrSoundPointsExtract
    {
        public float a;
        public short RefLw;
    }
}
