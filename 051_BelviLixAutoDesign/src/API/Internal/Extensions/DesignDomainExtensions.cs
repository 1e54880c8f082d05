/*
 * Maps a design domain to the MAD method that handles it: None to None, radiator heating to
 * routing radiator connections, and underfloor heating to underfloor routing. Any other value
 * throws ArgumentOutOfRangeException.
 */
using BelviLix.AutoDesign.Common.Enums;

using DesignDomain = BelviLix.AutoDesign.Models.Enums.DesignDomain;

namespace BelviLix.AutoDesign.API.Internal.Extensions
{
	public static class DesignDomainExtensions
	{
		public static MADMethod ToMADMethod(this DesignDomain domain)
		{
			switch(domain)
			{
				case DesignDomain.None:
					return MADMethod.None;
                case DesignDomain.RadiatorHeating:
                    return MADMethod.RouteRadiatorConnections;
                case DesignDomain.UnderfloorHeating:
                    return MADMethod.RouteUnderfloorHeating;
                default:
					throw new System.ArgumentOutOfRangeException(nameof(domain), domain, null);
			}
		}
	}
}
