/*
 * Carries the size of an MEP element for JSON output, writing each dimension only when it is
 * non-zero; the inner diameter is never written and feeds only the derived wall thickness.
 */
namespace BelviLix.Plugins.Models.Provision
{
	using System;
	using Newtonsoft.Json;
#pragma warning disable 1591
	public class ProvisionMepSize
	{
		public double LengthMm { get; set; }

		public double WidthMm { get; set; }
		
		public double HeightMm { get; set; }
		
		public double DiameterMm { get; set; }
		
		public double OuterDiameterMm { get; set; }
		
		/// <summary>
		/// Rounds the difference to one decimal through text, so outer 25.37 and inner 20.0 give
		/// 5.4; formatting and parsing both use the current culture.
		/// </summary>
		public double WallThicknessMm => Double.Parse((OuterDiameterMm - InnerDiameterMm).ToString("0.0"));
		
		[JsonIgnore]
		public double InnerDiameterMm { get; set; }
		
		[JsonIgnore]
		public bool IsCircular => DiameterMm > 0;

		public bool ShouldSerializeLengthMm()
		{
			return LengthMm != 0;
		}

		public bool ShouldSerializeWidthMm()
		{
			return WidthMm != 0;
		}

		public bool ShouldSerializeHeightMm()
		{
			return HeightMm != 0;
		}

		public bool ShouldSerializeDiameterMm()
		{
			return DiameterMm != 0;
		}

		public bool ShouldSerializeOuterDiameterMm()
		{
			return OuterDiameterMm != 0;
		}

		public bool ShouldSerializeWallThicknessMm()
		{
			// Written only when both diameters are set, the inner one is smaller, and the rounded
			// thickness is still above zero.
			return InnerDiameterMm != 0 && OuterDiameterMm != 0 && InnerDiameterMm < OuterDiameterMm && WallThicknessMm > 0;
		}
	}
#pragma warning restore 1591
}
