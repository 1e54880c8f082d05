/*
 * Models an access panel product whose device type is kept in step with two stored attributes. On
 * read, the first entry of the shape-id attribute is looked up in a type-to-id table to set
 * DeviceType. On save, DeviceType is written back as a shape id and is also mapped onto a coarser
 * category that is stored as a string. On creation, DeviceType is inferred from how many
 * connection port sizes have ids between 200 and 300, and from their shape.
 */
using System.Collections.Generic;
using System.Linq;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using RenroTo.Models.OverridedMagiQpd;
using Qdraw;

namespace RenroTo.Models.Products
{
	public class AccessPanelProduct : Product
	{
		public AccessPanelDeviceType DeviceType { get; set; }

		/// <summary>
		/// True for the two circular types and Comp, while IsRectangle covers the other three with
		/// oval counted as rectangular, so UNKNOWN is neither.
		/// </summary>
		public bool IsCircular
		{ get { return DeviceType == AccessPanelDeviceType.DuctSideCircular || DeviceType == AccessPanelDeviceType.PlugCircular || DeviceType == AccessPanelDeviceType.Comp; } }

		public bool IsRectangle
		{ get { return DeviceType == AccessPanelDeviceType.DuctSideRectangle || DeviceType == AccessPanelDeviceType.DuctSideOval || DeviceType == AccessPanelDeviceType.PlugRectangle; } }

		/// <summary>
		/// Returns the same dictionary instance as the private table, so a caller that changes it
		/// also changes the ids used on read and save.
		/// </summary>
		public Dictionary<AccessPanelDeviceType, short> DeviceTypeDictionary
		{ get { return deviceTypeDictionary; } }

		/// <summary>
		/// Each known type maps to the shape id kept as the first list entry; the reverse lookup on
		/// read takes the first type carrying a given id.
		/// </summary>
		private Dictionary<AccessPanelDeviceType, short> deviceTypeDictionary = new Dictionary<AccessPanelDeviceType, short>
		{
			{ AccessPanelDeviceType.PlugCircular, 5522 },
			{ AccessPanelDeviceType.PlugRectangle, 5542 },
			{ AccessPanelDeviceType.Comp, 6021 },
			{ AccessPanelDeviceType.DuctSideCircular, 6024 },
			{ AccessPanelDeviceType.DuctSideRectangle, 6041 },
			{ AccessPanelDeviceType.DuctSideOval, 6042 }
		};
		
		public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
		{
			ProductAttribute shapeAttribute;
			bool foundShapeAttribute = TryGetAttribute(CommonUtils.GetName<AttributeNameMessages>((short)AttributeNameMessages.CAC_SHAPE_ID), out shapeAttribute);
			// Only a non-empty list changes DeviceType; otherwise DeviceType keeps whatever value
			// it already had.
			if (shapeAttribute.GetValue<List<short>>() != null && shapeAttribute.GetValue<List<short>>().Count > 0)
			{
				// A shape id with no match in the dictionary gives UNKNOWN, so the save keeps that id.
				DeviceType = deviceTypeDictionary.Where(x => x.Value == shapeAttribute.GetValue<List<short>>()[0]).Select(x => x.Key).DefaultIfEmpty(AccessPanelDeviceType.UNKNOWN).First();
			}
			base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
		}

