// Mirror of the database record QpdElectConnDimData (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QpdElectConnDimData
    {
        public short connId;
        public short phases;
        public float cosPhi;
        public float current;
        public float power;
        public float voltage;
    }
}
