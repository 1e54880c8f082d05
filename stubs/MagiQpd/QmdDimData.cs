// Stand-in for MagiQpd.QmdQpd_Lib.QmdDimData: the dimension-data members of a Q-model, whose names are the attribute names of the coil data.
namespace MagiQpd.QmdQpd_Lib
{
    public class QmdDimData
    {
        public object HnDeviceDimData;
        public object CnDeviceDimData;
        public object HnDpCurve;
        public object CnDpCurve;
    }
}