		public override void ProductUpdateBeforeSave(bool updateVersion = true)
		{
			// Dimensions are copied into the model parameters before the attributes below are
			// written.
			UpdateQmodelParamsFromDimensions();
			ProductAttribute shapeAttribute;
			bool foundShapeAttribute = TryGetAttribute(CommonUtils.GetName<AttributeNameMessages>((short)AttributeNameMessages.CAC_SHAPE_ID), out shapeAttribute);
			// UNKNOWN has no entry in the dictionary, so its stored shape id is left as it is.
			short shapeId;
			if (deviceTypeDictionary.TryGetValue(DeviceType, out shapeId))
			{
				shapeAttribute.SetValue(new List<short>() { shapeId });
			}
			ProductAttribute deviceTypeAttribute;
			// A missing device-type attribute is skipped, so only the shape id is updated in that
			// case.
			TryGetAttribute(CommonUtils.GetName<CommonAttributeNameMessages>((short)CommonAttributeNameMessages.CAC_DEVICE_TYPE), out deviceTypeAttribute);
			if (deviceTypeAttribute != null)
			{
				// Stays UNKNOWN when DeviceType matches no case, so an unknown panel stores the
				// string "UNKNOWN".
				DbaseDeviceType dbaseDeviceType = DbaseDeviceType.UNKNOWN;
				switch (DeviceType)
				{
					case AccessPanelDeviceType.PlugCircular:
					case AccessPanelDeviceType.PlugRectangle:
						dbaseDeviceType = DbaseDeviceType.PLUG;
						break;
					case AccessPanelDeviceType.Comp:
						dbaseDeviceType = DbaseDeviceType.COMP;
						break;
					case AccessPanelDeviceType.DuctSideCircular:
					case AccessPanelDeviceType.DuctSideRectangle:
					case AccessPanelDeviceType.DuctSideOval:
						dbaseDeviceType = DbaseDeviceType.DUCTSIDE;
						break;
				}
				// Stored as the enum name; for example DuctSideOval falls into the duct-side case
				// and stores "DUCTSIDE".
				deviceTypeAttribute.SetValue(dbaseDeviceType.ToString());
			}
			base.ProductUpdateBeforeSave(updateVersion);
		}
		
		public enum AccessPanelDeviceType
		{
			PlugCircular, PlugRectangle, Comp, DuctSideCircular, DuctSideRectangle, DuctSideOval, UNKNOWN
		}
		public enum DbaseDeviceType
		{
			PLUG, COMP, DUCTSIDE, UNKNOWN
		}
		public enum AccessPanelDimension
		{
			Length,Width,Height,DuctSize
		}

		/// <summary>
		/// An empty argument picks a default exclude list according to whether the product is
		/// LOD-only; any other argument is passed on unchanged.
		/// </summary>
		public override void HandleExcludeApplication(string exclude = "")
		{
			if (exclude.Equals(string.Empty))
			{
				if (IsLodOnly)
				{
					base.HandleExcludeApplication("MC182,MRV182");
				}
				else
				{
					base.HandleExcludeApplication("MC141,MRV171");
				}
			}
			else
			{
				base.HandleExcludeApplication(exclude);
			}
		}

		public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
		{
			// Keeps only port sizes whose connection point id is strictly between 200 and 300,
			// that is 201 to 299.
			List<CConnectionPortSizes> csCps = GetConnectionPortSizeList(false).FindAll(cps => cps.connectionpointID > 200 && cps.connectionpointID < 300);
			// Starting from UNKNOWN means three or more matching ports leave the type unknown.
			DeviceType = AccessPanelDeviceType.UNKNOWN;
			// No matching port gives a duct-side rectangular panel, one gives a plug whose shape
			// code 0 means circular and any other code means rectangular, and two give Comp.
			if (csCps.Count == 0)
			{
				DeviceType = AccessPanelDeviceType.DuctSideRectangle;
			}
			if (csCps.Count == 1)
			{
				if (csCps[0].shape == 0)
				{
					DeviceType = AccessPanelDeviceType.PlugCircular;
				}
				else
				{
					DeviceType = AccessPanelDeviceType.PlugRectangle;
				}

			}
			if (csCps.Count == 2)
			{
				DeviceType = AccessPanelDeviceType.Comp;
			}

			base.ProductSpecificInitializationOnCreate(isCreatedByTemplate, qbaseController);
		}

		public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
		{
			// Always clones as AccessPanelProduct, whatever T and cloneClassID are.
			return base.Clone<AccessPanelProduct>(selectedAttributes, cloneClassID, selectedDatasets);
		}
	}

}
