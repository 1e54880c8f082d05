// A pump curve point (speed, flow, pressure) with its values also as editable text (Flow, PressureDrop; "" when empty).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QvDpPointsPumpExtension : QvDpPointsPump
    {
        public QvDpPointsPumpExtension() { }

        public QvDpPointsPumpExtension(QvDpPointsPump point)
        {
            Rpm = point.Rpm;
            Qv = point.Qv;
            dP = point.dP;
        }

        public string Flow { get => Shape.ToText(Qv); set => Qv = Shape.ToFloat(value); }

        public string PressureDrop { get => Shape.ToText(dP); set => dP = Shape.ToFloat(value); }
    }
}
