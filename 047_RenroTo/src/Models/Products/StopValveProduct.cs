/*
 * Models a stop valve on a piping product. Before save, dimensions are copied to the model
 * parameters. On creation, the base initialization runs first, and then a 90-degree pipe angle
 * sets a fixed use-case list. Cloning can switch to another valve product according to the target
 * class id and otherwise falls back to a stop valve.
 */
using System.Collections.Generic;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using Qdraw;

namespace RenroTo.Models.Products
{
	public class StopValveProduct : PipingProduct
	{
		public override void ProductUpdateBeforeSave(bool updateVersion = true)
		{
			UpdateQmodelParamsFromDimensions();
			base.ProductUpdateBeforeSave(updateVersion);
		}

		public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
		{
			// The base step runs before the use-case list is set, so for a 90-degree angle the
			// list written below is the one that remains.
			base.ProductSpecificInitializationOnCreate(isCreatedByTemplate, qbaseController);
			if (IsPipeAngle90Degrees())
			{
				ProductAttribute useCasePerConnectionsAttribute;
				TryGetAttribute(CommonUtils.GetName<AttributeNameMessages>((short)AttributeNameMessages.CAC_USECASEPERCONNECTIONS), out useCasePerConnectionsAttribute);
				useCasePerConnectionsAttribute.SetValue(new List<long>() { 108004, 101301, 101302, 101201, 101202, 103006, 107001, 109001 });
			}
		}

		/// <summary>
		/// An empty argument picks the default list by LOD state; any other argument is passed on
		/// unchanged.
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
			// Uses the same class-id table as RadiatorValveProduct.Clone. No id, or an id the
			// switch does not list, gives a StopValveProduct.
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
			return base.Clone<StopValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
		}
	}
}
