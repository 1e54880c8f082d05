/*
 * Prepares a result by filling its metadata from the parameter, then handing result and parameter
 * to a per-domain service. The domain comes from the result's metadata and falls back to the
 * parameter's options. It selects the default, radiator heating or underfloor heating service, and
 * the latter two share one orientation service; the second constructor takes the map as given.
 */
using System;
using System.Collections.Generic;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using BelviLix.AutoDesign.Models.Preparations.Interfaces.Services;
using BelviLix.AutoDesign.Models.Preparations.Services.DomainSpecific;

namespace BelviLix.AutoDesign.Models.Preparations.Services
{
    public class MADResultPreparationService : IMADResultPreparationService
    {
        private Dictionary<DesignDomain, IMADResultPreparationService> DomainSerivices { get; }

        public MADResultPreparationService()
        {
            var orientationService = new SpaceOrientationService();

            DomainSerivices = new Dictionary<DesignDomain, IMADResultPreparationService>();
            DomainSerivices[DesignDomain.Default] = new DefaultResultPreparationService();
            DomainSerivices[DesignDomain.RadiatorHeating] =
                new RadiatorHeatingResultPreparationService(orientationService);
            DomainSerivices[DesignDomain.UnderfloorHeating] =
                new UnderfloorHeatingResultPreparationService(orientationService);
        }

        public MADResultPreparationService(Dictionary<DesignDomain, IMADResultPreparationService> domainSerivices)
        {
            DomainSerivices = domainSerivices;
        }

        public void Prepare(IMADResult result, IMADParameter parameter)
        {
            AssertResultIsValid(result);

            // This runs before the domain lookup, so when both objects are the concrete classes,
            // the domain read below is the parameter's own domain.
            PrepareResultMetaData(result as MADResult, parameter as MADParameter);

            // The parameter's options are consulted only when the result's metadata yields no
            // domain, which can happen when either cast above failed.
            DesignDomain? domain = result.MetaData?.DesignDomain ?? parameter?.Options?.DesignDomain;
            if (!domain.HasValue)
            {
                // Neither source gives a domain; the message text is passed as the exception's
                // parameter name.
                throw new ArgumentNullException("Design domain is undefined!");
            }
            if (!DomainSerivices.TryGetValue(domain.Value, out var srv))
            {
                throw new NotSupportedException("Not supported routing domain!");
            }

            srv.Prepare(result, parameter);
        }

        private void PrepareResultMetaData(MADResult result, MADParameter parameter)
        {
            if (result == null || parameter == null)
            {
                // A result or parameter of another implementation is left untouched, including any
                // metadata it already carries.
                return;
            }
            DesignDomain domain = parameter.Options.DesignDomain;
            // Existing metadata is kept, and only its domain and 2D coordinate system are
            // overwritten from the parameter's options.
            result.MetaData ??= new ResultMetaData();

            result.MetaData.DesignDomain = domain;
            result.MetaData.UsedCoordinateSystem2D = parameter.Options.RouteOptions.CoordinateSystem2D;
        }

        private void AssertResultIsValid(IMADResult result)
        {
            if (result == null) throw new ArgumentNullException(nameof(result));
            if (result.Solutions == null) throw new ArgumentNullException("result.Solutions");
        }
    }
}
