/*
 * Selects which radiator point a routing target anchors on: center, supply or return.
 */
namespace RadiatorConnections.BL.Enums
{
    public enum RadiatorPrimaryPoint
    {
        CenterPoint,
        SupplyConnection,
        ReturnConnection,
    }
}
