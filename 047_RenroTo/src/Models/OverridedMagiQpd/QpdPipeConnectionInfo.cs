// Mirror of the database record QpdPipeConnectionInfo (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QpdPipeConnectionInfo
    {
        public short connId;
        public short dn;
        public short functionId;
        public short subItemId;
    }
}
