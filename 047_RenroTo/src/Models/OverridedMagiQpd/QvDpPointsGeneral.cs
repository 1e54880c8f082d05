// A fan curve point of any air stream: fan speed, voltage, flow and pressure (-999 for an empty value).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QvDpPointsGeneral
    {
        public float FanSpeed;
        public float Voltage;
        public float Qv;
        public float Dp;

        public QvDpPointsGeneral() { }

        public QvDpPointsGeneral(float fanSpeed, float voltage, float qv, float dp)
        {
            FanSpeed = fanSpeed;
            Voltage = voltage;
            Qv = qv;
            Dp = dp;
        }
    }
}
