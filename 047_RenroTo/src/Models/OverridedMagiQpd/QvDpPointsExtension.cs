// A flow and pressure point with its values also as editable text (AirFlow, PressureDrop; "" when empty).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QvDpPointsExtension : QvDpPoints
    {
        public QvDpPointsExtension() { }

        public QvDpPointsExtension(QvDpPoints point)
        {
            Qv = point.Qv;
            Dp = point.Dp;
        }

        public string AirFlow { get => Shape.ToText(Qv); set => Qv = Shape.ToFloat(value); }

        public string PressureDrop { get => Shape.ToText(Dp); set => Dp = Shape.ToFloat(value); }
    }
}
