/*
 * Routes preparation of a design parameter to a per-domain service chosen by the parameter's
 * design domain. The default constructor registers default, radiator heating and underfloor
 * heating services, all sharing one geometry preparation service and one orientation service; the
 * other constructor takes the map as given. Prepare validates the parameter first, then hands the
 * whole parameter to the matching service.
 */
using System;
using System.Collections.Generic;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Preparations.Interfaces.Services;
using BelviLix.AutoDesign.Models.Preparations.Services.DomainSpecific;

namespace BelviLix.AutoDesign.Models.Preparations.Services
{
    public class MADParameterPreparationService : IMADParameterPreparationService
    {
        private Dictionary<DesignDomain, IMADParameterPreparationService> DomainSerivices { get; }

        public MADParameterPreparationService()
        {
            var geometryPreparationService = new GeometryPreparationService();
            var orientationService = new SpaceOrientationService();

            DomainSerivices = new Dictionary<DesignDomain, IMADParameterPreparationService>();
            DomainSerivices[DesignDomain.Default] = new DefaultParameterPreparationService(geometryPreparationService, orientationService);
            DomainSerivices[DesignDomain.RadiatorHeating] =
                new RadiatorHeatingParameterPreparationService(geometryPreparationService, orientationService);
            DomainSerivices[DesignDomain.UnderfloorHeating] =
                new UnderfloorHeatingParameterPreparationService(geometryPreparationService, orientationService);
        }

        public MADParameterPreparationService(Dictionary<DesignDomain, IMADParameterPreparationService> domainSerivices)
        {
            // The dictionary is stored by reference, so entries the caller adds or removes later
            // change which domains are supported.
            DomainSerivices = domainSerivices;
        }

        public void Prepare(IMADParameter parameter)
        {
            AssertParameterIsValid(parameter);

            var domain = parameter.Options.DesignDomain;
            // A domain with no registered service throws NotSupportedException before anything in
            // the parameter has been changed.
            if (!DomainSerivices.TryGetValue(domain, out var srv))
            {
                throw new NotSupportedException("Not supported routing domain!");
            }

            srv.Prepare(parameter);
        }

        private void AssertParameterIsValid(IMADParameter parameter)
        {
            // Options is read for the domain right after this check; a missing Options or Space
            // throws with the property path as the parameter name.
            if (parameter == null) throw new ArgumentNullException(nameof(parameter));
            if (parameter.Options == null) throw new ArgumentNullException("parameter.Options");
            if (parameter.Space == null) throw new ArgumentNullException("parameter.Space");
        }
    }
}
