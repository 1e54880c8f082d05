// Mirror of the database record CMcrSoundPointsSupply: the reference sound level of one fan speed (a).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CMcrSoundPointsSupply
    {
        public float a;
        public short RefLw;
    }
}
