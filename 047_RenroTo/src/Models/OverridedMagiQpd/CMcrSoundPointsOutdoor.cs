// Mirror of the database record CMcrSoundPointsOutdoor: the reference sound level of one fan speed (a).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CMcrSoundPointsOutdoor
    {
        public float a;
        public short RefLw;
    }
}
