using BelviLix.AutoDesign.ML.Service.Interfaces.Services;
using BelviLix.AutoDesign.Models.Interfaces;
using SyveRia.Adapter.Interfaces;

namespace SyveRia.Adapter.Services
{
    /// <summary>
    /// Hands a radiator-connection parameter to the legacy service; with ML services the parameter
    /// is adjusted by them first.
    /// </summary>
    public class RadiatorConnectionParameterProvider : IDesignParameterProvider
    {
        public RadiatorConnectionParameterProvider(IMADParameter parameter, IRadiatorConnectionMLServices mlServices)
        {
            mlServices?.AdjustParameter(parameter);
            Parameter = parameter;
        }

        public IMADParameter Parameter { get; }

        public IRoomCostProvider CustomRoomCostProvider => null;

        public IRoomTypeDiscountProvider CustomRoomTypeDiscountProvider => null;

        public IOptionValueProvider CustomOptionValueProvider => null;
    }
}
