/*
 * Models a sewer device, either a floor drain or a sewer point, whose shape id, use-case list and
 * shape attribute are derived from its ports and named dimensions. The private shapeId field
 * carries state from SetBehavior, which picks 621 or 622, to SetShape, which writes that id with a
 * diameter and a height into the shape attribute, so SetBehavior must run first. Read and save
 * both run this pair. Save also refreshes the port sizes and copies the first port size into the
 * connection-diameter attribute.
 */
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using RenroTo.Models.OverridedMagiQpd;
using Qdraw;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenroTo.Models.Products
{
	public class SewerDeviceProduct : Product
	{
		/// <summary>
		/// Pairs the two device types with the ids 621 and 622 that SetBehavior and SetShape use as
		/// literals.
		/// </summary>
		private Dictionary<SewerDeviceType, short> deviceTypeDictionary = new Dictionary<SewerDeviceType, short>
		{
			{ SewerDeviceType.FloorDrain, 621 },
			{ SewerDeviceType.SewerPoint, 622 }
		};

		public enum SewerDeviceType
		{
			FloorDrain, SewerPoint, UNKNOWN
		}

		/// <summary>
		/// 0 means no shape has been chosen, and SetShape then writes nothing.
		/// </summary>
		private short shapeId = 0;

		public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
		{
			UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);

			ProductAttribute shapeAttribute;
			if (TryGetAttribute(CommonUtils.GetName<CommonAttributeNameMessages>((short)CommonAttributeNameMessages.CAC_SHAPE_ID), out shapeAttribute)
				&& shapeAttribute.GetValue<List<short>>() != null && shapeAttribute.GetValue<List<short>>().Count > 0)
			{
				// This stored value survives only when SetBehavior neither resets it, because the
				// use-case attribute is missing, nor assigns a new one, because there are no ports
				// or there is one port with neither DC nor D.
				shapeId = shapeAttribute.GetValue<List<short>>()[0];
			}

			SetBehavior();
			SetShape();

			base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
		}

		public override void ProductUpdateBeforeSave(bool updateVersion = true)
		{
			UpdateQmodelParamsFromDimensions();
			// Port sizes are refreshed before they are read back below.
			UpdateConnectionPortSizes();
			UpdateConnectionPortSizesForPlumbing();

			List<CConnectionPortSizes> csCps = GetConnectionPortSizeList(false);
			if (csCps.Count > 0)
			{
				ProductAttribute connectionDiameterAttribute;
				TryGetAttribute(CommonUtils.GetName<CommonAttributeNameMessages>((short)CommonAttributeNameMessages.CAC_CONNECTION_DIAMETER), out connectionDiameterAttribute);
				// The connection diameter is the b value of the first port size, cast to short.
				connectionDiameterAttribute.SetValue(new List<short>() { (short)csCps[0].b });
			}
			
			SetBehavior();
			SetShape();
			base.ProductUpdateBeforeSave(updateVersion);
		}

		public void UpdateConnectionPortSizesForPlumbing()
		{
			List<CConnectionPortSizes> csCps = GetConnectionPortSizeList(false);
			ProductAttribute connectionPortSizesAttribute;
			// More than one port size stores the whole list; zero or one clears the attribute.
			if (csCps.Count > 1)
			{
                if (TryGetAttribute(CommonUtils.GetName<QPDSrvAttributeNameMessages>((short)QPDSrvAttributeNameMessages.CAC_CONNECTION_PORT_SIZES), out connectionPortSizesAttribute))
                {
	                connectionPortSizesAttribute.SetValue<object[]>(csCps.ToArray());
                }
			}
			else
			{
				if (TryGetAttribute(CommonUtils.GetName<QPDSrvAttributeNameMessages>((short)QPDSrvAttributeNameMessages.CAC_CONNECTION_PORT_SIZES), out connectionPortSizesAttribute))
				{
					connectionPortSizesAttribute.Clear();
				}
			}
		}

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
					base.HandleExcludeApplication("MC141,MRV141");
				}
			}
			else
			{
				base.HandleExcludeApplication(exclude);
			}
		}

		public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
		{
			SetBehavior();
		}

		public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
		{
			return base.Clone<SewerDeviceProduct>(selectedAttributes, cloneClassID, selectedDatasets);
		}

		private void SetBehavior()
		{
			CQmdConnectionPort[] ports = GetConnectionPortsWithCurrentDimensions();
			ProductAttribute useCasePerConnectionsAttribute;
			if (TryGetAttribute(CommonUtils.GetName<AttributeNameMessages>((short)AttributeNameMessages.CAC_USECASEPERCONNECTIONS), out useCasePerConnectionsAttribute))
			{
				// When the attribute exists, both the list and the id are reset, so each run
				// starts from nothing.
				useCasePerConnectionsAttribute.Clear();
				shapeId = 0;
			}

			if (ports != null)
			{
				// With a single port, a DC dimension makes a sewer point (622) that gets use cases
				// only when CA is also present. Otherwise a D dimension makes a floor drain (621)
				// with an empty list.
				if (ports.Length == 1)
				{
					if (Dimensions.FirstOrDefault(x => x.Name == "DC") != null)
					{
						shapeId = 622;
						if (Dimensions.FirstOrDefault(x => x.Name == "CA") != null)
						{
							// useCasePerConnectionsAttribute is null here if the attribute was not
							// found, and then no use cases are set.
							useCasePerConnectionsAttribute?.SetValue(new List<long>() { 101001, 101002, 101003, 108001, 109001 });
						}
					}
					else if (Dimensions.FirstOrDefault(x => x.Name == "D") != null)
					{
						shapeId = 621;
					}
				}
				else
				{
					// Any port count other than one, zero included, gives 622; a CA dimension adds
					// 101003 to the list.
					shapeId = 622;
					if (Dimensions.FirstOrDefault(x => x.Name == "CA") != null)
					{
						useCasePerConnectionsAttribute?.SetValue(new List<long>() { 101001, 101002, 101003, 108001, 109001, 103008 });
					}
					else
					{
						useCasePerConnectionsAttribute?.SetValue(new List<long>() { 101001, 101002, 108001, 109001, 103008 });
					}
				}
			}
		}

		private void SetShape()
		{
			ProductAttribute shapeAttribute;
			TryGetAttribute(CommonUtils.GetName<CommonAttributeNameMessages>((short)CommonAttributeNameMessages.CAC_SHAPE_ID), out shapeAttribute);
			// For 622 both D and H are needed. For example, D "110.6" and H "50" store {622, 110,
			// 50}, because Math.Truncate drops the fraction.
			if (shapeId == 622)
			{
				IEnumerable<Dimension> shapeDims = Dimensions.Where(x => x.Name.Equals("D") || x.Name.Equals("H"));
				if (shapeDims.Count() == 2)
				{
					float diameter;
					float.TryParse(shapeDims.FirstOrDefault(x => x.Name == "D").Value, out diameter);
					float height;
					float.TryParse(shapeDims.FirstOrDefault(x => x.Name == "H").Value, out height);
					shapeAttribute.SetValue(new List<short>() { shapeId, (short)Math.Truncate(diameter), (short)Math.Truncate(height) });
				}
			}
			else if (shapeId == 621)
			{
				// For 621 only D is needed and the height entry is fixed at 10. A D value that
				// fails to parse leaves diameter at 0, so 0 is stored.
				if (Dimensions.Any(x => x.Name == "D"))
				{
					float diameter;
					float.TryParse(Dimensions.FirstOrDefault(x => x.Name == "D").Value, out diameter);
					shapeAttribute.SetValue(new List<short>() { shapeId, (short)Math.Truncate(diameter), 10 });
				}
			}

		}
	}
}
