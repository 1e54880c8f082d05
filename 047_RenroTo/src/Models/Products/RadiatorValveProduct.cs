/*
 * Models a radiator valve on a piping product, whose kind is stored in two places: an integrated
 * flag ("BIV" in the device-type attribute) and a function code inside the HnDeviceDimData object
 * of each variant, where 10 means without valve, 20 normal and 30 pressure independent. On read,
 * dimensions are loaded from the model parameters, a SelectedDeviceType of Integrated forces the
 * integrated flag, and an empty dimension-data attribute is filled with function 10. On save,
 * dimensions are written back to the model parameters. Cloning can turn the valve into another
 * valve product according to the target class id, and the default exclude list depends on the
 * integrated flag, the class id and the LOD state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.QbaseHandlers;
using RenroTo.QbaseHandlers.RessurceExtractor;
using RenroTo.Utils;
using Qdraw;

namespace RenroTo.Models.Products
{
	public class RadiatorValveProduct : PipingProduct
	{
		/// <summary>
		/// Read only in ProductUpdateAfterRead, where Integrated writes "BIV"; Normal and Unknown
		/// change nothing there.
		/// </summary>
		public RadiatorValveDeviceType SelectedDeviceType { get; set; }

		public bool IsInterpolationAllowed { get; set; }

		/// <summary>
		/// True only when the device-type attribute exists and its value equals "BIV"; a missing
		/// attribute or a null value reads as false.
		/// </summary>
		public bool IsIntegratedValve
		{
			get
			{
				ProductAttribute integratedValveAttribute;
				TryGetAttribute(
					CommonUtils.GetName<CommonAttributeNameMessages>((short) CommonAttributeNameMessages.CAC_DEVICE_TYPE), out integratedValveAttribute);
				if (integratedValveAttribute != null &&
				    integratedValveAttribute.Value != null)
				{
					if (integratedValveAttribute.Value.Equals("BIV"))
					{
						return true;
					}
					return false;
				}
				return false;
			}
			set {
				// Assigning false does nothing, so this setter can only turn the flag on.
				if (value)
				{
					ProductAttribute integratedValveAttribute;
					TryGetAttribute(
						CommonUtils.GetName<CommonAttributeNameMessages>((short) CommonAttributeNameMessages.CAC_DEVICE_TYPE),
						out integratedValveAttribute);
					if (integratedValveAttribute != null)
					{
						integratedValveAttribute.SetValue("BIV");
					}
					else
					{
						// When the attribute is absent it is created with an empty string and then
						// looked up again so that "BIV" can be set on it.
						AddAttribute(1517, typeof(string), CommonUtils.GetName<CommonAttributeNameMessages>((short)CommonAttributeNameMessages.CAC_DEVICE_TYPE), string.Empty);
						ProductAttribute newIntegratedValveAttribute;
						TryGetAttribute(CommonUtils.GetName<CommonAttributeNameMessages>((short)CommonAttributeNameMessages.CAC_DEVICE_TYPE), out newIntegratedValveAttribute);
						newIntegratedValveAttribute.SetValue("BIV");
					}
				}
			}
		}

		/// <summary>
		/// These three flags share a single function code, so setting one of them true makes the
		/// other two read false. A getter also reads false when GetFuncCode returns -1.
		/// </summary>
		public bool IsNormalRadiatorValve
		{
			get { return GetFuncCode() == 20; }
			set { if (value) SetFuncCode(20);}
		}

		public bool IsPressureIndependentRadiatorValve
		{
			get { return GetFuncCode() == 30; }
			set { if (value) SetFuncCode(30); }

		}

		public bool IsWithoutValve
		{
			get { return GetFuncCode() == 10; }
			set { if (value) SetFuncCode(10); }
		}

		public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
		{
			UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);
			if (SelectedDeviceType == RadiatorValveDeviceType.Integrated)
			{
				// Integrated replaces whatever device-type value was read with "BIV".
				IsIntegratedValve = true;
			}

			ProductAttribute radiatorValve;
			TryGetAttribute(CommonUtils.GetName<AttributeNameMessages>((short)AttributeNameMessages.CAC_HNDEVICEDIMDATA), out radiatorValve);
			// Fills in the attribute only when it exists but holds null; an existing data object
			// is left as it is.
			if (radiatorValve != null && radiatorValve.GetValue<object>() == null)
			{
				HnDeviceDimData device = new HnDeviceDimData()
				{
					Func = 10// Without valve
				};
				radiatorValve.SetValue<object>(device);
			}
			base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
		}

		public override void ProductUpdateBeforeSave(bool updateVersion = true)
		{
			UpdateQmodelParamsFromDimensions();
			base.ProductUpdateBeforeSave(updateVersion);
		}

		public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
		{
			// The use-case list is set only for a 90-degree pipe angle; otherwise it keeps its
			// current value.
			if (IsPipeAngle90Degrees())
			{
				ProductAttribute useCasePerConnectionsAttribute;
				TryGetAttribute(CommonUtils.GetName<AttributeNameMessages>((short)AttributeNameMessages.CAC_USECASEPERCONNECTIONS), out useCasePerConnectionsAttribute);
				useCasePerConnectionsAttribute.SetValue(new List<long>() { 108004, 101301, 101302, 101201, 101202, 103006, 107001, 109001 });
			}
			
		}

		/// <summary>
		/// With an empty argument the checks run in order: the integrated flag, then the
		/// CHANDLING_VALVE class, then LOD-only, then the default list. The integrated flag
		/// therefore wins even for a CHANDLING_VALVE.
		/// </summary>
		public override void HandleExcludeApplication(string exclude = "")
		{
			if (exclude.Equals(string.Empty))
			{
				if (IsIntegratedValve)
				{
					base.HandleExcludeApplication("MC152,MRV201");
				}
				else if (ClassID == cid.CHANDLING_VALVE)
				{
					base.HandleExcludeApplication("MC201,MRV201");
				}
				else if (IsLodOnly)
				{
					base.HandleExcludeApplication("MC182,MRV182");
				}
				else
				{
					base.HandleExcludeApplication("MC152,MRV152");
				}
			}
			else
			{
				base.HandleExcludeApplication(exclude);
			}
		}

		public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
		{

			// A target class id selects the concrete product type of the clone. No id, or an id
			// the switch does not list, gives a RadiatorValveProduct.
			if (cloneClassID.HasValue)
			{
				switch (cloneClassID.Value)
				{
					case cid.COTHER_PIPE_COMPONENT: // Other pipe component
						return base.Clone<OtherPipeComponentProduct>(selectedAttributes, cloneClassID, selectedDatasets);
					case cid.COTHERVALVE: // Other valve
						return base.Clone<OtherValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
					case cid.CRADIATOR_VALVE: // Normal radiator valve
						return base.Clone<RadiatorValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
					case cid.CHANDLING_VALVE: // Pressure independent radiator valve
						return base.Clone<RadiatorValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
					case cid.CSTOPVALVE: // Stop valve
						return base.Clone<StopValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
					case cid.CBALANCE_VALVE: // Balancing valve
						return base.Clone<BalancingValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
					case cid.CTHREEPORTVALVE: // 3-port control valve
						return base.Clone<ThreePortValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
					case cid.CMIXINGVALVE: // Mixing valve
						return base.Clone<MixingValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
				}
			}
			return base.Clone<RadiatorValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
		}

		/// <summary>
		/// Reads only the first variant's dimension data; no variants, no attribute or a null value
		/// all give -1, which matches none of the flag codes.
		/// </summary>
		private short GetFuncCode()
		{
			if (Variants != null && Variants.Count > 0)
			{
				ProductAttribute hnDeviceDimData;
				Variants.First().TryGetAttribute((short)AttributeNameMessages.CAC_HNDEVICEDIMDATA, out hnDeviceDimData);
				if (hnDeviceDimData != null)
				{
					HnDeviceDimData hnDeviceDimDataValue = (HnDeviceDimData)hnDeviceDimData.GetValue<object>();
					if (hnDeviceDimDataValue != null)
					{
						return hnDeviceDimDataValue.Func;
					}
					
					return -1;
				}
				
				return -1;
			}
			
			return -1;
		}

		/// <summary>
		/// Writes the code into every variant, while GetFuncCode reads only the first one, so after
		/// a set all variants agree.
		/// </summary>
		private void SetFuncCode(short func)
		{
			foreach (Variant variant in Variants)
			{
				// Only Func of the existing data is changed; a new object is created when there is
				// no existing data.
				HnDeviceDimData hnDeviceDimData = variant.Attributes["HnDeviceDimData"].GetValue<object>() as HnDeviceDimData;
				if (hnDeviceDimData == null)
				{
					hnDeviceDimData = new HnDeviceDimData();
				}
				hnDeviceDimData.Func = func;
				variant.Attributes["HnDeviceDimData"].SetValue<object>(hnDeviceDimData);
			}

		}

		public enum RadiatorValveDeviceType
		{
			Unknown, Normal, Integrated
		}
	}
}
