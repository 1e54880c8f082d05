using MathNet.Spatial.Euclidean;
using UnderfloorHeating.BL.Interfaces;

namespace UnderfloorHeating.BL.Services
{
    public partial class RoomMainDirectionCalculationService : IRoomMainDirectionCalculationService
    {
    }
}
