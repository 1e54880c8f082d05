// An editable adjustment curve row of a piping valve: adjustment, flow and pressure, with the kv value and the zeta value worked out for the pipe diameter.
using System;

namespace RenroTo.Models.OverridedMagiQpd
{
    public class ADpCurvesPiping : Shape
    {
        private const double WaterDensity = 1000.0;

        /// <summary>Attribute ids of the piping curves and dimension data of a pipe component.</summary>
        public enum DpCurvesPipingAttributes : short
        {
            Dp_Qv_CurvePiping = 7413,
            HnDeviceDimDataPiping = 7414
        }

        public const short Dp_Qv_CurvePiping = (short)DpCurvesPipingAttributes.Dp_Qv_CurvePiping;
        public const short HnDeviceDimDataPiping = (short)DpCurvesPipingAttributes.HnDeviceDimDataPiping;
        public const short ConnectionPortSizes = 1647;

        public ADpCurvesPiping(double a, double qv, double dp, double diameter)
        {
            A = ToText(a);
            Qv = ToText(qv);
            Dp = ToText(dp);
            Diameter = diameter;
            Kv = string.Empty;
            Zeta = string.Empty;
            if (qv != EmptyValue && dp != EmptyValue && qv > 0 && dp > 0)
            {
                // kv in m3/h at 1 bar: flow in l/s, pressure drop in Pa.
                Kv = ToText(Math.Round(qv * 3.6 / Math.Sqrt(dp / 1e5), 3));
                if (diameter > 0)
                {
                    double area = Math.PI * Math.Pow(diameter / 1000.0, 2) / 4.0;
                    double velocity = qv / 1000.0 / area;
                    Zeta = ToText(Math.Round(2.0 * dp / (WaterDensity * velocity * velocity), 3));
                }
            }
        }

        public double Diameter { get; }
        public string A { get; set; }
        public string Qv { get; set; }
        public string Dp { get; set; }
        public string Kv { get; set; }
        public string Zeta { get; set; }

        public float AAsFloat { get => ToFloat(A); set => A = ToText(value); }
        public float QvAsFloat { get => ToFloat(Qv); set => Qv = ToText(value); }
        public float DpAsFloat { get => ToFloat(Dp); set => Dp = ToText(value); }
        public double KvAsDouble { get => ToDouble(Kv); set => Kv = ToText(value); }
    }
}
