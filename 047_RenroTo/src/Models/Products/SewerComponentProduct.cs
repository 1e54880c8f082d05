/*
 * Models a sewer component whose use-case list follows the layout of its two connection points.
 * The list is computed on creation and again before each save. For the sewer component class only,
 * connection points 601 and 602 are looked up, and a fixed list is set for a right-angle layout or
 * an opposite, offset layout. Every other case clears the list.
 */
using System.Collections.Generic;
using Qdraw;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;

namespace RenroTo.Models.Products
{
	public class SewerComponentProduct : Product
	{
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
			return base.Clone<SewerComponentProduct>(selectedAttributes, cloneClassID, selectedDatasets);
		}

		public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
		{
			SetBehaviour();
		}

		private void SetBehaviour()
		{
			ProductAttribute useCasePerConnectionsAttribute;
			// Runs only for the sewer component class and only when the use-case attribute exists;
			// otherwise the list is left untouched.
			if (ClassID == cid.CSEWERCOMPONENT && TryGetAttribute(CommonUtils.GetName<AttributeNameMessages>((short)AttributeNameMessages.CAC_USECASEPERCONNECTIONS), out useCasePerConnectionsAttribute))
			{
				CQmdConnectionPoint[] points = GetConnectionPointsFromModel(601, 602);
				// Finding fewer or more than two points clears the list instead of guessing a
				// layout.
				if (points.Length != 2)
				{
					useCasePerConnectionsAttribute.Clear();
				}
				else
				{
					ConnectionPortOrientation orientation = CommonUtils.GetPortOrientation(points[0], points[1]);
					// The two lists differ in one entry only, 103006 for a right angle and 103005
					// for the offset opposite layout.
					switch (orientation)
					{
						case ConnectionPortOrientation.RightAngle:
							useCasePerConnectionsAttribute.SetValue(new List<long>() { 102501, 108004, 101001, 101002, 103006, 109001, 107001, 111001, 110001 });
							break;
						case ConnectionPortOrientation.OppositeNotSameLine:
							useCasePerConnectionsAttribute.SetValue(new List<long>() { 102501, 108004, 101001, 101002, 103005, 109001, 107001, 111001, 110001 });
							break;
						default:
							useCasePerConnectionsAttribute.Clear();
							break;
					}
				}
			}
		}

		public override void ProductUpdateBeforeSave(bool updateVersion = true)
		{
			// Recomputed before each save, so changes to the connection points made since creation
			// are reflected.
			SetBehaviour();
			base.ProductUpdateBeforeSave(updateVersion);
		}
	}
}
