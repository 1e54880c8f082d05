using System;
using System.Collections.Generic;
using System.Linq;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using log4net;
using Qdraw;

namespace RenroTo.Models.Products
{
	/// <summary>
	/// Gas device product; connection sizes and the electric connection id are derived from the
	/// connection port sizes when reading and saving.
	/// </summary>
	public class GasProduct : Product
	{
		public GasProduct()
		{
		}

		/// <summary>
		/// Runs after product is read from database.
		/// </summary>
		/// <param name="classId">ClassID of the product</param>
		/// <param name="qbaseController">Qbase controller</param>
		/// <param name="isCreateMissingQmodelParams">If qmodel params are missing from product, they will be created if this is true</param>
		public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
		{
			UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);
			UpdateConnectionPortSizesForGas();

			base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
		}


		/// <summary>
		/// Run before Qbase write. Performs updates to various product attributes.
		/// </summary>
		/// <param name="updateVersion">Update product version (default true).</param>
		public override void ProductUpdateBeforeSave(bool updateVersion = true)
		{
			// HnDeviceDimData is cleared before saving, so a gas product never stores manifold
			// valve data.
			ClearAttributeSafe(nameof(HnDeviceDimData));
			UpdateQmodelParamsFromDimensions();
			UpdateConnectionPortSizesForGas();

			base.ProductUpdateBeforeSave(updateVersion);
		}

		/// <summary>
		/// An empty argument picks the default exclusions by IsLodOnly; any other value passes
		/// through unchanged.
		/// </summary>
		public override void HandleExcludeApplication(string exclude = "")
		{
			if (exclude.Equals(""))
			{
				if (IsLodOnly)
				{
					base.HandleExcludeApplication("MC182,MRV182");
				}
				else
				{
					base.HandleExcludeApplication("MC141,MRV141");
				}
			}
			else
			{
				base.HandleExcludeApplication(exclude);
			}
		}

		public void UpdateConnectionPortSizesForGas()
		{
			var csca = GetConnectionPortSizeList(false);
			// Assumes a non-null list; an empty list clears qConnSizes instead.
			if (csca.Count > 0)
			{
				if (TryGetAttribute(nameof(ProductAttribute.SIa.qConnSizes), out var connectionPortSizes))
				{
					// remove wBlockC3 values
					var portSizesWithoutWBlockC3 = csca.Where(portSize => !(portSize.connectionpointID >= 700 && portSize.connectionpointID <= 799)).ToList();

					connectionPortSizes.SetValue(portSizesWithoutWBlockC3.ToArray());
					short electConcId = 0;
					// sets the electric connection id to first connection.
					foreach (var csa in csca)
					{
						// The id is set only when port 701 exists; it is found in the full list,
						// since the filtered copy has none of the ids 700 to 799.
						if (csa.connectionpointID == 701)
						{
							electConcId = csa.connectionpointID;
							break;
						}
					}

					if (electConcId > 0)
					{
						if (TryGetAttribute(nameof(ProductAttribute.SIa.hnElectConnData), out var hnElectConnData))
						{
							// Create new qelect connection object.
							if (hnElectConnData.GetValue() is QpdElectConnDimData eConn)
							{
								// An existing connection object is updated in place so its other
								// data is kept.
								eConn.connId = electConcId;
							}
							else
							{
								var newElectConnData = new QpdElectConnDimData
								{
									connId = electConcId
								};
								hnElectConnData.SetValue(newElectConnData);
							}
						}
					}
				}
			}
			else if (TryGetAttribute(nameof(ProductAttribute.SIa.qConnSizes), out var connectionPortSizes))
			{
				connectionPortSizes.Clear();
			}
		}

		public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null) =>
			base.Clone<GasProduct>(selectedAttributes, cloneClassID, selectedDatasets);
	}
}
