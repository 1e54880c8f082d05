/*
 * Maps a manifold product's stored attributes to and from in-memory valve state. On read,
 * ProductUpdateAfterRead parses the qmodel parameters, derives the valve type from the
 * HnDeviceDimData Func code, and loads the flow curve entries into ADpCurvesPipingList. Once the
 * base read has run, the subtype and valve-position codes in qPortWblockCol are filled in.
 * ProductUpdateBeforeSave runs the reverse path: it writes the curves back and recomputes port
 * diameters and main and sub connection counts from the qmodel string and connection ports. The
 * qmodel parameter string is shared state, and its MP1 to MP4 names drive most of the derived
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using Qdraw;

namespace RenroTo.Models.Products
{
	public class ManifoldProduct : Product
	{
		/// <summary>
		/// Marks a curve value as unset; entries with this value in a, Qv or Dp are dropped when
		/// curves are written back, and it is used for stop-valve placeholders.
		/// </summary>
		private const float InvalidFloatValue = -999f;

		public enum ValveTypes
		{
			StopValve = 1,
			BalancingValve = 2
		}

		public enum ValvePositions
		{
			ValveOnSupply = 1,
			ValveOnReturn = 2
		}

		/// <summary>
		/// In-memory curve entries; a stop valve holds exactly one entry built from DpCurve, while
		/// a balancing valve holds one entry per stored ADpCurvesManifold element.
		/// </summary>
		public List<ADpCurvesPiping> ADpCurvesPipingList { get; set; }

		public ValveTypes ValveType { get; set; }

		public ValvePositions ValvePosition
		{
			get
			{
				// qPortWblockCol holds the subtype code at index 0 and the valve position at index
				// 1; other classes, or a missing or short list, report ValveOnSupply.
				var value = ValvePositions.ValveOnSupply;
				if (ClassID == cid.CMANIFOLD)
				{
					ProductAttribute attribute;
					TryGetAttribute(nameof(ProductAttribute.SIa.qPortWblockCol), out attribute);

					// Reading the position also repairs a one-element list in place by appending
					// ValveOnSupply (1), so this getter can change the stored attribute.
					if ((attribute != null) && (attribute.GetValue<List<short>>() != null) &&
					    (attribute.GetValue<List<short>>().Count == 1))
					{
						attribute.GetValue<List<short>>().Insert(1, 1);
					}

					if ((attribute != null) && (attribute.GetValue<List<short>>() != null) &&
					    (attribute.GetValue<List<short>>().Count >= 2))
					{
						value = (ValvePositions) attribute.GetValue<List<short>>()[1];
					}
				}

				return value;
			}
			set
			{
				// Undefined enum values and unchanged positions are ignored, so the attribute is
				// written only when the value actually changes.
				if (ValvePosition != value && Enum.IsDefined(value.GetType(), value))
				{
					ProductAttribute attribute;
					TryGetAttribute(nameof(ProductAttribute.SIa.qPortWblockCol), out attribute);

					if ((attribute != null) && (attribute.GetValue<List<short>>() != null))
					{
						// An empty list gets the two-way subtype code (2) first, so the position
						// always lands at index 1; for example, setting ValveOnReturn on [] gives
						// [2, 2].
						if ((attribute.GetValue<List<short>>()).Count == 0)
						{
							(attribute.GetValue<List<short>>()).Insert(0, 2);
						}

						if ((attribute.GetValue<List<short>>()).Count == 1)
						{
							(attribute.GetValue<List<short>>()).Insert(1, (short) value);
							return;
						}

						attribute.GetValue<List<short>>()[1] = (short) value;
					}
				}
			}
		}

		/// <summary>
		/// The setters only act on true; assigning false leaves ValveType unchanged, so switching
		/// types must go through the other property.
		/// </summary>
		public bool IsStopValve
		{
			get { return (ValveType == ValveTypes.StopValve); }

			set
			{
				if (value)
				{
					ValveType = ValveTypes.StopValve;
				}
			}
		}

		public bool IsBalancingValve
		{
			get { return (ValveType == ValveTypes.BalancingValve); }

			set
			{
				if (value)
				{
					ValveType = ValveTypes.BalancingValve;
				}
			}
		}

		public override List<string> DiagramLimitAttributes
		{
			get
			{
				// Builds a fresh list each time, so adding HnDeviceDimData never changes the base
				// class's list.
				var diagramLimitAttributes = new List<string>();
				base.DiagramLimitAttributes.ForEach(x => diagramLimitAttributes.Add(x));
				diagramLimitAttributes.Add(nameof(HnDeviceDimData));
				return diagramLimitAttributes;
			}
		}

		//
		// Class constructor
		//
		public ManifoldProduct()
		{
			ADpCurvesPipingList = new List<ADpCurvesPiping>();
			// Stop valve is the default until DefineValveTypeFromProduct finds a recognised Func
			// code.
			ValveType = ValveTypes.StopValve;
		}

		/// <summary>
		/// Performs product-specific initialization when product is created
		/// </summary>
		/// <param name="isCreatedByTemplate">If product was created by template, this will be true.</param>
		/// <param name="qbaseController">QbaseController</param>
		public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
		{
			// Template-created products keep their template device data; others get device data
			// with DpMin 1.0 and the default Func, which the read path treats as an unrecognised
			// code.
			if (!isCreatedByTemplate)
			{
				ProductAttribute attribute;
				TryGetAttribute(nameof(ProductAttribute.SIa.hnDeviceDimData), out attribute);

				if (attribute != null)
				{
					attribute.SetValue(
						new HnDeviceDimData()
						{
							DpMin = 1.0f
						});
				}
			}
		}

		public bool IsOneWayManifold()
		{
			// A manifold counts as one-way when its qmodel string exists and has no "MP3"; for
			// example, "MP1=20;MP2=20" is one-way and "MP1=20;MP3=20" is two-way. A missing string
			// counts as two-way.
			var qmodelFilename = QmodelParams.GetQmodelParams(this);
			if ((qmodelFilename != null)
				&& ((qmodelFilename.GetValue<string>() != null) && qmodelFilename.GetValue<string>().Contains("MP3") == false))
			{
				return true;
			}

			return false;
		}

		public bool IsTwoWayManifold()
		{
			return !IsOneWayManifold();
		}

		public void UpdateQpdSubTypeCode()
		{
			// qpdSubTypeCode is used to define the manifold type, either 1wayManifold or 2wayManifold
			if (ClassID == cid.CMANIFOLD)
			{
				ProductAttribute attribute;
				var attributeExist = TryGetAttribute(nameof(ProductAttribute.SIa.qPortWblockCol), out attribute);
				if (attribute.GetValue<List<short>>() == null)
				{
					attribute.SetValue(new List<short>());
				}

				// The subtype code is written only when the list is empty or the attribute was
				// absent, so an existing code at index 0 is kept.
				if (!attributeExist || ((attribute.GetValue<List<short>>()).Count == 0))
				{
					if ((attribute.GetValue<List<short>>()).Count > 1)
					{
						(attribute.GetValue<List<short>>()).RemoveAt(0);
					}

					if (IsOneWayManifold())
					{
						(attribute.GetValue<List<short>>()).Insert(0, 1); // 1wayManifold
					}
					else
					{
						(attribute.GetValue<List<short>>()).Insert(0, 2); // 2wayManifold
					}
				}

				// After the subtype is set, a missing position defaults to ValveOnSupply; an empty
				// list on a one-way manifold becomes [1, 1].
				if ((attribute.GetValue<List<short>>() != null) && (attribute.GetValue<List<short>>()).Count == 1)
				{
					(attribute.GetValue<List<short>>()).Insert(1, (short) ValvePositions.ValveOnSupply);
				}
			}
		}

		/// <summary>
		/// Runs after product is read from database.
		/// </summary>
		/// <param name="classId">ClassID of the product</param>
		/// <param name="qbaseController">Qbase controller</param>
		/// <param name="isCreateMissingQmodelParams">If qmodel params are missing from product, they will be created if this is true</param>
		public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
		{
			// This function shall be called before calling the following two function (which parse the Qmodel params).
			UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);
			// Must follow the qmodel parse and precede the curve setup below, because
			// InitializeADpCurvesManifoldList branches on the valve type decided here.
			DefineValveTypeFromProduct();

			// ManifoldProduct only
			ProductAttribute valveDescriptionAttribute;
			TryGetAttribute(nameof(ProductAttribute.SIa.hnDeviceDimData), out valveDescriptionAttribute);
			// Device data missing on a product being read is rebuilt with Func 10 or 20, matching
			// the codes DefineValveType maps back to stop and balancing valves.
			if ((valveDescriptionAttribute != null) && (valveDescriptionAttribute.GetValue() == null))
			{
				var tmpDeviceDimData = new HnDeviceDimData();
				if (ValveType == ValveTypes.StopValve)
				{
					tmpDeviceDimData.Func = 10;
				}
				else
				{
					tmpDeviceDimData.Func = 20;
				}

				valveDescriptionAttribute.SetValue(tmpDeviceDimData);
			}

			// ManifoldProduct only
			InitializeADpCurvesManifoldList();

			// ManifoldProduct only
			ADpCurvesManifoldListToArray();
			// UpdateQpdSubTypeCode runs after the base read so that the subtype derived from
			// IsOneWayManifold sees the fully read attributes.
			base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
			// This function must be called also after the base call of the ProductUpdateAfterRead(...) function.
			UpdateQpdSubTypeCode();
		}

		public override void ProductUpdateBeforeSave(bool updateVersion = true)
		{
			UpdateQmodelParamsFromDimensions();

			// ManifoldProduct only
			if (IsBalancingValve)
			{
				ADpCurvesManifoldListToArray();
			}

			// ManifoldProduct only
			if (IsStopValve)
			{
				// The stop-valve path keeps DpCurve in step with the single list entry, creating
				// an empty DpCurve when none is stored.
				var qvDpCurve = Attributes[nameof(ProductAttribute.SIa.DpCurve)].GetValue() as DpCurve;
				if (qvDpCurve == null)
				{
					qvDpCurve = new DpCurve();
					Attributes[nameof(ProductAttribute.SIa.DpCurve)].SetValue(qvDpCurve);
				}

				// An empty list is rebuilt from the fresh DpCurve, so index 0 below always exists
				// for a stop valve.
				if (ADpCurvesPipingList.Count == 0)
				{
					qvDpCurve = new DpCurve();
					Attributes[nameof(ProductAttribute.SIa.DpCurve)].SetValue(qvDpCurve);
					InitializeADpCurvesManifoldList();
				}

				qvDpCurve.Qv = ADpCurvesPipingList[0].QvAsFloat;
				qvDpCurve.Dp = ADpCurvesPipingList[0].DpAsFloat;
				// When both values are still the unset marker, the stored DpCurve is cleared
				// rather than saved with placeholder numbers.
				if (qvDpCurve.Dp == InvalidFloatValue &&
				    qvDpCurve.Qv == InvalidFloatValue)
				{
					Attributes[nameof(ProductAttribute.SIa.DpCurve)].SetValue(null);
				}
			}

			var diameters = GetDiameters();
			// Update diameters only if there were diameters available.
			// This is to support making changes to products without the drawing.
			if (diameters.Count > 0)
			{
				ProductAttribute qConnDiametersAttribute;
				if (
					TryGetAttribute(nameof(ProductAttribute.SIa.qConnDiameters), out qConnDiametersAttribute))
				{
					qConnDiametersAttribute.SetValue(diameters);
				}
			}

			var numberOfMainConnections = GetMainConnections();
			// Update numberOfMainConnections only if there were main connections available.
			// This is to support making changes to products without the drawing.
			if (numberOfMainConnections.Count > 0)
			{
				ProductAttribute numberOfMainConnectionsAttribute;
				if (
					TryGetAttribute(nameof(ProductAttribute.SIa.numberOfMainConnections), out numberOfMainConnectionsAttribute))
				{
					numberOfMainConnectionsAttribute.SetValue(numberOfMainConnections);
				}
			}

			// Unlike diameters and main connections, the sub-connection count is always written,
			// even when the computed list is empty.
			var numberOfSubConnections = GetNumberOfSubConnections(numberOfMainConnections);
			ProductAttribute numberOfSubConnectionsAttribute;
			if (TryGetAttribute(nameof(ProductAttribute.SIa.numberOfSubConnections), out numberOfSubConnectionsAttribute))
			{
				numberOfSubConnectionsAttribute.SetValue(numberOfSubConnections);
			}

			UpdateConnectionPortSizes();

			base.ProductUpdateBeforeSave(updateVersion);
		}

		public override void HandleExcludeApplication(string exclude = "")
		{
			// An empty argument chooses a default exclusion pair based on IsLodOnly; any other
			// argument is passed through unchanged.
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

		/// <summary>
		/// Fills the adpCurvesList with values from adpCurvesManifoldList (used for balanceValve).
		/// </summary>
		/// <param name="adpCurvesList">List of ADpCurves objects</param>
		public void MoveADpCurvesManifoldToADpCurves(List<ADpCurves> adpCurvesList)
		{
			foreach (var adpCurve in ADpCurvesPipingList)
			{
				var newADpCurvs = new ADpCurves()
				{
					a = adpCurve.AAsFloat,
					Dp = adpCurve.DpAsFloat,
					Qv = adpCurve.QvAsFloat
				};

				// Only entries with all three values set are copied; a placeholder with any field
				// at the marker value is skipped.
				if (newADpCurvs.a != InvalidFloatValue
				    && newADpCurvs.Dp != InvalidFloatValue
				    && newADpCurvs.Qv != InvalidFloatValue)
				{
					adpCurvesList.Add(newADpCurvs);
				}
			}
		}

		/// <summary>
		/// Defines valve type on the basis of "hnDeviceDimData".
		/// </summary>
		public void DefineValveTypeFromProduct()
		{
			ProductAttribute attribute;
			TryGetAttribute(nameof(ProductAttribute.SIa.hnDeviceDimData), out attribute);
			var hnDeviceDimData = attribute?.GetValue() as HnDeviceDimData;
			if (hnDeviceDimData != null)
			{
				// Func codes the switch does not recognise leave ValveType as it was.
				DefineValveType(hnDeviceDimData.Func);
			}
		}

		public void InitializeADpCurvesManifoldList()
		{
			if (IsBalancingValve)
			{
				ProductAttribute attribute;
				TryGetAttribute(nameof(ProductAttribute.SIa.ADpCurvesManifold), out attribute);

				if (attribute != null)
				{
					ADpCurvesManifoldArrayToList(attribute);

					// Entries are sorted by ascending Kv only when the first entry has a Kv value;
					// the list is replaced in place so the same list object is kept.
					if (ADpCurvesPipingList != null && ADpCurvesPipingList.Count > 0 &&
					    !ADpCurvesPipingList[0].Kv.Equals(""))
					{
						var ADpCurvesPipingListTemp = new List<ADpCurvesPiping>();
						ADpCurvesPipingListTemp.AddRange(ADpCurvesPipingList.OrderBy(x => x.KvAsDouble));
						ADpCurvesPipingList.Clear();
						ADpCurvesPipingList.AddRange(ADpCurvesPipingListTemp);
					}
				}
			}

			if (IsStopValve)
			{
				if (ADpCurvesPipingList != null)
				{
					ADpCurvesPipingList.Clear();
					ADpCurvesPiping firstPosition;
					// The stop-valve entry uses the stored DpCurve values or, without one, the
					// unset marker in every field; both use the current branch diameter.
					var dpCurve = (Attributes.ContainsKey(nameof(ProductAttribute.SIa.DpCurve)))
						? Attributes[nameof(ProductAttribute.SIa.DpCurve)].GetValue() as DpCurve
						: null;
					if (dpCurve != null)
					{
						firstPosition = new ADpCurvesPiping(InvalidFloatValue, dpCurve.Qv,
							dpCurve.Dp, GetBranchPipeDiameter());
					}
					else
					{
						firstPosition = new ADpCurvesPiping(InvalidFloatValue,
							InvalidFloatValue,
							InvalidFloatValue, GetBranchPipeDiameter());
					}

					ADpCurvesPipingList.Add(firstPosition);
				}
			}
		}

		/// <summary>
		/// Populates the internal list "ADpCurvesPipingList" with data from the object array from the KMOD file
		/// </summary>
		/// <param name="attribute">ADpCurvesManifold attribute</param>
		public void ADpCurvesManifoldArrayToList(ProductAttribute attribute)
		{
			var ADpCurvesPipingTempList = new List<ADpCurvesPiping>();

			if (attribute.GetValue<object[]>() != null)
			{
				// The explicit loop type casts each array element to ADpCurves; a null array
				// leaves the list empty.
				foreach (ADpCurves adpCurve in attribute.GetValue<object[]>())
				{
					var adpCurves = new ADpCurvesPiping(adpCurve.a, adpCurve.Qv, adpCurve.Dp,
						GetBranchPipeDiameter());
					ADpCurvesPipingTempList.Add(adpCurves);
				}
			}

			ADpCurvesPipingList = ADpCurvesPipingTempList;
		}

		/// <summary>
		/// Returns the second value from GetDiameters, which is the branch port size; it is 0 when
		/// that port was not found.
		/// </summary>
		public double GetBranchPipeDiameter()
		{
			double branchDiameter = 0;
			var diameters = GetDiameters();
			if (diameters.Count > 1)
			{
				branchDiameter = diameters[1];
			}

			return branchDiameter;
		}

		/// <summary>
		/// Updates the ADpCurvesManifold attribute based on the contents of the ADpCurvesPiping list:
		/// moves data from the ADpCurvesPiping list to the ADpCurvesManifold attribute.
		/// </summary>
		public void ADpCurvesManifoldListToArray()
		{
			var adpCurves = new List<ADpCurves>();

			ProductAttribute attribute;
			if (ADpCurvesPipingList != null)
			{
				// Sorting by Kv happens only when every entry has A, Qv, Kv and Zeta filled in; a
				// single blank field keeps the current order.
				var updateADpCurvesPipingListOrder = true;
				foreach (var ADpCurvesPiping in ADpCurvesPipingList)
				{
					if (ADpCurvesPiping.A.Equals("") || ADpCurvesPiping.Qv.Equals("") ||
					    ADpCurvesPiping.Kv.Equals("") || ADpCurvesPiping.Zeta.Equals(""))
					{
						updateADpCurvesPipingListOrder = false;
					}
				}

				if (updateADpCurvesPipingListOrder)
				{
					var ADpCurvesPipingListTemp = new List<ADpCurvesPiping>();
					ADpCurvesPipingListTemp.AddRange(ADpCurvesPipingList.OrderBy(x => x.KvAsDouble));
					ADpCurvesPipingList.Clear();
					ADpCurvesPipingList.AddRange(ADpCurvesPipingListTemp);
				}

				MoveADpCurvesManifoldToADpCurves(adpCurves);
			}

			// The attribute is always overwritten, with an empty array when the list is null or
			// every entry was filtered out.
			if (TryGetAttribute(nameof(ProductAttribute.SIa.ADpCurvesManifold), out attribute))
			{
				attribute.SetValue(adpCurves.ToArray());
			}
		}

		public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null) =>
			base.Clone<ManifoldProduct>(selectedAttributes, cloneClassID, selectedDatasets);

		private void DefineValveType(short func)
		{
			// Code 10 means stop valve and codes 20, 30 and 40 all mean balancing valve.
			switch (func)
			{
				case 10:
					ValveType = ValveTypes.StopValve;
					break;
				case 20: // old balancing valve product from DB D17 
					ValveType = ValveTypes.BalancingValve;
					break;
				case 30: // balancing valve product from DB E17 
					ValveType = ValveTypes.BalancingValve;
					break;
				case 40: // balancing valve product from DB E16 
					ValveType = ValveTypes.BalancingValve;
					break;
				default:
					var errorHandler = new ErrorHandler();
					errorHandler.AddDebug("Check hnDeviceDimData for manifold.");
					break;
			}
		}

		private List<short> GetNumberOfSubConnections(List<short> nmainConnections)
		{
			var numberOfSubConnections = new List<short>();
			var connectionPorts = GetConnectionPortsWithCurrentDimensions();
			var numberOfSubConnectionInt = 0;
			if ((connectionPorts != null) && (connectionPorts.Length > 0))
			{
				// A two-way manifold counts only ports with IDs 320 to 349; a one-way manifold
				// counts every port.
				foreach (var connectionPort in connectionPorts)
				{
                    // 2-way manifold
                    if (IsTwoWayManifold())
                    {
                        var connid = connectionPort.connectionId();
                        if (connid >= 320 && connid < 350)
                        {
                            numberOfSubConnectionInt++;
                        }
                    }
                    // 1-way manifold 
                    else
                    {
                        numberOfSubConnectionInt++;
                    }
                }

				var numberOfMainConnections = 0;
				if ((nmainConnections != null) && (nmainConnections.Count > 0))
				{
					numberOfMainConnections = nmainConnections[0];
				}

				// Main inlets are subtracted from the port count; for example, three ports with
				// IDs 320, 321 and 322 and main connections [2] give [1]. A zero or negative
				// result yields an empty list.
				numberOfSubConnectionInt = numberOfSubConnectionInt - numberOfMainConnections;
				if (numberOfSubConnectionInt > 0)
				{
					numberOfSubConnections.Add((short) numberOfSubConnectionInt);
				}
			}

			return numberOfSubConnections;
		}

		private List<short> GetDiameters()
		{
			var diameters = new List<short>();
			var qModelString = QmodelParams.GetQmodelParams(this);
			if (qModelString == null)
			{
				return diameters;
			}

			// Each non-empty element is expected to have the form name=value, because the name is
			// cut at the first "=".
			var qModelStringElements = (qModelString.GetValue<string>()).Split(';');
			// First position diameter
			foreach (var element in qModelStringElements)
			{
				if (element.Length > 0)
				{
					// Only the first parameter whose name starts with MP1 is used as the main
					// diameter; for example, "MP1=28;MP2=28" contributes 28.
					var qParamName = element.Substring(0, element.IndexOf("=", StringComparison.Ordinal));
					if (qParamName.StartsWith("MP1"))
					{
						var mP1 = Convert.ToInt16(QmodelParams.GetValue(qModelString, qParamName));
						diameters.Add(mP1);
						break;
					}
				}
			}

			// Whether an MP2 parameter exists decides which branch port IDs are searched next.
			var twoMainInletsPresent = false;
			foreach (var element in qModelStringElements)
			{
				if (element.Length > 0)
				{
					var qParamName = (element.Substring(0, element.IndexOf("=", StringComparison.Ordinal)));
					if (qParamName.StartsWith("MP2"))
					{
						twoMainInletsPresent = true;
						break;
					}
				}
			}

			if (diameters.Count > 0)
			{
				var connectionPortSizesList = GetConnectionPortSizeList(false);
				if (connectionPortSizesList != null)
				{
					CConnectionPortSizes connectionPortSize = null;
					// With two main inlets the branch size comes from port 303 or 323; otherwise
					// it comes from port 302 or 322. The first match in list order wins.
					if (twoMainInletsPresent)
					{
						connectionPortSize = connectionPortSizesList.FirstOrDefault(cpa =>
							cpa.connectionpointID == 303 ||
							cpa.connectionpointID == 323);
					}
					else
					{
						connectionPortSize = connectionPortSizesList.FirstOrDefault(cpa =>
							cpa.connectionpointID == 302 ||
							cpa.connectionpointID == 322);
					}


					if (connectionPortSize != null)
					{
						// The branch size is added only when a main diameter was found, so index 1
						// always means the branch size.
						diameters.Add((short) connectionPortSize.b);
					}
				}
			}

			return diameters;
		}


		private List<short> GetMainConnections()
		{
			var mainConnections = new List<short>();
			var qModelString = QmodelParams.GetQmodelParams(this);
			if (qModelString == null)
			{
				return mainConnections;
			}

			var qModelStringElements = (qModelString.GetValue<string>()).Split(';');
			var main1 = false;
			var main2 = false;
			var main3 = false;
			var main4 = false;
			foreach (var element in qModelStringElements)
			{
				if (element.Length > 0)
				{
					var qParamName = element.Substring(0, element.IndexOf("=", StringComparison.Ordinal));
					// Names are matched exactly here, unlike the StartsWith checks in
					// GetDiameters.
					if (qParamName.Equals("MP1"))
					{
						main1 = true;
					}

					if (qParamName.Equals("MP2"))
					{
						main2 = true;
					}

					if (qParamName.Equals("MP3"))
					{
						main3 = true;
					}

					if (qParamName.Equals("MP4"))
					{
						main4 = true;
					}
				}
			}

			// MP1 alone gives [1], and MP1 with MP3 but without MP2 or MP4 gives [1, 1].
			if (main1 && !main2 && !main3 && !main4)
			{
				mainConnections.Add(1);

				return mainConnections;
			}

			if (main1 && !main2 && main3 && !main4)
			{
				mainConnections.Add(1);
				mainConnections.Add(1);
				return mainConnections;
			}

			// MP1 with MP2 gives [2]; a second 2 is added only when both MP3 and MP4 are present,
			// so MP1, MP2 and MP3 without MP4 still give [2].
			if (main1 && main2)
			{
				mainConnections.Add(2);
				if (main3 && main4)
				{
					mainConnections.Add(2);
				}

				return mainConnections;
			}

			// Any other combination returns an empty list, so ProductUpdateBeforeSave leaves the
			// stored main-connection count unchanged.
			return mainConnections;
		}
	}
}
