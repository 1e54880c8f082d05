/*
 * Defines the JSON data for provisions for voids and their products. A provision holds its size,
 * location and lists of structural and MEP elements; the lists start empty and are omitted while
 * empty or null, an unset Automatic flag is omitted too, and the fire rating is never written.
 * ProvisionProducts and ProvisionForVoids are plain lists, the first adding family info and a
 * parameter-name map. Each product classifies its size by which inner, outer and diameter measures
 * are zero or positive.
 */
namespace BelviLix.Plugins.Models.Provision
{
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
#pragma warning disable 1591
	public class ProvisionForVoid
	{
		public ProvisionForVoid()
		{
			StructuralElements = new List<StructuralElement>();
			MepElements = new List<MepElement>();
		}

		public string UniqueId { get; set; }

		public string Type { get; set; }

		public bool? Automatic { get; set; }

		public ProvisionMepSize Size { get; set; }

		/// <summary>
		/// Starts as a new point at the origin, so a fresh provision never has a null location.
		/// </summary>
		public ProvisionLocation Location { get; set; } = new ProvisionLocation();

		[JsonIgnore]
		public string FireRating { get; set; }

		public List<StructuralElement> StructuralElements { get; set; }
		
		public List<MepElement> MepElements { get; set; }

		public bool ShouldSerializeStructuralElements()
		{
			return StructuralElements != null && StructuralElements.Any();
		}

		public bool ShouldSerializeMepElements()
		{
			return MepElements != null && MepElements.Any();
		}

		public bool ShouldSerializeAutomatic()
		{
			return Automatic.HasValue;
		}
	}

	public class ProvisionProducts : List<ProvisionProduct>
	{
		public List<FamilyInfo> FamilyInfo { get; set; }

		/// <summary>
		/// Starts empty so lookups need no null check, whereas FamilyInfo stays null until
		/// assigned.
		/// </summary>
		public Dictionary<string, string> ParameterNames { get; set; } = new Dictionary<string, string>();
	}

	public class ProvisionForVoids : List<ProvisionForVoid>
	{
	}

	public class ProvisionProduct
	{
		public string UniqueId { get; set; }
		public string ProductCode { get; set; }
		public string ProductDetail { get; set; }
		public double VolumeL { get; set; }
		public double LengthM { get; set; }
		public double AreaSqM { get; set; }
		public int Amount { get; set; }
		public string MepUniqueId { get; set; }
		public ProvisionProductSize Size { get; set; }
		public bool AdjustSize { get; set; } = true;

		/// <summary>
		/// Reservation products have zero inner measures and only outer sizes, as checked by the
		/// two Res properties.
		/// </summary>
		public bool IsReservationProduct => IsValidCircularRes || IsValidRectangularRes;

		/// <summary>
		/// Any non-empty MEP unique id marks a product as tied to an MEP element.
		/// </summary>
		public bool IsMepProduct => !string.IsNullOrEmpty(MepUniqueId);

		/// <summary>
		/// Every width and height is zero and the outer diameter exceeds the inner one; e.g. length
		/// 1000, inner 20, outer 25 passes, while inner and outer both 25 fail.
		/// </summary>
		public bool IsValidCircular => Size != null && Size.LengthMm > 0 && Size.DiameterInnerMm > 0 && Size.DiameterOuterMm > 0 && Size.WidthInnerMm == 0 && Size.WidthOuterMm == 0 && Size.HeightInnerMm == 0 && Size.HeightOuterMm == 0 && Size.DiameterOuterMm > Size.DiameterInnerMm;

		/// <summary>
		/// Like the circular check but with a zero inner diameter, e.g. only length 500 and outer
		/// diameter 110 set.
		/// </summary>
		public bool IsValidCircularRes => Size != null && Size.LengthMm > 0 && Size.DiameterInnerMm == 0 && Size.DiameterOuterMm > 0 && Size.WidthInnerMm == 0 && Size.WidthOuterMm == 0 && Size.HeightInnerMm == 0 && Size.HeightOuterMm == 0;

		/// <summary>
		/// All four widths and heights positive, outer greater than inner on both axes, and both
		/// diameters zero.
		/// </summary>
		public bool IsValidRectangular => Size != null && Size.LengthMm > 0 && Size.WidthInnerMm > 0 && Size.WidthOuterMm > 0 && Size.HeightInnerMm > 0 && Size.HeightOuterMm > 0 && Size.HeightOuterMm > Size.HeightInnerMm && Size.WidthOuterMm > Size.WidthInnerMm && Size.DiameterOuterMm == 0 && Size.DiameterInnerMm == 0;

		/// <summary>
		/// Only outer width and height set, with no inner sizes and no diameters.
		/// </summary>
		public bool IsValidRectangularRes => Size != null && Size.LengthMm > 0 && Size.WidthInnerMm == 0 && Size.WidthOuterMm > 0 && Size.HeightInnerMm == 0 && Size.HeightOuterMm > 0 && Size.DiameterOuterMm == 0 && Size.DiameterInnerMm == 0;

		/// <summary>
		/// Differs from IsValidRectangularRes only in requiring a positive inner diameter, so at
		/// most one of the two is true for a size.
		/// </summary>
		public bool IsValidRectangularCircular => Size != null && Size.LengthMm > 0 && Size.WidthInnerMm == 0 && Size.WidthOuterMm > 0 && Size.HeightInnerMm == 0 && Size.HeightOuterMm > 0 && Size.DiameterOuterMm == 0 && Size.DiameterInnerMm > 0;
	}

	public class ProvisionProductSize
	{
		public double LengthMm { get; set; }
		public double DiameterInnerMm { get; set; }
		public double DiameterOuterMm { get; set; }
		public double WidthInnerMm { get; set; }
		public double HeightInnerMm { get; set; }
		public double WidthOuterMm { get; set; }
		public double HeightOuterMm { get; set; }
	}
#pragma warning restore 1591
}
