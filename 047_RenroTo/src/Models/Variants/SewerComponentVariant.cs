/*
 * Describes a sewer component variant. On save, it stores a Diameters value taken from the first
 * connection port, and it keeps the ConnectionPortSizes attribute only when the sewer ports with
 * IDs 601 and 602 differ in size.
 */
using System.Collections.Generic;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;
using RenroTo.Utils;

namespace RenroTo.Models.Variants
{
	public class SewerComponentVariant : Variant
	{
		#region Overrided methods

		/// <summary>
		/// After the base save step, the sewer port attribute is updated. Diameters then gets a
		/// one-element list holding the first port's b, or null when the port list is null or
		/// empty.
		/// </summary>
		public override void VariantUpdateBeforeSave()
		{
			base.VariantUpdateBeforeSave();

			UpdateConnectionPortSizesForSewerComponent();

			var connectionPortSizes = GetConnectionPortSizeList(false);
			if (connectionPortSizes != null && connectionPortSizes.Count > 0)
			{
				Attributes["Diameters"].SetValue(new List<short> { (short)connectionPortSizes[0].b});
			}
			else
			{
				Attributes["Diameters"].SetValue<List<short>>(null);
			}
		}

		/// <summary>
		/// Always clones as SewerComponentVariant; T is ignored and the other arguments are passed
		/// on.
		/// </summary>
		public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
		{
			return base.Clone<SewerComponentVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
		}

		#endregion

        #region special logic

        /// <summary>
        /// Example: ports 601 and 602 with b values of 110 and 160 are stored as an array. Equal b
        /// and h, a single port, or no port clear the attribute instead, and a missing attribute is
        /// left alone.
        /// </summary>
        public void UpdateConnectionPortSizesForSewerComponent()
        {
            List<CConnectionPortSizes> connectionPortSizes = this.GetConnectionPortSizeList(false);
            List<CConnectionPortSizes> sewerPortSizes = connectionPortSizes.FindAll(x => x.connectionpointID == 601 || x.connectionpointID == 602);
            ProductAttribute cpsAttribute;
            if (sewerPortSizes.Count > 1 && !sewerPortSizes.TrueForAll(x => x.b.Equals(sewerPortSizes[0].b) && x.h.Equals(sewerPortSizes[0].h)))
            {
                if (TryGetAttribute(CommonUtils.GetName(new { ConnectionPortSizes = (short)1647 }), out cpsAttribute))
                {
                    cpsAttribute.SetValue<object[]>(sewerPortSizes.ToArray());
                }
            }
            else if (TryGetAttribute(CommonUtils.GetName(new { ConnectionPortSizes = (short)1647 }), out cpsAttribute))
            {
                // in other cases we do not want to have this attribute at all so it is not set according to our special logic 
                cpsAttribute.Clear();
            }
        }
        #endregion
    }

}
