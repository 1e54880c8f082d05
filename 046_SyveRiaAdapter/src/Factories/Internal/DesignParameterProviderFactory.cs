/*
 * Picks the design parameter provider for a MAD parameter by its design domain, and passes in a
 * machine-learning service from the dependency container only when the parameter's options turn ML
 * on. The public Create forwards to a static overload with the stored container. Radiator heating
 * and underfloor heating each get their own provider type, while None or any other value throws.
 */
using System;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.ML.Service.Interfaces.Services;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using SyveRia.Adapter.Interfaces;
using SyveRia.Adapter.Services;

namespace SyveRia.Adapter.Factories.Internal
{
    internal class DesignParameterProviderFactory
    {
        /// <summary>
        /// Dependency injection container services.
        /// </summary>
        private IDIContainer Container { get; }

        public DesignParameterProviderFactory(IDIContainer container)
        {
            Container = container;
        }

        public IDesignParameterProvider Create(IMADParameter madParam)
        {
            return Create(madParam, Container);
        }

        private static IDesignParameterProvider Create(IMADParameter madParam, IDIContainer container)
        {
            switch (madParam.Options.DesignDomain)
            {
                // None is rejected with InvalidOperationException, apart from unknown enum values,
                // which raise ArgumentOutOfRangeException naming madParam.
                case DesignDomain.None:
                    // Not supposed to happen.
                    throw new InvalidOperationException("Design domain cannot be \"None\"");
                case DesignDomain.RadiatorHeating:
                    return CreateRadiatorConnectionParameterProvider(madParam, container);
                case DesignDomain.UnderfloorHeating:
                    return CreateUnderFloorHeatingParameterProvider(madParam, container);
                default:
                    throw new ArgumentOutOfRangeException(nameof(madParam), madParam.Options.DesignDomain, @"Design domain out of range");
            }
        }

        private static RadiatorConnectionParameterProvider CreateRadiatorConnectionParameterProvider(IMADParameter madParam, IDIContainer container)
        {
            var isMLOn = madParam.Options.MLEnabled;
            // With ML off the provider receives null instead of a service, so the container is
            // never asked to resolve IRadiatorConnectionMLServices; the underfloor heating method
            // below follows the same rule.
            return new RadiatorConnectionParameterProvider(madParam, isMLOn ? container.Resolve<IRadiatorConnectionMLServices>() : null);
        }

        private static UnderFloorHeatingParameterProvider CreateUnderFloorHeatingParameterProvider(IMADParameter madParam, IDIContainer container)
        {
            var isMLOn = madParam.Options.MLEnabled;
            return new UnderFloorHeatingParameterProvider(madParam, isMLOn ? container.Resolve<IUnderfloorHeatingMLServices>() : null);
        }
    }
}
