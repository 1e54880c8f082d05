/*
 * Base model for product elements. It keeps a name-keyed attribute dictionary together with
 * descriptions, market-area weblinks and a list of model dimensions, and fills them from XML
 * product records. Fill and LiteFill read children through GetXElement and GetXAttribute, whose
 * names come from the AIDToElemNames table, and write the values into Attributes; a step's failure
 * counts only when its id is in MandatoryAttributes. The QmodelParams string ('name=value;...')
 * and Dimensions are kept in step, and Dimensions drive the 3D model geometry whose connection
 * ports yield port sizes, diameters and water DNs. Lazily built static tables, shared by all
 * instances, hold mandatory ids, XML names, localizations and standard duct sizes, while further
 * helpers fit curves and sound points to Dp = C·Qv^exponent and compare version strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using RenroTo.Models.OverridedMagiQpd;

namespace RenroTo.Models
{

	public class BaseElement
	{

		#region constants

		/// <summary>
		/// Namespace tried first on every XML lookup; GetXAttribute, GetXElement and GetXElements
		/// fall back to the unqualified name when the qualified one is missing.
		/// </summary>
		public const string XmlNamespace = "MCDatabaseConnection";
		/// <summary>
		/// Upper bound SetOwner enforces on a group's IDNumber; any id outside 0..99999999 throws
		/// ArgumentException before anything is written.
		/// </summary>
		public const long MaxGroupIdNumber = 99999999;
		public const long MinGroupIdNumber = 0;

		/// <summary>
		/// A flow (qv) that rounds to zero is raised to this value in dimension data, curves and
		/// parsed points; with a zero, Dp / Qv^exponent in SortADpCurves and CalculateConstant
		/// would become infinite.
		/// </summary>
		protected const float MinQvValue = 1e-05f;
		/// <summary>
		/// Same floor for pressure differences (dp) that round to zero.
		/// </summary>
		protected const float MinDpValue = 1e-05f;
		/// <summary>
		/// Exponent SortADpCurves uses in Dp = C·Qv^exponent when the element has no positive
		/// QpdAirDpExponent attribute.
		/// </summary>
		protected const float DefaultQpdAirDpExponent = 2f;

		/// <summary>
		/// The air, cooling-water and heating-water dimension-data parsers raise zero minima to
		/// MinQvValue/MinDpValue for every class except the ones listed here.
		/// </summary>
		protected static readonly uint[] FixZeroDimDataValuesForAllExceptTheseClasses = {cid.CFAN, cid.CPUMP};

		/// <summary>
		/// The ADP, DP, Cn, Hn and Wn curve parsers apply the zero floor only for classes in this
		/// list; every other class keeps its zero values.
		/// </summary>
		protected static readonly uint[] FixZeroCurveValuesForTheseClasses = { cid.CBALANCE_VALVE, cid.CRADIATOR_VALVE, cid.CMANIFOLD, cid.COTHERDEVICE, cid.COTHER_PIPE_COMPONENT, cid.COTHERVALVE, cid.CSTOPVALVE, cid.CPUMP, cid.CTHREEPORTVALVE, cid.CMIXINGVALVE, cid.CHANDLING_VALVE };

		#endregion


		#region members

		/// <summary>
		/// Lock and cache pair behind MandatoryAttributes; the static list is built once and then
		/// shared by every instance whose type does not override the property.
		/// </summary>
		private static readonly object MandatoryAttributesLock = new object();
		private static List<short> mandatoryAttributesForTheType = null;

		/// <summary>
		/// Lock and cache pair behind MandatoryAttributesWithSpecialValidation, built the same way.
		/// </summary>
		private static readonly object MandatoryAttributesWithSpecialValidationLock = new object();
		private static List<short> mandatoryAttributesWithSpecialValidationForTheType = null;

		/// <summary>
		/// Cache behind AIDToElemNames; InitAIDToElemNames fills it while the lock is held.
		/// </summary>
		private static readonly object AIDToElemNamesLock = new object();
		private static Dictionary<short, string> aidToElemNamesForTheType = null;

		/// <summary>
		/// Attribute ids whose XML elements GetXElements matches by a substring of the local name
		/// instead of the exact name.
		/// </summary>
		private static short[] getByPartialName;

		private Random randomForGroupID = new Random();
		/// <summary>
		/// Maps three-letter, two-letter and culture names to the same Localization; built on first
		/// use by ElemNamesToLocalizations.
		/// </summary>
		private static Dictionary<string, Localization> elemNamesToLocalizationsDict;

		/// <summary>
		/// Backing list for Dimensions: name/value pairs that mirror the QmodelParams string and
		/// are applied to the 3D geometry before its ports are read.
		/// </summary>
		private List<Dimension> dimensions;

		/// <summary>
		/// Lazily created by GroupIds and shared by all elements.
		/// </summary>
		private static List<int> groupIds;

		/// <summary>
		/// Lazily built tables behind DuctStandardSizesCircular and DuctStandardSizesRectangular.
		/// </summary>
		private static int[] ductStandardSizesCircular;
		private static int[,] ductStandardSizesRectangular;
		#endregion


		#region mc variables

		/// <summary>
		/// Starts with empty attribute, description and weblink collections, so lookups and the
		/// ForEach calls in Descriptions, Weblinks and LocalCodes work before any fill; Dimensions
		/// stays null until a fill or update creates it.
		/// </summary>
		public BaseElement()
		{
			Attributes = new Utils.SerializableDictionary<string, ProductAttribute>();
			LocalizedDescriptions = new List<LocalizedDescription>();
			MarketAreaWebLinks = new List<MarketAreaWebLink>();
		}

		/// <summary>
		/// Owning object: a Group after SetOwner, or the Product of a Variant;
		/// UpdateDimensionsFromQmodelParams and GetConnectionPortsWithCurrentDimensions read it as
		/// a Product.
		/// </summary>
		public object Parent { get; set; }

		/// <summary>
		/// Available datasets for this type of product.
		/// Subset of datasets should be used for a product that does not have all the attributes required for a dataset.
		/// </summary>
		public virtual Dictionary<Dataset, List<string>> AvailableDatasets
		{
			// Builds a fresh dictionary on each call, so changes to the result never reach the
			// element.
			get
			{
				return new Dictionary<Dataset, List<string>>()
						{
							{Dataset.Basic, BasicAttributes},
							{Dataset.Descriptions, Descriptions}
						};
			}
		}

		public List<Dimension> Dimensions
		{
			get { return dimensions; }
			set { dimensions = value; }
		}

		/// <summary>
		/// Numeric class id. Fill requires it to match ecid.GetClassID(ClassName), and
		/// GetClassConnectionPorts and the zero-fix lists switch on it.
		/// </summary>
		public uint ClassID { get; set; }

		public string ClassName { get; set; }

		/// <summary>
		/// Element id read from the XML id attribute; FillProductID rejects ids that are empty or
		/// longer than 30 characters.
		/// </summary>
		public string ID { get; set; }

		#region Attributes

		/// <summary>
		/// Basic attributes
		/// </summary>
		public virtual List<string> ForcedAttributes
		{
			get
			{
				// ProductCodeALL is added whenever the ForcedAttributes dataset is selected in
				// GetSelectedAttributesKeys.
				return new List<string>()
							{
								"ProductCodeALL"
							};
			}
		}

		/// <summary>
		/// Basic attributes. This is not a complete list, because DesignParameters and descriptions are dynamic.
		/// </summary>
		public virtual List<string> BasicAttributes
		{
			get
			{
				// Empty here; GetSelectedVirtualAttributesKeys supplies the dynamic basic keys
				// separately.
				return new List<string>();
			}
		}
		
		/// <summary>
		/// Minimum attributes when copying and do not copy
		/// </summary>
		public virtual List<string> CopyMinimumAttributes
		{
			get
			{
				// Keys returned when the CopyMinimum dataset is selected.
				return new List<string>()
				{
					"ProductCodeALL",
					"QmodelId_2013",
					"QModelParams",
				};
			}
		}

		public List<string> Descriptions
		{
			get
			{
				// Keys are the Language values of LocalizedDescriptions in list order;
				// GetAttributes maps them back to description texts.
				List<string> keys = new List<string>();
				LocalizedDescriptions.ForEach(x => keys.Add(x.Language));
				return keys;
			}
		}

		public List<string> Weblinks
		{
			get
			{
				// Common comes first, then one key per market-area weblink country.
				List<string> keys = new List<string>();
				keys.Add("Common");
				MarketAreaWebLinks.ForEach(x => keys.Add(x.Country));
				return keys;
			}
		}

		public List<string> LocalCodes
		{
			get
			{
				// Same countries as Weblinks but without Common; GetSelectedAttributesKeys turns
				// selected countries into MarketAreaCodeString keys.
				List<string> keys = new List<string>();
				MarketAreaWebLinks.ForEach(x => keys.Add(x.Country));
				return keys;
			}
		}

		public virtual List<string> ConnectionSizeAttributes
		{
			get
			{
				// GetSelectedAttributesKeys skips these keys for RadiatorsProduct.
				return new List<string>()
							{
								"Rectangles",
								"Diameters",
							};
			}
		}

		public virtual List<string> DiagramLimitAttributes
		{
			get
			{
				return new List<string>();
			}
		}

		public virtual List<string> PressureAttributes
		{
			get
			{
				return new List<string>();
			}
		}

		public virtual List<string> PowerAttributes
		{
			get
			{
				return new List<string>()
							{
								"qpdElectConnDimData"
							};
			}
		}

		public virtual List<string> SoundAttributes
		{
			get
			{
				return new List<string>();
			}
		}

		#endregion

		#region Price variables

		public const eaid.QmodelVersionRequirement DefaultQmodelRequirement = eaid.QmodelVersionRequirement.V201306;
		#endregion

		#region Available values

		public virtual string Name
		{
			get
			{
				ProductAttribute attribute;
				this.TryGetAttribute(CommonUtils.GetName(new { Name = (short)eaid.AttributeID.Name }), out attribute);
				// Missing, null and empty values all read as string.Empty, so callers never
				// receive null.
				if (attribute != null && attribute.GetValue<string>() != null && attribute.GetValue<string>() != string.Empty)
				{ 
					return attribute.GetValue<string>();
				}
				return string.Empty;
			}
			set{
				// Setting does nothing when the element has no Name attribute; it never adds one.
				ProductAttribute attribute;
				this.TryGetAttribute(CommonUtils.GetName(new { Name = (short)eaid.AttributeID.Name }), out attribute);
				if (attribute != null)
				{
					attribute.SetValue(value);
				}
			}
		}

		public string ManufacturedArticleNumber
		{
			get
			{
				ProductAttribute attribute;
				this.TryGetAttribute(CommonUtils.GetName(new { ManufacturerProductId = (short)eaid.AttributeID.ManufacturerProductId }), out attribute);
				// Unlike Name, an empty stored string is returned as it is; only a missing
				// attribute or a null value gives string.Empty.
				if (attribute != null && attribute.GetValue<string>() != null)
				{
					return attribute.GetValue<string>();
				}
				return string.Empty;
			}
			set
			{
				ProductAttribute attribute;
				TryGetAttribute(CommonUtils.GetName(new { ManufacturerProductId = (short)eaid.AttributeID.ManufacturerProductId }), out attribute);
				// Whitespace-only input clears the attribute instead of storing blanks; a missing
				// attribute is never created.
				if (value.Trim().Equals(string.Empty))
				{
					if (attribute != null) { attribute.Clear();}
				}
				else 
				{
					if (attribute != null)
					{
						attribute.SetValue(value);
					}
				}
			}
		}

		public string PreviewPictureName
		{
			get
			{
				ProductAttribute attribute;
				this.TryGetAttribute(CommonUtils.GetName(new { PreviewPictureName = (short)eaid.AttributeID.PreviewPictureName }), out attribute);
				if (attribute != null && attribute.GetValue<string>() != null)
				{
					return attribute.GetValue<string>();
				}
				return string.Empty;
			}
			set
			{
				ProductAttribute attribute;
				this.TryGetAttribute(CommonUtils.GetName(new { PreviewPictureName = (short)eaid.AttributeID.PreviewPictureName }), out attribute);
				// Same clear-or-set rule as ManufacturedArticleNumber.
				if (value.Trim().Equals(string.Empty))
				{
					if (attribute != null) { attribute.Clear(); }
				}
				else
				{
					if (attribute != null)
					{
						attribute.SetValue(value);
					}
				}
			}
		}

		/// <summary>
		/// Each entry pairs a language with its text; FillDescriptions and FillDefaultDescription
		/// overwrite texts of existing entries but never add entries.
		/// </summary>
		public List<LocalizedDescription> LocalizedDescriptions { get; set; }

		/// <summary>
		/// Market-area entries. FillMarketAreas sorts them and flags the ones in use, and
		/// FillMarketAreaWebLinks writes their links.
		/// </summary>
		public List<MarketAreaWebLink> MarketAreaWebLinks { get; set; }

		#endregion


		#region attributes
		/// <summary>
		/// Keyed by attribute name, the eaid.GetMCName form of the id; almost every reader and
		/// writer in this class goes through TryGetAttribute on this dictionary.
		/// </summary>
		public Utils.SerializableDictionary<string, ProductAttribute> Attributes { get; set; } 

		#endregion

		#endregion


		#region Public methods

		/// <summary>
		/// Resolves each requested key in order: an attribute with that name; else a description
		/// whose Language equals the key, stored under its LanguageCodeShort with the text as
		/// value; else a weblink whose Country equals the key, stored under its MarketAreaCodeShort
		/// with the country as value. A key that matches none of these is dropped without error.
		/// </summary>
		public Utils.SerializableDictionary<string, ProductAttribute> GetAttributes(List<string> selectedAttributeKeys)
		{
			Utils.SerializableDictionary<string, ProductAttribute> getProducts = new Utils.SerializableDictionary<string, ProductAttribute>();

			foreach (string key in selectedAttributeKeys)
			{
				if (Attributes.ContainsKey(key))
				{
					getProducts.Add(key, Attributes[key]);
				}
				else
				{
					LocalizedDescription Ld = LocalizedDescriptions.FirstOrDefault(x => x.Language == key);
					if (Ld != null)
					{
						ProductAttribute attribute = new ProductAttribute();
						attribute.SetValue(Ld.Description);
						getProducts.Add(Ld.LanguageCodeShort.ToString(), attribute);
					}
					else
					{
						MarketAreaWebLink marketAreaName = MarketAreaWebLinks.FirstOrDefault(x => x.Country == key);
						if (marketAreaName != null)
						{
							ProductAttribute attribute = new ProductAttribute();
							attribute.SetValue(marketAreaName.Country);
							getProducts.Add(marketAreaName.MarketAreaCodeShort.ToString(), attribute);
						}
					}
				}
			}
			return getProducts;
		}

		/// <summary>
		/// Virtual keys are those not read from XML. Basic adds QModelParams, plus Weight and
		/// ManufacturerProductId unless the element is a Product in sizing mode 3, 4 or 5; a
		/// Variant or any other non-Product element always gets all three.
		/// </summary>
		public List<string> GetSelectedVirtualAttributesKeys(List<Dataset> selectedDatasets, List<string> selectedDescriptionsLanguages = null, List<string> selectedWeblinkCountries = null)
		{
			List<string> selectedAttributesKeys = new List<string>();
			if (selectedDatasets.Contains(Dataset.Basic))
			{
				selectedAttributesKeys.Add(CommonUtils.GetName(new { QModelParams = (short)eaid.AttributeID.QmodelParams }));
				bool isSizingMode3Or4Or5 = false;
				Product p = this as Product;
				if (p != null)
				{
					if (p.IsSizingMode3Or4Or5())
					{
						isSizingMode3Or4Or5 = true;
					}
				}
				if (!isSizingMode3Or4Or5)
				{
					selectedAttributesKeys.Add(CommonUtils.GetName(new { Weight = (short)eaid.AttributeID.Weight }));
					selectedAttributesKeys.Add(CommonUtils.GetName(new { ManufacturerProductId = (short)eaid.AttributeID.ManufacturerProductId }));
				}
			}
			// VirtualDiagramLimits reuses the same DiagramLimitAttributes list as the
			// DiagramLimits dataset.
			if (selectedDatasets.Contains(Dataset.VirtualDiagramLimits))
			{
				selectedAttributesKeys.AddRange(this.DiagramLimitAttributes);
			}
			return selectedAttributesKeys;
		}

		/// <summary>
		/// Concatenates the key lists of the selected datasets in a fixed order: forced, basic,
		/// descriptions, websites, local codes, connection sizes, power, diagram limits, pressure,
		/// sound, copy minimum. Keys repeated across datasets are kept, and a null language,
		/// country or local-code list adds nothing.
		/// </summary>
		public List<string> GetSelectedAttributesKeys(List<Dataset> selectedDatasets, List<string> selectedDescriptionsLanguages = null, List<string> selectedWeblinkCountries = null, List<string> selectedLocalCodes = null)
		{
			List<string> selectedAttributesKeys = new List<string>();
			if (selectedDatasets.Contains(Dataset.ForcedAttributes))
			{
				selectedAttributesKeys.AddRange(this.ForcedAttributes);
			}
			if (selectedDatasets.Contains(Dataset.Basic))
			{
				selectedAttributesKeys.AddRange(this.BasicAttributes);
			}
			if (selectedDatasets.Contains(Dataset.Descriptions))
			{
				List<string> langList = new List<string>();
				if (selectedDescriptionsLanguages != null)
				{
					selectedDescriptionsLanguages.ForEach(x => langList.Add(x));
				}
				selectedAttributesKeys.AddRange(langList);
			}
			if (selectedDatasets.Contains(Dataset.Websites))
			{
				List<string> countryList = new List<string>();
				if (selectedWeblinkCountries != null)
				{
					selectedWeblinkCountries.ForEach(x => countryList.Add(x));
				}
				selectedAttributesKeys.AddRange(countryList);
			}
			if (selectedDatasets.Contains(Dataset.LocalCodes))
			{
				List<string> localCodes = new List<string>();
				if (selectedLocalCodes != null)
				{
					// Each selected country becomes the MarketAreaCodeString of every weblink with
					// that country; a country with no weblink adds nothing.
					foreach(var country in selectedLocalCodes)
					{
						foreach(var weblink in MarketAreaWebLinks)
						{
							if (weblink.Country.Equals(country))
							{
								localCodes.Add(weblink.MarketAreaCodeString);
							}
						}
					}
				}
				selectedAttributesKeys.AddRange(localCodes);
			}
			if (selectedDatasets.Contains(Dataset.ConnectionSizes))
			{
				if (!(this is Products.RadiatorsProduct))
				{
					selectedAttributesKeys.AddRange(this.ConnectionSizeAttributes);
				}
			}
			if (selectedDatasets.Contains(Dataset.Power))
			{
				selectedAttributesKeys.AddRange(this.PowerAttributes);
			}
			if (selectedDatasets.Contains(Dataset.DiagramLimits))
			{
				selectedAttributesKeys.AddRange(this.DiagramLimitAttributes);
			}
			if (selectedDatasets.Contains(Dataset.Pressure))
			{
				selectedAttributesKeys.AddRange(this.PressureAttributes);
			}
			if (selectedDatasets.Contains(Dataset.Sound))
			{
				selectedAttributesKeys.AddRange(this.SoundAttributes);
			}
			if (selectedDatasets.Contains(Dataset.CopyMinimum))
			{
				selectedAttributesKeys.AddRange(this.CopyMinimumAttributes);
			}
			return selectedAttributesKeys;
		}

		/// <summary>
		/// Refreshes the DN of the heating and cooling dimension data from the class-filtered ports
		/// of the current geometry. The port with id 331 feeds the heating data and the port with
		/// id 341 the cooling data; each takes the port's first size value as DN and sets Func to
		/// 10, creating the data object when the attribute holds none. Nothing happens while
		/// Dimensions is null.
		/// </summary>
		public virtual void UpdateDNForDeviceDimData()
		{
			if (Dimensions != null)
			{
				ProductAttribute hndev;
				this.TryGetAttribute(CommonUtils.GetName(new { HeatingWaterDimensionData = (short)eaid.AttributeID.HeatingWaterDimensionData }), out hndev);
				ProductAttribute cndev;
				this.TryGetAttribute(CommonUtils.GetName(new { CoolingWaterDimensionData = (short)eaid.AttributeID.CoolingWaterDimensionData }), out cndev);

				Qdraw.CQmdConnectionPort[] cports = GetClassConnectionPorts(this).ToArray();

				if (cports != null)
				{

					Qdraw.CQmdConnectionPort cp = cports.FirstOrDefault(x => x.connectionId() == 331);
					if (cp != null)
					{
						short shape = 0, a = 0, b = 0;
						// getConnectionSize fills shape and both size values by reference; only a,
						// the first size value, is used.
						cp.getConnectionSize(ref shape, ref a, ref b);

						RenroTo.Models.OverridedMagiQpd.HnDeviceDimData hndevval = null;

						if (hndev == null || hndev.GetValue<object>() == null)
						{
							hndev = new ProductAttribute();
							hndevval = new RenroTo.Models.OverridedMagiQpd.HnDeviceDimData();
						}
						else
						{
							hndevval = (RenroTo.Models.OverridedMagiQpd.HnDeviceDimData)hndev.GetValue<object>();
						}
						hndevval.DN = a;
						hndevval.Func = 10;
						hndev.SetValue<object>(hndevval);

						// With an explicit <object> and a ProductAttribute argument this resolves
						// to the overload that stores a CloneObject copy into the existing
						// attribute; nothing is written if the element lacks the attribute.
						this.SetAttribute<object>(CommonUtils.GetName(new { HeatingWaterDimensionData = (short)eaid.AttributeID.HeatingWaterDimensionData }), hndev);
					}


					cp = cports.FirstOrDefault(x => x.connectionId() == 341);
					if (cp != null)
					{
						short shape = 0, a = 0, b = 0;
						cp.getConnectionSize(ref shape, ref a, ref b);

						CnDeviceDimData cndevval = null;

						if (cndev == null || cndev.GetValue<object>() == null)
						{
							cndev = new ProductAttribute();
							cndevval = new CnDeviceDimData();
						}
						else
						{
							cndevval = (CnDeviceDimData)cndev.GetValue<object>();
						}
						cndevval.DN = a;
						cndevval.Func = 10;
						cndev.SetValue<object>(cndevval);

						this.SetAttribute<object>(CommonUtils.GetName(new { CoolingWaterDimensionData = (short)eaid.AttributeID.CoolingWaterDimensionData }), cndev);
					}
				}
				else
				{
					Product p = (Product)Parent;
					if (p != null)
					{
						if (p.IsEditEnabled)
						{
							ErrorHandler handler = new ErrorHandler();
							handler.AddWarning("Connection ports not found");
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads every port of the geometry built from the current Dimensions and keeps only the id
		/// band for the element's class. For example a fan keeps ids 201–299, a fan coil 201–399,
		/// and the valve and pipe classes 301–399. Classes not listed keep every port. The result
		/// is an array, empty when the geometry gives no ports.
		/// </summary>
		public static Qdraw.CQmdConnectionPort[] GetClassConnectionPorts(BaseElement baseElement)
		{
			Qdraw.CQmdConnectionPort[] cports = baseElement.GetConnectionPortsWithCurrentDimensions();
			List<Qdraw.CQmdConnectionPort> classPorts = new List<Qdraw.CQmdConnectionPort>();
			if (cports != null && cports.Length > 0)
			{
				classPorts = cports.ToList();
			}
			switch (baseElement.ClassID)
			{
				case cid.CFAN:
				case cid.CDISTRIBUTIONBOX:
				case cid.CACCESSPANEL:
					{
						classPorts = classPorts.FindAll(x => x.connectionId() > 200 && x.connectionId() < 300);
						break;
					}
				case cid.CCLIMATEBEAMS:
				case cid.CFANCOIL:
					{
						classPorts = classPorts.FindAll(x => x.connectionId() > 200 && x.connectionId() < 400);
						break;
					}
				case cid.CHANDLING_VALVE:
				case cid.COTHERDEVICE:
				case cid.CMANIFOLD:
				case cid.CHEATING_RADIATOR:
				case cid.CRADIATOR_VALVE:
				case cid.CSUBSTATION:
				case cid.CSTOPVALVE:
				case cid.CVENTURIVALVE:
				case cid.CPUMP:
				case cid.CTHREEPORTVALVE:
				case cid.COTHER_PIPE_COMPONENT:
				case cid.CBALANCE_VALVE:
				case cid.COTHERVALVE:
					{
						classPorts = classPorts.FindAll(x => x.connectionId() > 300 && x.connectionId() < 400);
						break;
					}
				case cid.CHANDLING_RADIATOR:
				case cid.CMIXINGVALVE:
					{
						classPorts = classPorts.FindAll(x => x.connectionId() > 400 && x.connectionId() < 500);
						break;
					}
				case cid.CGAS_BOILER:
				case cid.CGAS_WATER_HEATER:
				case cid.CGAS_VALVE:
					{
						classPorts = classPorts.FindAll(x => x.connectionId() > 500 && x.connectionId() < 600);
						break;
					}
				case cid.CSEWERDEVICE:
				case cid.CEXTERNAL_WELL:
				case cid.CSEWERCOMPONENT:
					{
						classPorts = classPorts.FindAll(x => x.connectionId() > 600 && x.connectionId() < 700);
						break;
					}
			}
			return classPorts.ToArray();
		}

		public virtual void UpdateConnectionPortSizes()
		{
			// Sizes are stored only when there are at least two class ports and some width (b) or
			// height (h) differs from the first port; otherwise the attribute is cleared. Example:
			// ports 160×0 and 200×0 are stored, while two 160×0 ports clear it.
			List<CConnectionPortSizes> connectionPortSizes = GetConnectionPortSizeList(true);
			if (connectionPortSizes.Count > 1 && connectionPortSizes.Any(x => (x.b.Equals(connectionPortSizes[0].b)) == false || (x.h.Equals(connectionPortSizes[0].h)) == false))
			{
				ProductAttribute portSizeAttr;

				if (this.TryGetAttribute(CommonUtils.GetName(new { ChConnectionPortSizes = (short)eaid.AttributeID.ChConnectionPortSizes }), out portSizeAttr))
				{
					portSizeAttr.SetValue<object[]>(connectionPortSizes.ToArray());
				}
			}
			else
			{
				ProductAttribute portSizeAttr;

				if (this.TryGetAttribute(CommonUtils.GetName(new { ChConnectionPortSizes = (short)eaid.AttributeID.ChConnectionPortSizes }), out portSizeAttr))
				{
					portSizeAttr.Clear();
				}
			}
		}

		/// <summary>
		/// Gas version of UpdateConnectionPortSizes that also writes Diameters. With differing
		/// sizes the diameter is the width of the port with id 521, and Single throws unless
		/// exactly one such port exists; with uniform sizes it is the first port's width, which
		/// needs at least one port.
		/// </summary>
		public void UpdateGasConnectionPortSizesAndDiameters()
		{
			List<CConnectionPortSizes> connectionPortSizes = GetConnectionPortSizeList(true);
			if (connectionPortSizes.Count > 1 && connectionPortSizes.Any(x => (x.b.Equals(connectionPortSizes[0].b)) == false || (x.h.Equals(connectionPortSizes[0].h)) == false))
			{
				ProductAttribute portSizeAttr;

				if (this.TryGetAttribute(CommonUtils.GetName(new { ChConnectionPortSizes = (short)eaid.AttributeID.ChConnectionPortSizes }), out portSizeAttr))
				{
					portSizeAttr.SetValue<object[]>(connectionPortSizes.ToArray());
				}

				ProductAttribute diameterAttr;
				if(this.TryGetAttribute(CommonUtils.GetName(new { Diameters = (short)eaid.AttributeID.Diameters }), out diameterAttr))
				{
					var fanConnectors = connectionPortSizes.Where(port => port.connectionpointID == 521);
					var diameter = fanConnectors.Select(port => port.b).Single();
					var diameters = new List<short> { Convert.ToInt16(diameter) };
					diameterAttr.SetValue(diameters);
				}
			}
			else
			{
				ProductAttribute diameterAttr;
				if (this.TryGetAttribute(CommonUtils.GetName(new { Diameters = (short)eaid.AttributeID.Diameters }), out diameterAttr))
				{
					var diameters = new List<short> { Convert.ToInt16(connectionPortSizes.First().b) };
					diameterAttr.SetValue(diameters);
				}
			}
		}

		/// <summary>
		/// ClassSpecific true narrows the ports to the class id band through
		/// GetClassConnectionPorts; false takes every port of the geometry.
		/// </summary>
		public List<CConnectionPortSizes> GetConnectionPortSizeList(bool ClassSpecific = false)
		{
			Qdraw.CQmdConnectionPort[] connectionPortArray;
			if (ClassSpecific)
			{
				connectionPortArray = BaseElement.GetClassConnectionPorts(this);
			}
			else
			{
				connectionPortArray = this.GetConnectionPortsWithCurrentDimensions();
			}
			return GetConnectionPortSizes(connectionPortArray);
		}

		/// <summary>
		/// Turns each port into a CConnectionPortSizes holding id, shape, width b and height h; a
		/// null array gives an empty list.
		/// </summary>
		public static List<CConnectionPortSizes> GetConnectionPortSizes(Qdraw.CQmdConnectionPort[] connectionPortArray)
		{
			List<CConnectionPortSizes> portSizes = new List<CConnectionPortSizes>();
			if (connectionPortArray != null)
			{
				foreach (Qdraw.CQmdConnectionPort cp in connectionPortArray)
				{
					short id = cp.connectionId();
					short shape = 0, width = 0, height = 0;

					cp.getConnectionSize(ref shape, ref width, ref height);

					// Shape 0 carries only a width (ParseConnectionPort also uses shape 0 when no
					// height is given), so its height is forced to 0 and size comparisons on h
					// stay consistent.
					if (shape == 0)
					{ height = 0; }

					CConnectionPortSizes connectionPort = new CConnectionPortSizes
					{
						connectionpointID = id,
						shape = shape,
						b = width,
						h = height,
					};

					portSizes.Add(connectionPort);
				}
			}

			return portSizes;
		}

		/// <summary>
		/// Builds the 3D geometry for the product's QmodelId_2013, applies every non-empty
		/// dimension as a model parameter, recalculates the picture model and returns its ports. A
		/// Variant uses its parent Product's model id. Returns null when the model id is empty or
		/// the geometry reports no ports; load problems go to ErrorHandler rather than into the
		/// return value.
		/// </summary>
		public Qdraw.CQmdConnectionPort[] GetConnectionPortsWithCurrentDimensions()
		{
			ProductAttribute qmodelName;
			// The element must be a Product or a Variant whose Parent is a Product; any other
			// element makes these casts throw InvalidCastException.
			Product p = this is Product ? (Product)this : (Product)((Variant)this).Parent;
			p.TryGetAttribute(CommonUtils.GetName(new { QmodelId_2013 = (short)eaid.AttributeID.QmodelId_2013 }), out qmodelName);
			Qdraw.C3dGeometry geometry = new Qdraw.C3dGeometry();
			Qdraw.CQmdConnectionPort[] cports = null;

			// Requires the product to carry a QmodelId_2013 attribute; its value decides whether
			// any geometry is built.
			string qModel = qmodelName.GetValue<string>();

			if (!string.IsNullOrEmpty(qModel))
			{
				QbaseController controller = QbaseController.Current;
				if (controller == null)
				{
					ErrorHandler handler = new ErrorHandler();
					handler.AddFatalError(new PException("Database is not open."));
				}

				System.IO.MemoryStream file = null;
				if (controller != null) { controller.Get3DGeometry(qModel, ref file); }
				if (!geometry.setQModel(ref file))
				{
					ErrorHandler handler = new ErrorHandler();
					handler.AddFatalError(new PException("Setting Qmodel did not succeed"));
				}
				// Parameters are applied first and the model recalculated, so the ports read below
				// reflect the element's own sizes; with Dimensions null the ports come from the
				// model as loaded.
				if (Dimensions != null)
				{
					foreach (Dimension dim in Dimensions)
					{
						if (dim.Value != string.Empty)
						{
							geometry.setQmodelParameterValue(dim.Name, dim.Value);
						}
					}

					geometry.calculatePictureModel();
				}
				else
				{
					Console.WriteLine("Dimensions null");
				}

				if (!geometry.getConnectionPorts(ref cports))
				{
					ErrorHandler handler = new ErrorHandler();
					handler.AddWarning("Connection ports are not available");
				}
			}

			return cports;
		}

		/// <summary>
		/// Links the element to a group by writing the group's IDNumber into BelongToGroup and
		/// setting Parent; a null owner clears both. Returns false and changes nothing when the
		/// element has no BelongToGroup attribute.
		/// </summary>
		public bool SetOwner(Group owner)
		{
			ProductAttribute groupId;
			this.TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.BelongToGroup), out groupId);
			if (groupId != null)
			{
				if (owner != null)
				{
					long idNumber = owner.IDNumber;

					if (idNumber > MaxGroupIdNumber || idNumber < 0)
					{
						throw new ArgumentException(string.Format("The group ID number is out of bounds [{0},{0}]", 0, MaxGroupIdNumber));
					}

					groupId.SetValue(idNumber);
					Parent = owner;
					return true;
				}
				else // Remove attribute
				{
					groupId.Clear();
					Parent = null;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Id overload: translates the id into its attribute name with eaid.GetMCName.
		/// </summary>
		public bool TryGetAttribute(short key, out ProductAttribute attribute)
		{
			return this.TryGetAttribute(eaid.GetMCName(key), out attribute);
		}

		/// <summary>
		/// Returns false with a null attribute when the Attributes dictionary itself is null,
		/// instead of throwing.
		/// </summary>
		public bool TryGetAttribute(string key, out ProductAttribute attribute)
		{
			var dict = this.Attributes;
			if (dict != null)
			{
				return dict.TryGetValue(key, out attribute);
			}
			attribute = null;
			return false;
		}

		/// <summary>
		/// Copies newAttribute's value into the element's existing attribute named key and never
		/// adds one. T selects the copy: object stores a CommonUtils.CloneObject copy; object[]
		/// clones each element, and a null array leaves the target unchanged while still returning
		/// true; any other T copies the value together with StructureType and Type.
		/// </summary>
		public bool SetAttribute<T>(string key, ProductAttribute newAttribute)
		{
			bool isSet = false;

			ProductAttribute targetAttribute;
			if (TryGetAttribute(key, out targetAttribute))
			{
				if (typeof(T) == typeof(object))
				{
					targetAttribute.SetValue(CommonUtils.CloneObject(newAttribute.GetValue<object>()));
				}
				else if (typeof (T) == typeof(object[]))
				{
					if (newAttribute.GetValue<object[]>() != null)
					{
						object[] newArray = newAttribute.GetValue<object[]>();
						List<object> list = new List<object>();
						for (int i = 0; i < newArray.Length; i++)
						{
							list.Add(CommonUtils.CloneObject(newArray[i]));
						}
						targetAttribute.SetValue(list.ToArray());
					}
				}
				else
				{
					targetAttribute.SetValue(newAttribute.GetValue<T>());
					targetAttribute.StructureType = newAttribute.StructureType;
					targetAttribute.Type = newAttribute.Type;
				}

				isSet = true;
			}

			return isSet;
		}

		public bool SetAttribute<T>(short key, T value)
		{
			// Goes through the name overload below, so, unlike SetOrAddAttribute, it never creates
			// the attribute.
			return SetAttribute(eaid.GetMCName(key), value);
		}

		public bool SetAttribute<T>(string name, T value)
		{
			ProductAttribute attr;
			// Returns false when no attribute has this name; otherwise the value is handed to
			// SetValue as it is.
			Attributes.TryGetValue(name, out attr);
			if (attr == null) return false;

			attr.SetValue(value);

			return true;
		}

		/// <summary>
		/// Sets or adds an attribute.
		/// <para>If the attribute exists, attribute's values only are changed.</para>
		/// <para>If it does not exist, the attribute is added first based on the type of the T value.</para>
		/// </summary>
		/// <typeparam name="T">The type of the value.</typeparam>
		/// <param name="key">The key of the attribute.</param>
		/// <param name="value">The value.</param>
		/// <returns>False if failed to set or add an attribute, otherwise true.</returns>
		public bool SetOrAddAttribute<T>(short key, T value) where T: struct
		{
			return SetOrAddAttribute(key, eaid.GetMCName(key), value);
		}

		/// <summary>
		/// Sets or adds an attribute.
		/// <para>If the attribute exists, attribute's values only are changed.</para>
		/// <para>If it does not exist, the attribute is added first based on the type of the T value.</para>
		/// </summary>
		/// <typeparam name="T">The type of the value.</typeparam>
		/// <param name="name">The name of the attribute.</param>
		/// <param name="value">The value.</param>
		/// <returns>False if failed to set or add an attribute, otherwise true.</returns>
		public bool SetOrAddAttribute<T>(string name, T value) where T : struct
		{
			return SetOrAddAttribute(eaid.GetMCKey(name), name, value);
		}

		/// <summary>
		/// Sets or adds an attribute.
		/// <para>If the attribute exists, attribute's values only are changed.</para>
		/// <para>If it does not exist, the attribute is added first based on the type of the T value.</para>
		/// </summary>
		/// <typeparam name="T">The type of the value.</typeparam>
		/// <param name="key">The key of the attribute.</param>
		/// <param name="name">The name of the attribute.</param>
		/// <param name="value">The value.</param>
		/// <returns>False if failed to set or add an attribute, otherwise true.</returns>
		public bool SetOrAddAttribute<T>(short key, string name, T value) where T : struct
		{
			return SetOrAddAttribute(key, name, value, string.Empty);
		}

		/// <summary>
		/// Sets or adds an attribute.
		/// <para>If the attribute exists, attribute's values only are changed.</para>
		/// <para>If it does not exist, the attribute is added first based on the type of the T value.</para>
		/// </summary>
		/// <param name="key">The key of the attribute.</param>
		/// <param name="value">The value.</param>
		/// <returns>False if failed to set or add an attribute, otherwise true.</returns>
		public bool SetOrAddAttribute(short key, string value)
		{
			return SetOrAddAttribute(key, eaid.GetMCName(key), value);
		}

		/// <summary>
		/// Sets or adds an attribute.
		/// <para>If the attribute exists, attribute's values only are changed.</para>
		/// <para>If it does not exist, the attribute is added first based on the type of the T value.</para>
		/// </summary>
		/// <param name="name">The name of the attribute.</param>
		/// <param name="value">The value.</param>
		/// <returns>False if failed to set or add an attribute, otherwise true.</returns>
		public bool SetOrAddAttribute(string name, string value)
		{
			return SetOrAddAttribute(eaid.GetMCKey(name), name, value);
		}

		/// <summary>
		/// Sets or adds an attribute.
		/// <para>If the attribute exists, attribute's values only are changed.</para>
		/// <para>If it does not exist, the attribute is added first based on the type of the T value.</para>
		/// </summary>
		/// <param name="key">The key of the attribute.</param>
		/// <param name="name">The name of the attribute.</param>
		/// <param name="value">The value.</param>
		/// <returns>False if failed to set or add an attribute, otherwise true.</returns>
		public bool SetOrAddAttribute(short key, string name, string value)
		{
			return SetOrAddAttribute<string>(key, name, value, string.Empty);
		}

		/// <summary>
		/// Sets or adds an attribute.
		/// <para>If the attribute exists, attribute's values only are changed.</para>
		/// <para>If it does not exist, the attribute is added first based on the type of the T value.</para>
		/// </summary>
		/// <typeparam name="T">The type of the value.</typeparam>
		/// <param name="key">The key of the attribute.</param>
		/// <param name="value">The value.</param>
		/// <param name="structure">The structure type name.</param>
		/// <returns>False if failed to set or add an attribute, otherwise true.</returns>
		public bool SetOrAddAttribute<T>(short key, T value, string structure) where T : class
		{
			return SetOrAddAttribute(key, eaid.GetMCName(key), value, structure);
		}

		/// <summary>
		/// Sets or adds an attribute.
		/// <para>If the attribute exists, attribute's values only are changed.</para>
		/// <para>If it does not exist, the attribute is added first based on the type of the T value.</para>
		/// </summary>
		/// <typeparam name="T">The type of the value.</typeparam>
		/// <param name="name">The name of the attribute.</param>
		/// <param name="value">The value.</param>
		/// <param name="structure">The structure type name.</param>
		/// <returns>False if failed to set or add an attribute, otherwise true.</returns>
		public bool SetOrAddAttribute<T>(string name, T value, string structure) where T : class
		{
			return SetOrAddAttribute(eaid.GetMCKey(name), name, value, structure);
		}

		/// <summary>
		/// Sets or adds an attribute.
		/// <para>If the attribute exists, attribute's values only are changed.</para>
		/// <para>If it does not exist, the attribute is added first based on the type of the T value.</para>
		/// </summary>
		/// <typeparam name="T">The type of the value.</typeparam>
		/// <param name="key">The key of the attribute.</param>
		/// <param name="name">The name of the attribute.</param>
		/// <param name="value">The value.</param>
		/// <param name="structure">The structure type name.</param>
		/// <returns>False if failed to set or add an attribute, otherwise true.</returns>
		public bool SetOrAddAttribute<T>(short key, string name, T value, string structure)
		{
			// Every SetOrAddAttribute overload ends here. A missing attribute is created with
			// typeof(T) as its type and the given structure name, then looked up again; any
			// exception from the lookup, the add or SetValue becomes false.
			try
			{
				ProductAttribute attr;
				Attributes.TryGetValue(name, out attr);

				if (attr == null)
				{
					AddAttribute(key, typeof(T), name, structure);
					Attributes.TryGetValue(name, out attr);
				}

				if (attr != null)
				{
					attr.SetValue(value);
				}
				else
				{
					return false;
				}

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Creates an attribute with id, type, name and structure type but no value, and stores it
		/// under name.
		/// </summary>
		public void AddAttribute(short attributeId, Type type, string name, string techName = "")
		{
			ProductAttribute newAttribute = new ProductAttribute
			{
				AttributeID = attributeId,
				Type = type,
				AttributeName = name,
				StructureType = techName
			};
			this.Attributes.Add(name, newAttribute);
		}
		#endregion


		/// <summary>
		/// Same lookup and empty-string rule as the Name getter.
		/// </summary>
		public override string ToString()
		{
			ProductAttribute attr;
			TryGetAttribute(CommonUtils.GetName(new { Name = (short)eaid.AttributeID.Name }), out attr);
			if (attr != null && attr.GetValue<string>() != null && attr.GetValue<string>() != string.Empty)
			{
				return attr.GetValue<string>();
			}

			return String.Empty;
		}

		/// <summary>
		/// Writes through SetValueAccordingToType only if the key exists; a missing key is ignored.
		/// </summary>
		public void SetValueForAttributeIfKeyExist(string key, short shortValue)
		{
			if (Attributes.ContainsKey(key))
			{
				Attributes[key].SetValueAccordingToType(shortValue);
			}
		}

		/// <summary>
		/// Clears the attribute only if the key exists.
		/// </summary>
		public void ClearAttributeSafe(string key)
		{
			if (Attributes.ContainsKey(key))
			{
				Attributes[key].Clear();
			}
		}

		/// <summary>
		/// Writes one element of a list-of-double attribute, creating the list when it is null and
		/// padding it with zeros up to capacity. A negative index becomes 0 and a capacity below
		/// index is raised to index + 1; for example index 3 with capacity 2 gives a list of four
		/// zeros with element 3 set.
		/// </summary>
		public void SetValueForAttributeIfKeyExist(string key, double doubleValue, int index, int capacity)
		{
			if (index < 0)
			{
				index = 0;
			}

			if (capacity < index)
			{
				capacity = index + 1;
			}

			if (Attributes.ContainsKey(key))
			{
				if (Attributes[key].GetValue<List<double>>() == null)
				{
					Attributes[key].SetValue(new List<double>());
				}

				// Pads the list with zeros so index can be written. A list that was null is
				// created empty first.
				while (Attributes[key].GetValue<List<double>>().Count < capacity)
				{
					Attributes[key].GetValue<List<double>>().Add(0);
				}
				Attributes[key].GetValue<List<double>>()[index] = doubleValue;
			}
		}


		/// <summary>
		/// Float version of the list writer above, with the same index and capacity rules.
		/// </summary>
		public void SetValueForAttributeIfKeyExist(string key, float floatValue, int index, int capacity)
		{
			if (index < 0)
			{
				index = 0;
			}

			if (capacity < index)
			{
				capacity = index + 1;
			}

			if (Attributes.ContainsKey(key))
			{
				if (Attributes[key].GetValue<List<float>>() == null)
				{
					Attributes[key].SetValue(new List<float>());
				}

				while (Attributes[key].GetValue<List<float>>().Count < capacity)
				{
					Attributes[key].GetValue<List<float>>().Add(0);
				}
				Attributes[key].GetValue<List<float>>()[index] = floatValue;
			}
		}

		/// <summary>
		/// Rebuilds Dimensions from the QmodelParams string. When that string is empty and creation
		/// is allowed, the model's parameters are written into it and saved: a Variant through
		/// SaveVariant, a Product through SaveProductWithoutUpdate, except a Product in sizing mode
		/// two, whose params are cleared again. Each dimension then gets the description of the
		/// model parameter with the same id, or an empty one. Nothing happens when QmodelParams is
		/// missing or null.
		/// </summary>
		public void UpdateDimensionsFromQmodelParams(bool isCreateMissingQmodelParams = true)
		{
			ProductAttribute qmodelParams;

			bool isProduct = false;

			if (TryGetAttribute(CommonUtils.GetName(new { QModelParams = (short)eaid.AttributeID.QmodelParams }), out qmodelParams) && qmodelParams.GetValue<string>() != null)
			{
				if (Dimensions != null)
				{
					Dimensions.Clear();
				}
				else
				{
					Dimensions = new List<Dimension>();
				}

				Qdraw.CQmdParameter[] paramsFromModel = null;

				// The Product supplying the model id is a Variant's parent or the element itself;
				// isProduct records which, and below it picks between saving the product and
				// saving the variant.
				Product Parent = this.Parent as Product;
				if (Parent == null)
				{
					Parent = this as Product;
					isProduct = true;
				}
				if (Parent != null)
				{
					ProductAttribute qmodelName;
					Parent.TryGetAttribute(CommonUtils.GetName(new { QmodelId_2013 = (short)eaid.AttributeID.QmodelId_2013 }), out qmodelName);
					if (qmodelParams.GetValue<string>() == string.Empty && isCreateMissingQmodelParams)
					{
						Qdraw.CQmdParameter[] parameters = Parent.GetQmodelParamsFromModel(qmodelName);

						if (parameters != null && parameters.Length > 0)
						{
							qmodelParams = Parent.QmodelParamsFromArrayToAttribute(parameters);
							SetAttribute<string>(CommonUtils.GetName(new { QModelParams = (short)eaid.AttributeID.QmodelParams }), qmodelParams);

							QbaseController controller = QbaseController.Current;
							if (controller == null)
							{
								ErrorHandler handler = new ErrorHandler();
								handler.AddFatalError(new PException("Database is not open."));
							}
							else
							{
								if (isProduct)
								{
									if (Parent.IsNotSModeTwo())
									{
										controller.SaveProductWithoutUpdate(this as Product, true);
									}
									else
									{
										qmodelParams.Clear();
										SetAttribute<string>(CommonUtils.GetName(new { QModelParams = (short)eaid.AttributeID.QmodelParams }), qmodelParams);
									}
								}
								else
								{
									controller.SaveVariant(this as Variant, false);
								}

							}
						}
					}

					// Dimensions now receives one entry per name=value pair except CAT;
					// descriptions are added afterwards because UpdateDimensionsWithoutDescs sets
					// only names and values.
					if (qmodelParams != null && qmodelParams.GetValue<string>() != null)
					{
						foreach (Dimension p in UpdateDimensionsWithoutDescs(qmodelParams, qmodelName.GetValue<string>()))
						{
							Dimensions.Add(p);
						}

						Qdraw.C3dGeometry geometry = new Qdraw.C3dGeometry();
						if (qmodelName.GetValue<string>() != string.Empty)
						{
							System.IO.MemoryStream file = null;
							QbaseController controller = QbaseController.Current;
							if (controller != null) controller.Get3DGeometry(qmodelName.GetValue<string>(), ref file);
							if (file != null)
							{
								geometry.setQModel(ref file);
								geometry.getQmodelParameters(ref paramsFromModel);
							}
						}

						if (paramsFromModel != null)
						{
							Dimensions.ForEach(dim => dim.Description = paramsFromModel.Where(prs => prs.id.Equals(dim.Name)).DefaultIfEmpty(new Qdraw.CQmdParameter { desc = string.Empty }).FirstOrDefault().desc);
						}
					}
				}
			}
		}

		/// <summary>
		/// Splits the params string on ';' into name=value dimensions, skipping empty entries and
		/// CAT. An empty value is replaced by the model's default for that parameter, and an entry
		/// without '=' makes Substring throw, so the catch skips it. Example: 'B=400;H=;CAT=1'
		/// gives B=400 and H with the model's default.
		/// </summary>
		public List<Dimension> UpdateDimensionsWithoutDescs(ProductAttribute qmodelParams, string qmodelName)
		{
			List<Dimension> dimensionsList = new List<Dimension>();
			string[] valStrArr = qmodelParams.GetValue<string>()?.Split(';');
			if(valStrArr != null)
			{
				foreach (string valStr in valStrArr)
				{
					if (!valStr.Equals(string.Empty))
					{
						try
						{
							string value = valStr.Substring(valStr.IndexOf('=') + 1);
							string name = valStr.Substring(0, valStr.IndexOf('='));

							if (value == string.Empty && qmodelName != null)
							{
								// Update dimenion using values from qmodel
								value = GetDefaultValueFromQModel(qmodelName, name);
							}
							if (name != "CAT")
							{
								dimensionsList.Add(new Dimension() { Name = name, Value = value });
							}
						}
						catch (Exception)
						{

						}
					}
				}
			}

			return dimensionsList;
		}

		/// <summary>
		/// Writes Dimensions back into QmodelParams as name=value pairs joined by ';'; for example
		/// B=400 and H=200 give 'B=400;H=200'. Service-area control parameters are set to 0 in the
		/// Dimension objects as well as in the string. Nothing is built when Dimensions is null or
		/// empty, and nothing is stored when the attribute is missing.
		/// </summary>
		public void UpdateQmodelParamsFromDimensions()
		{
			if (Dimensions != null && Dimensions.Count > 0)
			{
				string attrValue = string.Empty;
				foreach (Dimension dim in Dimensions)
				{
					if (dim.IsServiceAreaControlParameter())
					{
						dim.Value = "0";
					}
					attrValue = attrValue + dim.Name + "=" + dim.Value + ";";
				}
				// Drops the last ';'; the count check above guarantees at least one pair, so the
				// string is never empty here.
				attrValue = attrValue.Remove(attrValue.Length - 1, 1);
				ProductAttribute qmodelParams;
				if (TryGetAttribute(CommonUtils.GetName(new { QModelParams = (short)eaid.AttributeID.QmodelParams }), out qmodelParams))
				{
					qmodelParams.SetValue(attrValue);
				}
			}
		}

		/// <summary>
		/// Loads the model geometry anew on every call and returns the default value of paramName,
		/// or string.Empty when the controller, the model file or the parameter is missing.
		/// </summary>
		private string GetDefaultValueFromQModel(string qmodelName, string paramName)
		{
			string value = string.Empty;

			Qdraw.CQmdParameter[] paramsFromModel = null;
			Qdraw.C3dGeometry geometry = new Qdraw.C3dGeometry();
			System.IO.MemoryStream file = null;
			QbaseController controller = QbaseController.Current;
			if (controller != null)
			{
				controller.Get3DGeometry(qmodelName, ref file);
				if (file != null)
				{
					geometry.setQModel(ref file);
					geometry.getQmodelParameters(ref paramsFromModel);
				}
				var p = paramsFromModel != null ? paramsFromModel.Where(pf => pf.id.Equals(paramName)).FirstOrDefault() : null;

				if (p != null)
				{
					value = p.value;
				}
			}
			return value;
		}
		#region json serializer

		/// <summary>
		/// Attribute ids that a fill must succeed for and that Validate checks. The list is built
		/// once under the lock, and a duplicate id throws on that first access.
		/// </summary>
		protected virtual List<short> MandatoryAttributes
		{
			get
			{
				lock (MandatoryAttributesLock)
				{
					if (mandatoryAttributesForTheType == null)
					{
						mandatoryAttributesForTheType = new List<short>()
										{
											(short) eaid.AttributeID.ID,
											(short) eaid.AttributeID.ClassID,
											(short) eaid.AttributeID.ClassName,
											(short) eaid.AttributeID.Version,
											(short) eaid.AttributeID.ProductCodes,
											(short) eaid.AttributeID.ProductCode_en_GB,
											(short) eaid.AttributeID.Name,
											(short) eaid.AttributeID.Descriptions
										};
						// An item counts as duplicated when its first and last index differ; the
						// check runs only while the list is first built.
						if (mandatoryAttributesForTheType.Exists(item => mandatoryAttributesForTheType.FindIndex(pred => pred == item) != mandatoryAttributesForTheType.FindLastIndex(pred => pred == item)))
						{
							throw new Exception("There is a duplicate in mandatoryAttributesForTheType list!");
						}
					}
				}

				return mandatoryAttributesForTheType;
			}
		}

		/// <summary>
		/// Mandatory ids that Validate leaves out of its generic presence loop; ClassID, ClassName
		/// and ID get their own checks there.
		/// </summary>
		protected virtual List<short> MandatoryAttributesWithSpecialValidation
		{
			get
			{
				lock (MandatoryAttributesWithSpecialValidationLock)
				{
					if (mandatoryAttributesWithSpecialValidationForTheType == null)
					{
						mandatoryAttributesWithSpecialValidationForTheType = new List<short>()
										{
											(short) eaid.AttributeID.ClassID,
											(short) eaid.AttributeID.ClassName,
											(short) eaid.AttributeID.ID,
											(short) eaid.AttributeID.ProductCodes,
											(short) eaid.AttributeID.Descriptions
										};
						if (mandatoryAttributesWithSpecialValidationForTheType.Exists(item => mandatoryAttributesWithSpecialValidationForTheType.FindIndex(pred => pred == item) != mandatoryAttributesWithSpecialValidationForTheType.FindLastIndex(pred => pred == item)))
						{
							throw new Exception("There is a duplicate in mandatoryAttributesWithSpecialValidationForTheType list!");
						}
					}
				}

				return mandatoryAttributesWithSpecialValidationForTheType;
			}
		}

		/// <summary>
		/// Built lazily; ids listed here are matched in GetXElements by a substring of the
		/// element's local name.
		/// </summary>
		protected static short[] GetByPartialName
		{
			get
			{
				if (getByPartialName == null)
				{
					getByPartialName = new short[]
					{
						(short)eaid.AttributeID.ThicknessElectric
					};
				}

				return getByPartialName;
			}
		}

		/// <summary>
		/// Maps attribute ids to the XML element or attribute names used by GetXAttribute,
		/// GetXElement and GetXElements; an id missing from the map makes those lookups throw
		/// KeyNotFoundException.
		/// </summary>
		protected virtual Dictionary<short, string> AIDToElemNames
		{
			get
			{
				lock (AIDToElemNamesLock)
				{
					if (aidToElemNamesForTheType == null)
					{
						aidToElemNamesForTheType = new Dictionary<short, string>();
						InitAIDToElemNames();
					}
				}
				return aidToElemNamesForTheType;
			}
		}

		

		/// <summary>
		/// Several ids share a name: default serves the English product code, the name, the English
		/// and common weblinks and the descriptions, so which element they read depends on the
		/// parent element passed in, and qmodel_id serves both model-id generations. Each id may be
		/// added only once, since Dictionary.Add rejects a duplicate key.
		/// </summary>
		private void InitAIDToElemNames()
		{
			// Common
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.ID, "id");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.ClassName, "class");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.DBHandler, "handle");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.ProductCodes, "product_code");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.Descriptions, "descriptions");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.MarketAreaWebpages, "market_area_web_links");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.ProductCode_en_GB, "default");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.Name, "default");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.ManufacturerProductId, "manufacturer_product_id");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.MarketAreas, "market_areas");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.Weblink_en_GB, "default");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.Description_en_GB, "default");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.Weblink_Common, "default");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.Description_Common, "default");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.Version, "version");

			// MC related stuff
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.QmodelParams, "qmodel_params");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.QmodelId_2013, "qmodel_id");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.QmodelId_2006, "qmodel_id");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.QmodelRequirement, "requirement");

			aidToElemNamesForTheType.Add((short)eaid.AttributeID.ElectConnDimData, "elect_conn_dimension_data");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.Phases, "phases");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.Voltage, "voltage");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.Power, "power");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.Current, "current");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.CosPhi, "cos_phi");

			aidToElemNamesForTheType.Add((short)eaid.AttributeID.Weight, "weight");
			aidToElemNamesForTheType.Add((short)eaid.AttributeID.CustomAttribute, "custom");
		}
		#endregion

		#region Fill Handling
		/// <summary>
		/// Lazy accessor; the first call builds the map from CommonUtils.GetAllLocalizations.
		/// </summary>
		private static Dictionary<string, Localization> ElemNamesToLocalizations
		{
			get
			{

				if (elemNamesToLocalizationsDict == null)
				{
					InitElemNamesToLocalizations();
				}
				return elemNamesToLocalizationsDict;
			}
		}

		/// <summary>
		/// Each row lists three names for one country. The Localization whose CountryCode equals
		/// the first name is stored under all three, so XML children named with any of them resolve
		/// to the same localization. First throws when a country has no localization, and a name
		/// repeated across rows would make Add throw.
		/// </summary>
		private static void InitElemNamesToLocalizations()
		{
			elemNamesToLocalizationsDict = new Dictionary<string, Localization>();
			List<Localization> allLocalizations = CommonUtils.GetAllLocalizations();
			lock (elemNamesToLocalizationsDict)
			{
				List<string[]> localizationENs = new List<string[]>();

				localizationENs.Add(new string[] { "AUT", "AT", "en-AU" });
				localizationENs.Add(new string[] { "BEL", "BE", "nl-BE" });
				localizationENs.Add(new string[] { "BGR", "BG", "bg-BG" });
				localizationENs.Add(new string[] { "BIH", "BA", "bs-BA" });
				localizationENs.Add(new string[] { "CHE", "CH", "de-CH" });
				localizationENs.Add(new string[] { "CHN", "CN", "zh-CN" });
				localizationENs.Add(new string[] { "CZE", "CZ", "cs-CZ" });
				localizationENs.Add(new string[] { "DEU", "DE", "de-DE" });
				localizationENs.Add(new string[] { "DNK", "DK", "da-DK" });
				localizationENs.Add(new string[] { "ESP", "ES", "es-ES" });
				localizationENs.Add(new string[] { "EST", "EE", "et-EE" });
				localizationENs.Add(new string[] { "FIN", "FI", "fi-FI" });
				localizationENs.Add(new string[] { "FRA", "FR", "fr-FR" });
				localizationENs.Add(new string[] { "GBR", "GB", "en-GB" });
				localizationENs.Add(new string[] { "HRV", "HR", "hr-HR" });
				localizationENs.Add(new string[] { "HUN", "HU", "hu-HU" });
				localizationENs.Add(new string[] { "ISL", "IS", "is-IS" });
				localizationENs.Add(new string[] { "ITA", "IT", "it-IT" });
				localizationENs.Add(new string[] { "JPN", "JP", "ja-JP" });
				localizationENs.Add(new string[] { "LTU", "LT", "lt-LT" });
				localizationENs.Add(new string[] { "LVA", "LV", "lv-LV" });
				localizationENs.Add(new string[] { "NLD", "NL", "nl-NL" });
				localizationENs.Add(new string[] { "NOR", "NO", "nb-NO" });
				localizationENs.Add(new string[] { "POL", "PL", "pl-PL" });
				localizationENs.Add(new string[] { "PRT", "PT", "pt-PT" });
				localizationENs.Add(new string[] { "ROU", "RO", "ro-RO" });
				localizationENs.Add(new string[] { "RUS", "RU", "ru-RU" });
				localizationENs.Add(new string[] { "SWE", "SE", "sv-SE" });
				localizationENs.Add(new string[] { "SVK", "SK", "sk-SK" });
				localizationENs.Add(new string[] { "SVN", "SI", "sl-SI" });
				localizationENs.Add(new string[] { "TUR", "TR", "tr-TR" });
				localizationENs.Add(new string[] { "UKR", "UA", "uk-UA" });
				localizationENs.Add(new string[] { "USA", "US", "en-US" });
				foreach (string[] ens in localizationENs)
				{
					Localization loc = allLocalizations.First(l => l.CountryCode == ens[0]);

					elemNamesToLocalizationsDict.Add(ens[0], loc);
					elemNamesToLocalizationsDict.Add(ens[1], loc);
					elemNamesToLocalizationsDict.Add(ens[2], loc);
				}
			}
		}

		/// <summary>
		/// Minimal fill: id, class name or class conflict check, class id consistency, and Version.
		/// Each step uses !mandatory | step, so the step always runs (the single | does not
		/// short-circuit) but its failure only counts when its id is mandatory. A null element
		/// returns false at once.
		/// </summary>
		public virtual bool LiteFill(XElement baseElemInfo)
		{
			if (baseElemInfo == null)
			{
				return false;
			}

			bool res = true;
			res &= FillProductID(baseElemInfo);

			if (string.IsNullOrEmpty(ClassName))
			{
				res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.ClassName) | FillClassName(baseElemInfo);
			}
			else
			{
				// With ClassName already set, the XML class must agree with it; because of ||,
				// this check runs only when ClassName is mandatory.
				res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.ClassName) || CheckClassConflicts(baseElemInfo);
			}
			// ClassID must be positive and equal the id registered for ClassName, so this step has
			// to follow the class-name steps.
			res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.ClassID) || ((ClassID > 0) && (ClassID == ecid.GetClassID(ClassName)));
			foreach (short aidCode in new[]
			{
				(short)eaid.AttributeID.Version
			})
			{
				// Version goes through the plain SetAttribute path, so the attribute must already
				// exist; Fill uses FillVersionID instead, which adds it.
				res &= !MandatoryAttributes.Contains(aidCode) | SetAttribute(baseElemInfo, typeof(XElement), aidCode);
			}

			return res;
		}

		/// <summary>
		/// Full fill in a fixed order: identity and class first, because the class id check needs
		/// ClassName; then handle, version, manufacturer id and weight, market areas, product
		/// codes, descriptions, weblinks, qmodel params and electrical data. Non-mandatory steps
		/// still run, but their results are ignored.
		/// </summary>
		public virtual bool Fill(XElement baseElemInfo)
		{
			if (baseElemInfo == null)
			{
				return false;
			}

			var res = true;
			res &= FillProductID(baseElemInfo);

			if (string.IsNullOrEmpty(ClassName))
			{
				res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.ClassName) | FillClassName(baseElemInfo);
			}
			else
			{
				res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.ClassName) || CheckClassConflicts(baseElemInfo);
			}
			res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.ClassID) || ((ClassID > 0) && (ClassID == ecid.GetClassID(ClassName)));
			res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.DBHandler) | FillDbHandle(baseElemInfo);
			res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.Version) | FillVersionID(baseElemInfo);
			foreach (short aidCode in new[]
			{
				(short)eaid.AttributeID.ManufacturerProductId, (short)eaid.AttributeID.Weight
			})
			{
				res &= !MandatoryAttributes.Contains(aidCode) | SetAttribute(baseElemInfo, typeof(XElement), aidCode);
			}
			res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.MarketAreas) | FillMarketAreas(baseElemInfo);
			res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.ProductCodes) | FillProductCodes(baseElemInfo);
			// The descriptions count as filled if either the XML descriptions or
			// BackupFillDescription succeed; in the base class the backup returns false.
			var descriptionsFilled = FillDescriptions(baseElemInfo);
			descriptionsFilled |= BackupFillDescription();
			res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.Descriptions) | descriptionsFilled;
			res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.MarketAreaWebpages) | FillMarketAreaWebLinks(baseElemInfo);
			res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.QmodelParams) | FillQmodelParams(baseElemInfo);
			res &= !MandatoryAttributes.Contains((short)eaid.AttributeID.ElectConnDimData) | FillElectConnDimensionData(baseElemInfo);

			return res;
		}

		/// <summary>
		/// Reads the child named by keySource, as an element or an attribute according to
		/// xChildType, and stores it under keyTarget, adding the attribute if missing. Any other
		/// xChildType, or any exception, gives false.
		/// </summary>
		protected bool SetOrAddAttribute<T>(XElement parentElem, Type xChildType, short keySource, short keyTarget, string structure = null)
		{
			bool isSuccess = true;
			try
			{
				if (xChildType == typeof(XElement))
				{
					isSuccess &= SetOrAddAttribute<T>(GetXElement(parentElem, keySource, true), keyTarget, structure);
				}
				else if (xChildType == typeof(XAttribute))
				{
					isSuccess &= SetOrAddAttribute<T>(GetXAttribute(parentElem, keySource), keyTarget, structure);
				}
				else
				{
					isSuccess = false;
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Same as the overload above, with one id as both source and target.
		/// </summary>
		protected bool SetOrAddAttribute<T>(XElement parentElem, Type xChildType, short key, string structure = null)
		{
			bool isSuccess = true;
			try
			{
				if (xChildType == typeof(XElement))
				{
					isSuccess &= SetOrAddAttribute<T>(GetXElement(parentElem, key, true), key, structure);
				}
				else if (xChildType == typeof(XAttribute))
				{
					isSuccess &= SetOrAddAttribute<T>(GetXAttribute(parentElem, key), key, structure);
				}
				else
				{
					isSuccess = false;
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Adds a missing attribute of type T named by eaid.GetMCName(key), then parses elem.Value
		/// into it with SetValueAccordingToType; a null element gives false.
		/// </summary>
		protected bool SetOrAddAttribute<T>(XElement elem, short key, string structure = null)
		{
			bool isSuccess = true;
			try
			{
				if (elem != null)
				{
					ProductAttribute attribute;
					if (!TryGetAttribute(key, out attribute))
					{
						AddAttribute(key, typeof (T), eaid.GetMCName(key), structure ?? string.Empty);
						isSuccess &= TryGetAttribute(key, out attribute);
					}
					if (isSuccess)
					{
						isSuccess &= attribute.SetValueAccordingToType(elem.Value);
					}
				}
				else
				{
					isSuccess = false;
				}
			}
			catch (NullReferenceException)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Attribute-source version of the element reader above, with the same add-then-parse rule;
		/// a NullReferenceException along the way becomes false.
		/// </summary>
		protected bool SetOrAddAttribute<T>(XAttribute attr, short key, string structure = null)
		{
			bool isSuccess = true;
			try
			{
				if (attr != null)
				{
					ProductAttribute attribute;
					if (!TryGetAttribute(key, out attribute))
					{
						AddAttribute(key, typeof(T), eaid.GetMCName(key), structure ?? string.Empty);
						TryGetAttribute(key, out attribute);
					}
					// When the attribute is missing it is added and then looked up again.
					isSuccess &= attribute.SetValueAccordingToType(attr.Value);
				}
				else
				{
					isSuccess = false;
				}
			}
			catch (NullReferenceException)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Works like the SetOrAddAttribute readers but never adds: the target attribute must
		/// already exist, otherwise the result is false.
		/// </summary>
		protected bool SetAttribute(XElement parentElem, Type xChildType, short keySource, short keyTarget)
		{
			bool isSuccess = true;
			try
			{
				if (xChildType == typeof(XElement))
				{
					isSuccess &= SetAttribute(GetXElement(parentElem, keySource, true), keyTarget);
				}
				else if (xChildType == typeof(XAttribute))
				{
					isSuccess &= SetAttribute(GetXAttribute(parentElem, keySource), keyTarget);
				}
				else
				{
					isSuccess = false;
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Same as above, with one id as both source and target.
		/// </summary>
		protected bool SetAttribute(XElement parentElem, Type xChildType, short key)
		{
			bool isSuccess = true;
			try
			{
				if (xChildType == typeof(XElement))
				{
					isSuccess &= SetAttribute(GetXElement(parentElem, key, true), key);
				}
				else if (xChildType == typeof(XAttribute))
				{
					isSuccess &= SetAttribute(GetXAttribute(parentElem, key), key);
				}
				else
				{
					isSuccess = false;
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Parses the element text into the existing attribute named after key; a null element
		/// gives false.
		/// </summary>
		protected bool SetAttribute(XElement elem, short key)
		{
			bool isSuccess = true;
			try
			{
				if (elem != null)
				{
					isSuccess &= SetAttributeValueAccordingToAttributeType(eaid.GetMCName(key), elem.Value);
				}
				else
				{
					isSuccess = false;
				}
			}
			catch (NullReferenceException)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Attribute-source version of the element writer above.
		/// </summary>
		protected bool SetAttribute(XAttribute attr, short key)
		{
			bool isSuccess = true;
			try
			{
				if (attr != null)
				{
					isSuccess &= SetAttributeValueAccordingToAttributeType(eaid.GetMCName(key), attr.Value);
				}
				else
				{
					isSuccess = false;
				}
			}
			catch (NullReferenceException)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Returns false when the id has no attribute name; otherwise parses the text according to
		/// the attribute's own type.
		/// </summary>
		public bool SetAttributeValueAccordingToAttributeType(short aidID, string valueStr)
		{
			string mcName = eaid.GetMCName(aidID);
			if (string.IsNullOrEmpty(mcName))
			{
				return false;
			}
			return SetAttributeValueAccordingToAttributeType(mcName, valueStr);
		}

		/// <summary>
		/// A missing attribute, or any exception while parsing, gives false instead of throwing.
		/// </summary>
		public bool SetAttributeValueAccordingToAttributeType(string mcName, string valueStr)
		{
			bool isSuccess = true;
			try
			{
				ProductAttribute attribute = null;
				this.TryGetAttribute(mcName, out attribute);
				if (attribute == null)
				{
					isSuccess = false;
				}
				else
				{
					isSuccess = attribute.SetValueAccordingToType(valueStr);
				}
				return isSuccess;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool SetAttributeValueAccordingToAttributeType(short aidID, object valueObj)
		{
			string mcName = eaid.GetMCName(aidID);
			if (string.IsNullOrEmpty(mcName))
			{
				return false;
			}
			return SetAttributeValueAccordingToAttributeType(mcName, valueObj);
		}

		/// <summary>
		/// Object-value version: same lookup, with the value converted by SetValueAccordingToType.
		/// </summary>
		public bool SetAttributeValueAccordingToAttributeType(string mcName, object valueObj)
		{
			bool isSuccess = true;
			try
			{
				ProductAttribute attribute = null;
				this.TryGetAttribute(mcName, out attribute);
				if (attribute == null)
				{
					isSuccess = false;
				}
				else
				{
					isSuccess = attribute.SetValueAccordingToType (valueObj);
				}
				return isSuccess;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Id overload of CopyAttributeFrom; any exception becomes false.
		/// </summary>
		protected bool CopyAttributeFrom(BaseElement from, short aidCode)
		{
			bool isSuccess = true;
			try
			{
				isSuccess = CopyAttributeFrom(from, eaid.GetMCName(aidCode));
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Copies one attribute's value from another element by name; the source must have the
		/// attribute, otherwise the result is false, and exceptions also give false.
		/// </summary>
		protected bool CopyAttributeFrom(BaseElement from, string mcName)
		{
			bool isSuccess = true;
			try
			{
				ProductAttribute fromAttribute = null, toAttribute = null;
				from.TryGetAttribute(mcName, out fromAttribute);
				this.TryGetAttribute(mcName, out toAttribute);
				if (fromAttribute == null)
				{
					isSuccess = false;
				}
				else
				{
					Type valType;
					if (toAttribute == null)
					{
						toAttribute = fromAttribute.Clone();
						return SetAttribute<string>(mcName, toAttribute);
					}
					else
					{
						valType = toAttribute.Type;
						toAttribute.SetValue(fromAttribute.GetValue<object>());
					}
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}
		#endregion

		#region Group ID

		private static List<int> GroupIds
		{
			get
			{
				if (groupIds == null)
				{
					groupIds = new List<int>();
				}
				return groupIds;
			}
		}

		#endregion

		#region Fill member methods

		/// <summary>
		/// Reads the id XML attribute into ID. It fails when the attribute is missing or the id is
		/// empty or longer than 30 characters; a too-long value is still written into ID before the
		/// length check fails.
		/// </summary>
		protected bool FillProductID(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XAttribute attr = GetXAttribute(parentElem, (short)eaid.AttributeID.ID);

				if (attr == null)
				{
					isSuccess = false;
				}
				else
				{
					ID = attr.Value;
				}

				if (string.IsNullOrEmpty(this.ID) || this.ID.Length > 30)
				{
					isSuccess = false;
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Sets the ClassName and the ClassID if possible.
		/// If the ClassName is not known yet, it is set first.
		/// </summary>
		/// <param name="parentElem"></param>
		/// <returns></returns>
		protected bool FillClassName(XElement parentElem)
		{
			var isSuccess = true;
			try
			{
				// The XML class attribute must be present, and its name must resolve to a non-zero
				// class id.
				XAttribute attr = GetXAttribute(parentElem, (short)eaid.AttributeID.ClassName);

				if (attr == null)
				{
					isSuccess = false;
				}
				else
				{
					isSuccess = SetClassNameAndID(attr.Value);
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// ClassName is set even when ecid does not know the name; the false result then comes from
		/// ClassID being 0.
		/// </summary>
		protected bool SetClassNameAndID(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			ClassName = name;

			ClassID = ecid.GetClassID(name);
			if (ClassID == 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Both values are stored before they are checked against each other, so a mismatch leaves
		/// them set and returns false.
		/// </summary>
		protected bool SetClassNameAndID(string className, uint classID)
		{
			if (string.IsNullOrEmpty(className) || classID == 0)
			{
				return false;
			}
			ClassName = className;
			ClassID = classID;

			if (ClassID != ecid.GetClassID(className))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// A missing class attribute counts as no conflict; only a different value fails.
		/// </summary>
		protected bool CheckClassConflicts(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XAttribute attr = GetXAttribute(parentElem, (short)eaid.AttributeID.ClassName);
				if (attr == null)
				{
					isSuccess = true;
				}
				else
				{
					isSuccess = (ClassName == attr.Value);
				}
			}
			catch (NullReferenceException)
			{
				isSuccess = true;
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Reads Version. A yyyyMMddHHmmss value is stored as yyyy-MM-dd, and AssumeUniversal
		/// without AdjustToUniversal gives local time, so the stored date is the local date of that
		/// UTC moment; 20140110120000 gives 2014-01-10 wherever the offset is under 12 hours. Other
		/// text is stored unchanged, and unlike LiteFill this adds the attribute when it is
		/// missing.
		/// </summary>
		protected bool FillVersionID(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement elem = GetXElement(parentElem, (short)eaid.AttributeID.Version);

				if (elem != null)
				{
					string version = elem.Value;
					if (DateTime.TryParseExact(version, "yyyyMMddHHmmss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.AssumeUniversal, out DateTime versionAsDateTime))
					{
						versionAsDateTime.ToUniversalTime();
						version = versionAsDateTime.ToString("yyyy-MM-dd");
					}
					isSuccess = SetOrAddAttribute((short)eaid.AttributeID.Version, version);
				}
				else
				{
					isSuccess = false;
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Stores the handle element's text as a string attribute, adding the attribute when it is
		/// missing.
		/// </summary>
		protected bool FillDbHandle(XElement parentElem)
		{
			bool isSuccess;
			try
			{
				XElement elem = GetXElement(parentElem, (short)eaid.AttributeID.DBHandler);
				if (elem != null)
				{
					isSuccess = SetOrAddAttribute((short)eaid.AttributeID.DBHandler, elem.Value);
				}
				else
				{
					isSuccess = false;
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Reads the product_code block: the English code and the name first, then every child
		/// whose local name is a known country or culture into that localization's product-code
		/// attribute. Both the English code and Name map to the child named default, so both
		/// receive the same text. Children with unknown names are ignored.
		/// </summary>
		protected bool FillProductCodes(XElement productCodeBaseParentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement productCodeBaseElem = GetXElement(productCodeBaseParentElem, (short)eaid.AttributeID.ProductCodes);
				if (productCodeBaseElem == null)
				{
					isSuccess = false;
				}
				else
				{
					isSuccess &= !MandatoryAttributes.Contains((short)eaid.AttributeID.ProductCode_en_GB) |
					             SetOrAddAttribute<string>(productCodeBaseElem, typeof(XElement),
						             (short)eaid.AttributeID.ProductCode_en_GB);
					isSuccess &= !MandatoryAttributes.Contains((short)eaid.AttributeID.Name) |
					             SetOrAddAttribute<string>(productCodeBaseElem, typeof(XElement),
						             (short)eaid.AttributeID.Name);

					foreach (XElement productCodeElem in productCodeBaseElem.Elements())
					{
						string productCodeElemName = productCodeElem.Name.LocalName;
						if (ElemNamesToLocalizations.ContainsKey(productCodeElemName))
						{
							short aidCode = ElemNamesToLocalizations[productCodeElemName].ProductCodeAttributeId;
							isSuccess &= !MandatoryAttributes.Contains(aidCode) | SetOrAddAttribute(aidCode, productCodeElem.Value);
						}
					}
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Reads the descriptions block: the default child goes to DescLargeText through
		/// FillDefaultDescription, then each child named after a known localization with a positive
		/// description id is stored and copied into the matching LocalizedDescriptions entry, if
		/// one exists.
		/// </summary>
		protected bool FillDescriptions(XElement descriptionBaseParentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement descriptionBaseElem = GetXElement(descriptionBaseParentElem, (short)eaid.AttributeID.Descriptions);

				if (descriptionBaseElem == null)
				{
					isSuccess = false;
				}
				else
				{
					isSuccess &= !MandatoryAttributes.Contains((short)eaid.AttributeID.Description_en_GB) | FillDefaultDescription(descriptionBaseElem);

					foreach (XElement descriptionElem in descriptionBaseElem.Elements())
					{
						string descriptionElemName = descriptionElem.Name.LocalName;
						if (ElemNamesToLocalizations.ContainsKey(descriptionElemName))
						{
							var code = ElemNamesToLocalizations[descriptionElemName].DescriptionAttributeId;
							if (code > 0)
							{
								isSuccess &= !MandatoryAttributes.Contains(code) | SetOrAddAttribute(code, descriptionElem.Value);
								LocalizedDescription loc = LocalizedDescriptions.FirstOrDefault(ld => ld.LanguageCodeShort == code);
								if (loc != null)
								{
									loc.Description = descriptionElem.Value;
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Reads the Description_en_GB child, named default, into the DescLargeText attribute and
		/// into the description entry whose LanguageCodeShort is DescLargeText; First throws when
		/// there is no such entry, and the catch turns that into false.
		/// </summary>
		protected bool FillDefaultDescription(XElement descriptionBaseElem)
		{
			bool isSuccess;
			try
			{
				isSuccess = SetOrAddAttribute<string>(descriptionBaseElem, typeof(XElement),
					(short) eaid.AttributeID.Description_en_GB, (short) eaid.AttributeID.DescLargeText);
				if (isSuccess)
				{
					LocalizedDescription loc = LocalizedDescriptions.First(ld => ld.LanguageCodeShort == (short)eaid.AttributeID.DescLargeText);
					if (loc != null)
					{
						loc.Description = GetXElement(descriptionBaseElem, (short)eaid.AttributeID.Description_en_GB).Value;
					}
					else
					{
						isSuccess = false;
					}
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		protected virtual bool BackupFillDescription()
		{
			return false;
		}

		/// <summary>
		/// Marks market-area weblinks as in use from a comma-separated code list. The list is
		/// normalised by dropping one trailing comma, removing spaces and upper-casing, so 'fin,
		/// swe,' becomes 'FIN,SWE', and a weblink is in use when its code occurs anywhere in that
		/// string. True only when a list of at least three characters is stored; a missing element
		/// clears the attribute and returns false.
		/// </summary>
		protected bool FillMarketAreas(XElement parentElem)
		{
			bool fillDataSuccess = false;

			try
			{
				// The weblinks are sorted by code on every call, even when the XML has no market
				// areas.
				MarketAreaWebLinks.Sort(
					delegate (MarketAreaWebLink a1, MarketAreaWebLink a2)
					{
						return a1.MarketAreaCodeString.CompareTo(a2.MarketAreaCodeString);
					}
				);

				XElement marketAreaCodesBaseElem = GetXElement(parentElem, (short)eaid.AttributeID.MarketAreas);

				if (marketAreaCodesBaseElem != null)
				{
					string marketAreaCodeString = marketAreaCodesBaseElem.Value;
					if (string.IsNullOrEmpty(marketAreaCodeString) == false)
					{
						if (marketAreaCodeString[marketAreaCodeString.Length - 1] == ',') // Remove last character (usually ',')
						{
							marketAreaCodeString = marketAreaCodeString.Substring(0, marketAreaCodeString.Length - 1);
						}

						marketAreaCodeString = marketAreaCodeString.Replace(" ", string.Empty).ToUpper();

						if (marketAreaCodeString.Length >= 3) // Should be at least one market area code
						{
							foreach (MarketAreaWebLink w in MarketAreaWebLinks)
							{
								if (marketAreaCodeString.Contains(w.MarketAreaCodeString))
								{
									w.MarketAreaInUse = true;
								}
							}
							fillDataSuccess = SetOrAddAttribute((short)eaid.AttributeID.MarketAreas, marketAreaCodeString);
							return fillDataSuccess;
						}
					}
				}
				else
				{
					ProductAttribute productAttribute;
					if (TryGetAttribute((short)eaid.AttributeID.MarketAreas, out productAttribute))
					{
						productAttribute.Clear();
					}
				}
			}
			catch (Exception)
			{
			}

			return false;
		}

		/// <summary>
		/// Reads the market_area_web_links block: the default child into Weblink_en_GB, then each
		/// localization-named child into its weblink attribute and into the MarketAreaWebLink whose
		/// MarketAreaWeblinkShort equals that id.
		/// </summary>
		protected bool FillMarketAreaWebLinks(XElement marketAreaWebLinkBaseParentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement marketAreaWebLinkBaseElem = GetXElement(marketAreaWebLinkBaseParentElem, (short)eaid.AttributeID.MarketAreaWebpages);
				if (marketAreaWebLinkBaseElem == null)
				{
					isSuccess = false;
				}
				else
				{
					isSuccess &= !MandatoryAttributes.Contains((short)eaid.AttributeID.Weblink_en_GB) |
					             SetOrAddAttribute<string>(marketAreaWebLinkBaseElem, typeof(XElement),
						             (short)eaid.AttributeID.Weblink_en_GB);

					foreach (XElement marketAreaWebLinkElem in marketAreaWebLinkBaseElem.Elements())
					{
						string marketAreaWebLinkElemName = marketAreaWebLinkElem.Name.LocalName;
						if (ElemNamesToLocalizations.ContainsKey(marketAreaWebLinkElemName))
						{
							var code = ElemNamesToLocalizations[marketAreaWebLinkElemName].WebLinkAttributeId;
							isSuccess &= !MandatoryAttributes.Contains(code) | SetOrAddAttribute(code,
								marketAreaWebLinkElem.Value);
							MarketAreaWebLink loc = MarketAreaWebLinks.FirstOrDefault(ld => ld.MarketAreaWeblinkShort == code);
							if(loc != null)
							{
								loc.WebLink = marketAreaWebLinkElem.Value;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Parses supply-air dimension data and, when no diameter is given (d1 is 0), completes the
		/// sizes from the qmodel_params element. The result is stored only into an existing
		/// SupplyAirDimensionData attribute.
		/// </summary>
		protected virtual bool FillAirDeviceDimensionData(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement addd = GetXElement(parentElem, (short)eaid.AttributeID.SupplyAirDimensionData);
				if (addd == null)
				{
					isSuccess = false;
				}
				else
				{
					AirDeviceDimData air = this.ParseAirDeviceDimData(addd);
					if (air.d1 == 0)
					{
						CompleteAirDeviceDimensionDataWithQmodelParams(air, parentElem);
					}
					isSuccess &= SetAttribute<object>((short)eaid.AttributeID.SupplyAirDimensionData, air);
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Builds AirDeviceDimData from the supply-air element: the function text is upper-cased
		/// and parsed as an enum name, so an unknown name throws; d1 and the optional d2 come from
		/// the diameter and height children; flow and pressure ranges are rounded with RoundForQpd.
		/// A missing required child throws, and FillAirDeviceDimensionData catches that as false.
		/// </summary>
		protected virtual AirDeviceDimData ParseAirDeviceDimData(XElement adddElem)
		{
			bool fixZeroValues = !FixZeroDimDataValuesForAllExceptTheseClasses.Contains(this.ClassID);

			AirDeviceDimData result = new AirDeviceDimData();

			string fncText = GetXElement(adddElem, (short)eaid.AttributeID.FunctionSdd).Value.ToUpper();
			eaid.AirDeviceDimensionDataFunctionType func = (eaid.AirDeviceDimensionDataFunctionType)Enum.Parse(typeof(eaid.AirDeviceDimensionDataFunctionType), fncText);
			result.Fnc = (short)func;

			XElement diameterElem = GetXElement(adddElem, (short)eaid.AttributeID.SDDDiameter);
			if (diameterElem != null)
			{
				result.d1 = short.Parse(diameterElem.Value);

				XElement d2Elem = GetXElement(adddElem, (short)eaid.AttributeID.SDDHeight);
				if (d2Elem != null)
				{
					result.d2 = short.Parse(d2Elem.Value);
				}
			}

			XElement flowRangeElem = GetXElement(adddElem, (short)eaid.AttributeID.FlowRangeSdd);
			string qvMinText = GetXElement(flowRangeElem, (short)eaid.AttributeID.qvMinSdd).Value;
			result.qvmin = CommonUtils.RoundForQpd(float.Parse(qvMinText));
			if (fixZeroValues && result.qvmin == 0) // Fix "too low zero temperature error"
			{
				result.qvmin = MinQvValue;
			}
			result.qvmax = CommonUtils.RoundForQpd(float.Parse(GetXElement(flowRangeElem, (short)eaid.AttributeID.qvMaxSdd).Value));

			XElement pressureRangeElem = GetXElement(adddElem, (short)eaid.AttributeID.PressureRangeSdd);
			result.dpmin = CommonUtils.RoundForQpd(float.Parse(GetXElement(pressureRangeElem, (short)eaid.AttributeID.DpMinSdd).Value));
			if (fixZeroValues && result.dpmin == 0) // Fix "too low zero temperature error"
			{
				result.dpmin = MinDpValue;
			}
			result.dpmax = CommonUtils.RoundForQpd(float.Parse(GetXElement(pressureRangeElem, (short)eaid.AttributeID.DpMaxSdd).Value));

			return result;
		}

		/// <summary>
		/// Partial override method to complete some missing values for AirDeviceDimData
		/// </summary>
		/// <param name="addd"></param>
		/// <param name="parentElem"></param>
		/// <returns></returns>
		protected bool CompleteAirDeviceDimensionDataWithQmodelParams(AirDeviceDimData addd, XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				// The raw qmodel_params text is turned into a dictionary with upper-cased keys and
				// passed to the dictionary overload below.
				XElement parameters = GetXElement(parentElem, (short)eaid.AttributeID.QmodelParams);
				if (addd == null || parameters == null || string.IsNullOrEmpty(parameters.Value))
				{
					isSuccess = false;
				}
				else
				{
					Dictionary<string, string> qmodelParams = GetQmodelParamsDictionary(parameters.Value);

					isSuccess &= CompleteAirDeviceDimensionDataWithQmodelParams(addd, qmodelParams);
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}

			return isSuccess;
		}

		/// <summary>
		/// Fills d1/d2 from model parameters. D or DI gives a single size in d1 and sets d2 to 0;
		/// otherwise both B and H, or both BI and HI, are needed, so {B=400, H=200} gives d1 400
		/// and d2 200. Success needs a non-empty dictionary, d1 &gt; 0 and, in the two-value case,
		/// d2 &gt; 0. Keys must be upper case, as GetQmodelParamsDictionary makes them.
		/// </summary>
		protected bool CompleteAirDeviceDimensionDataWithQmodelParams(AirDeviceDimData addd, Dictionary<string, string> qmodelParams)
		{
			bool isSuccess = true;

			try
			{
				isSuccess &= qmodelParams != null && qmodelParams.Count > 0;

				if (isSuccess) // At least one needed
				{
					string attrVal = null;
					if (qmodelParams.TryGetValue("D", out attrVal) && !string.IsNullOrEmpty(attrVal) || // Round
							qmodelParams.TryGetValue("DI", out attrVal) && !string.IsNullOrEmpty(attrVal)) // Round
					{
						addd.d1 = short.Parse(attrVal);
						addd.d2 = 0;
					}
					else
					{
						attrVal = null;

						string attrVal2 = null;
						if (qmodelParams.TryGetValue("B", out attrVal) && !string.IsNullOrEmpty(attrVal)
									&& qmodelParams.TryGetValue("H", out attrVal2) && !string.IsNullOrEmpty(attrVal2) || // Rectangle
							qmodelParams.TryGetValue("BI", out attrVal) && !string.IsNullOrEmpty(attrVal) // Rectanlge
									&& qmodelParams.TryGetValue("HI", out attrVal2) && !string.IsNullOrEmpty(attrVal2))
						{
							addd.d1 = short.Parse(attrVal);
							addd.d2 = short.Parse(attrVal2);
						}

						isSuccess &= addd.d2 > 0;
					}

					isSuccess &= addd.d1 > 0;
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Parses the cooling-water block into CnDeviceDimData: the function enum from upper-cased
		/// text, DN from the diameter child, and rounded flow and pressure ranges, with zero minima
		/// raised unless the class is a fan or a pump. The result is stored only into an existing
		/// attribute, and any parse failure gives false.
		/// </summary>
		protected virtual bool FillCnDeviceDimensionData(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement cddd = GetXElement(parentElem, (short)eaid.AttributeID.CoolingWaterDimensionData);
				if (cddd == null)
				{
					isSuccess = false;
				}
				else
				{
					bool fixZeroValues = !FixZeroDimDataValuesForAllExceptTheseClasses.Contains(this.ClassID);

					CnDeviceDimData cnddim = new CnDeviceDimData();

					string fncText = GetXElement(cddd, (short)eaid.AttributeID.FunctionCwdd).Value.ToUpper();
					eaid.CnDeviceDimensionDataFunctionType func = (eaid.CnDeviceDimensionDataFunctionType)Enum.Parse(typeof(eaid.CnDeviceDimensionDataFunctionType), fncText);
					cnddim.Func = (short)func;

					XElement dnElem = GetXElement(cddd, (short)eaid.AttributeID.DiametercwddMm);
					cnddim.DN = short.Parse(dnElem.Value);

					XElement flowRangeElem = GetXElement(cddd, (short)eaid.AttributeID.FlowRangecWdd);
					cnddim.QvMin = CommonUtils.RoundForQpd(float.Parse(GetXElement(flowRangeElem, (short)eaid.AttributeID.QvMincWdd).Value));
					if (fixZeroValues && cnddim.QvMin == 0) // Fix "too low zero temperature error"
					{
						cnddim.QvMin = MinQvValue;
					}
					cnddim.QvMax = CommonUtils.RoundForQpd(float.Parse(GetXElement(flowRangeElem, (short)eaid.AttributeID.QvMaxcWdd).Value));

					XElement pressureRangeElem = GetXElement(cddd, (short)eaid.AttributeID.PressureRangeCwdd);
					cnddim.DpMin = CommonUtils.RoundForQpd(float.Parse(GetXElement(pressureRangeElem, (short)eaid.AttributeID.DpMincWdd).Value));
					if (fixZeroValues && cnddim.DpMin == 0) // Fix "too low zero temperature error"
					{
						cnddim.DpMin = MinDpValue;
					}
					cnddim.DpMax = CommonUtils.RoundForQpd(float.Parse(GetXElement(pressureRangeElem, (short)eaid.AttributeID.DpMaxcWdd).Value));

					isSuccess &= SetAttribute<object>((short)eaid.AttributeID.CoolingWaterDimensionData, cnddim);
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Heating-water version of FillCnDeviceDimensionData, with the same parsing, zero-fix and
		/// storing rules.
		/// </summary>
		protected virtual bool FillHnDeviceDimensionData(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement hddd = GetXElement(parentElem, (short)eaid.AttributeID.HeatingWaterDimensionData);
				if (hddd == null)
				{
					isSuccess = false;
				}
				else
				{
					bool fixZeroValues = !FixZeroDimDataValuesForAllExceptTheseClasses.Contains(this.ClassID);

					HnDeviceDimData hnd = new HnDeviceDimData();

					string fncText = GetXElement(hddd, (short)eaid.AttributeID.FunctionHwdd).Value.ToUpper();
					eaid.HnDeviceDimensionDataFunctionType func = (eaid.HnDeviceDimensionDataFunctionType)Enum.Parse(typeof(eaid.HnDeviceDimensionDataFunctionType), fncText);
					hnd.Func = (short)func;

					XElement dnElem = GetXElement(hddd, (short)eaid.AttributeID.DiameterhwddMm);
					hnd.DN = short.Parse(dnElem.Value);

					XElement flowRangeElem = GetXElement(hddd, (short)eaid.AttributeID.FlowRangehWdd);
					hnd.QvMin = CommonUtils.RoundForQpd(float.Parse(GetXElement(flowRangeElem, (short)eaid.AttributeID.QvMinhWdd).Value));
					if (fixZeroValues && hnd.QvMin == 0) // Fix "too low zero temperature error"
					{
						hnd.QvMin = MinQvValue;
					}
					hnd.QvMax = CommonUtils.RoundForQpd(float.Parse(GetXElement(flowRangeElem, (short)eaid.AttributeID.QvMaxhWdd).Value));

					XElement pressureRangeElem = GetXElement(hddd, (short)eaid.AttributeID.PressureRangeHwdd);
					hnd.DpMin = CommonUtils.RoundForQpd(float.Parse(GetXElement(pressureRangeElem, (short)eaid.AttributeID.DpMinhWdd).Value));
					if (fixZeroValues && hnd.DpMin == 0) // Fix "too low zero temperature error"
					{
						hnd.DpMin = MinDpValue;
					}
					hnd.DpMax = CommonUtils.RoundForQpd(float.Parse(GetXElement(pressureRangeElem, (short)eaid.AttributeID.DpMaxhWdd).Value));

					isSuccess &= SetAttribute<object>((short)eaid.AttributeID.HeatingWaterDimensionData, hnd);
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Builds electrical connection data. connId is the lowest id among all geometry ports that
		/// lies within ConnectIDEC1..ConnectIDEC20, or 0 when none does; phases is parsed as a
		/// short and voltage, power, current and cos phi as rounded floats.
		/// </summary>
		protected bool FillElectConnDimensionData(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement eddd = GetXElement(parentElem, (short)eaid.AttributeID.ElectConnDimData);
				if (eddd == null)
				{
					isSuccess = false;
				}
				else
				{
					QpdElectConnDimData qpdeleccond = new QpdElectConnDimData();
					qpdeleccond.connId = 0;
					CConnectionPortSizes cportSize = GetConnectionPortSizeList().FindAll(x => x.connectionpointID >= (short)ConnectId.ConnectIDEC1 && x.connectionpointID <= (short)ConnectId.ConnectIDEC20)
						.OrderBy(x => x.connectionpointID).FirstOrDefault();
					if (cportSize != null)
					{
						qpdeleccond.connId = cportSize.connectionpointID;
					}
					XElement phases = GetXElement(eddd, (short)eaid.AttributeID.Phases);
					qpdeleccond.phases = short.Parse(phases.Value);

					XElement voltageElem = GetXElement(eddd, (short)eaid.AttributeID.Voltage);
					qpdeleccond.voltage = CommonUtils.RoundForQpd(float.Parse(voltageElem.Value));

					XElement powerElem = GetXElement(eddd, (short)eaid.AttributeID.Power);
					qpdeleccond.power = CommonUtils.RoundForQpd(float.Parse(powerElem.Value));

					XElement currentElem = GetXElement(eddd, (short)eaid.AttributeID.Current);
					qpdeleccond.current = CommonUtils.RoundForQpd(float.Parse(currentElem.Value));

					XElement cosPhiElem = GetXElement(eddd, (short)eaid.AttributeID.CosPhi);
					qpdeleccond.cosPhi = CommonUtils.RoundForQpd(float.Parse(cosPhiElem.Value));

					isSuccess &= SetAttribute<object>((short)eaid.AttributeID.ElectConnDimData, qpdeleccond);
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Fills replacement fields so can get connection port sizes using QModel. 
		/// </summary>
		/// <param name="parentElem"></param>
		/// <returns></returns>
		[Obsolete]
		protected bool FillConnectionPortSizes(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement portSizesElem = GetXElement(parentElem, (short)eaid.AttributeID.ChConnectionPortSizes);
				if (portSizesElem == null)
				{
					isSuccess = false;
				}
				else
				{
					List<XElement> connectionPorts = GetXElements(portSizesElem, (short)eaid.AttributeID.ConnectionPortSize).ToList();
					int cPortCount = connectionPorts.Count;
					CConnectionPortSizes[] cPorts = new CConnectionPortSizes[cPortCount];
					for (int i = 0; i < cPortCount; ++i)
					{
						// Ports are numbered in document order from 301 upward, whatever id the
						// XML carries; a port that fails to parse leaves a null entry and marks
						// the fill as failed.
						var id = (short)(301 + i);
						CConnectionPortSizes cportSizes = ParseConnectionPort(connectionPorts[i], id);
						cPorts[i] = cportSizes;
						isSuccess &= cportSizes != null;
					}
					isSuccess &= SetAttribute<object[]>((short)eaid.AttributeID.ChConnectionPortSizes, cPorts);
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Recomputes the port sizes from the model geometry; any exception from geometry loading
		/// gives false.
		/// </summary>
		protected bool FillConnectionPortSizesUsingQmodel()
		{
			bool result = true;
			try
			{
				this.UpdateConnectionPortSizes();
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Runs only for elements with a QmodelId_2013 value, updating the air dimension-data sizes
		/// and the water DNs from the geometry. The air step counts only when supply-air data is
		/// mandatory, and a failed DN update counts only when cooling or heating data is mandatory.
		/// </summary>
		protected virtual bool FinishFillDimDatasUsingQmodel()
		{
			bool success = true;
			if (this.HasSupportedQmodel())
			{
				success = !MandatoryAttributes.Contains((short)eaid.AttributeID.SupplyAirDimensionData) | this.UpdateAirDeviceDimDataDimensionUsingQmodel();

				try
				{
					this.UpdateDNForDeviceDimData();
				}
				catch (Exception)
				{
					success &= !MandatoryAttributes.Contains((short)eaid.AttributeID.CoolingWaterDimensionData) && !MandatoryAttributes.Contains((short)eaid.AttributeID.HeatingWaterDimensionData);
				}
			}
			return success;
		}

		/// <summary>
		/// Copies the duct size into the supply-air data when every port with id 200–299 has the
		/// same width and height, rounding b and h to whole numbers; two ports of 315×0, for
		/// instance, set d1 315 and d2 0. Returns false when no port is in that range, the sizes
		/// differ, the data is missing, or anything throws.
		/// </summary>
		public bool UpdateAirDeviceDimDataDimensionUsingQmodel()
		{
			bool result = false;
			try
			{
				ProductAttribute sdd = null;
				if (this.TryGetAttribute((short)eaid.AttributeID.SupplyAirDimensionData, out sdd) && sdd.IsValueSet)
				{
					AirDeviceDimData sdda = sdd.GetValue<AirDeviceDimData>();
					List<CConnectionPortSizes> cPorts = this.GetConnectionPortSizeList();
					List<CConnectionPortSizes> ventilationPortSizes = cPorts.FindAll(x => x.connectionpointID > 199 && x.connectionpointID < 300);
					if (ventilationPortSizes.Count > 0 &&
						ventilationPortSizes.TrueForAll(x => x.b.Equals(ventilationPortSizes[0].b) && x.h.Equals(ventilationPortSizes[0].h)))
					{
						sdda.d1 = (short)Math.Round(ventilationPortSizes[0].b);
						sdda.d2 = (short)Math.Round(ventilationPortSizes[0].h);

						result = true;
					}
				}
			}
			catch (Exception)
			{

			}
			return result;
		}

		/// <summary>
		/// True only when QmodelId_2013 exists and holds a value.
		/// </summary>
		internal virtual bool HasSupportedQmodel()
		{
			ProductAttribute qmodelId;
			return TryGetAttribute((short)eaid.AttributeID.QmodelId_2013, out qmodelId) && qmodelId.IsValueSet;
		}

		/// <summary>
		/// Parses connection port sizes.
		/// </summary>
		/// <param name="elem"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		protected CConnectionPortSizes ParseConnectionPort(XElement elem, short id)
		{
			CConnectionPortSizes cPorts = new CConnectionPortSizes();

			try
			{
				cPorts.connectionpointID = id;
				XElement dWidthElem = GetXElement(elem, (short)eaid.AttributeID.PortWidth);
				cPorts.b = CommonUtils.RoundForQpd(float.Parse(dWidthElem.Value));

				XElement hHeightElem = GetXElement(elem, (short)eaid.AttributeID.PortHeigth);
				// A height child gives shape 1; without one the port gets shape 0 and height 0,
				// matching how GetConnectionPortSizes stores shape 0.
				if (hHeightElem != null)
				{
					cPorts.h = CommonUtils.RoundForQpd(float.Parse(hHeightElem.Value));
					cPorts.shape = 1;
				}
				else
				{
					cPorts.h = 0;
					cPorts.shape = 0;
				}
			}
			catch (Exception)
			{
				// A missing width or a parse error returns null, which FillConnectionPortSizes
				// counts as a failure.
				cPorts = null;
			}

			return cPorts;
		}

		/// <summary>
		/// Fills for Actual Pressure Curves or Pressure Curves
		/// </summary>
		/// <param name="parentElem"></param>
		/// <returns></returns>
		protected virtual bool FillADpCurvesOrDpCurves(XElement parentElem)
		{
			XElement sddCurveElem = GetXElement(parentElem, (short)eaid.AttributeID.ADPCurve);
			XElement addCurveElem = GetXElement(parentElem, (short)eaid.AttributeID.DpCurve);

			// Whether each curve element is present decides which fill is required.
			bool mandatoryADPCurve = sddCurveElem != null;
			bool mandatoryDpCurve = addCurveElem != null;

			bool filledADPCurve = false;
			bool filledDPCurve = false;
            
            if (mandatoryADPCurve)
            {
                filledADPCurve = FillADpCurves(parentElem);
            }

            if (mandatoryDpCurve)
            {
                filledDPCurve = FillDpCurve(parentElem);
            }

            // Equal flags mean both curves or neither. With both present the result is false, even
            // though both fills ran; with neither present, only cooling coils whose supply-air
            // function is BO or BI succeed.
            if (mandatoryADPCurve == mandatoryDpCurve)
            {
                // Special case: neither curve exists, the result depends on the supplyAirDimensionData function
                ProductAttribute sdd;
                if (!mandatoryADPCurve && ClassID == cid.CCOOLINGCOILS && TryGetAttribute((short)eaid.AttributeID.SupplyAirDimensionData, out sdd) && sdd.IsValueSet)
                {
                    int fnc = sdd.GetValue<AirDeviceDimData>().Fnc;
                    return fnc == (int)eaid.AirDeviceDimensionDataFunctionType.BO || fnc == (int)eaid.AirDeviceDimensionDataFunctionType.BI;
                }
                else
                {
                    return false;
                }
            }

            if (mandatoryADPCurve)
            {
                return filledADPCurve;
            }
            return filledDPCurve;
		}

		/// <summary>
		/// Parses every ActualPressureCurvePoint into an ADpCurves entry (adjustment a, Dp, Qv),
		/// sorts the entries with SortADpCurves and stores them as an array. A point that fails to
		/// parse is skipped but marks failure, and an empty result also fails; a missing ADPCurve
		/// attribute is added first.
		/// </summary>
		protected bool FillADpCurves(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement sddCurveElem = GetXElement(parentElem, (short)eaid.AttributeID.ADPCurve);

				ProductAttribute curvesAttr;
				bool isSet = this.TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.ADPCurve), out curvesAttr);
				if (!isSet)
				{
					AddAttribute((short)eaid.AttributeID.ADPCurve, typeof(object[]), CommonUtils.GetName(new { ADPCurve = (short)eaid.AttributeID.ADPCurve }), typeof(OverridedMagiQpd.ADpCurves).Name);
					isSet = this.TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.ActualPressureCurvePoint), out curvesAttr); // Bit hacky, but required to add curvePoints
				}

				if (sddCurveElem == null || !isSet || curvesAttr == null)
				{
					isSuccess = false;
				}
				else
				{
					bool fixZeroValues = FixZeroCurveValuesForTheseClasses.Contains(this.ClassID);

					List<OverridedMagiQpd.ADpCurves> curves = new List<OverridedMagiQpd.ADpCurves>();
					IEnumerable<XElement> apCurveChildren = GetXElements(sddCurveElem, (short)eaid.AttributeID.ActualPressureCurvePoint);
					foreach (XElement e in apCurveChildren)
					{
						try
						{
							OverridedMagiQpd.ADpCurves c = new OverridedMagiQpd.ADpCurves();
							c.a = CommonUtils.RoundForQpd(float.Parse(GetXElement(e, (short)eaid.AttributeID.CAdjustment).Value));
							c.Dp = CommonUtils.RoundForQpd(float.Parse(GetXElement(e, (short)eaid.AttributeID.PressureDp).Value));
							if (fixZeroValues && c.Dp == 0) // Fix "too low zero temperature error"
							{
								c.Dp = MinDpValue;
							}
							c.Qv = CommonUtils.RoundForQpd(float.Parse(GetXElement(e, (short)eaid.AttributeID.FlowQv).Value));
							if (fixZeroValues && c.Qv == 0) // Fix "too low zero temperature error"
							{
								c.Qv = MinQvValue;
							}
							curves.Add(c);
						}
						catch (Exception)
						{
							isSuccess = false;
						}
					}

					if (curves.Count > 0)
					{
						SortADpCurves(curves);

						curvesAttr.SetValue<object[]>(curves.ToArray());
					}
					else
					{
						isSuccess = false;
					}
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Orders curves by adjustment a, ties by Qv, then checks direction on the first two: with
		/// C = Dp / Qv^exponent, dp1_q0 &gt; dp1_q1 reduces to C0 &gt; C1. If the first curve does
		/// not have the larger constant, a is sorted descending instead. Example with exponent 2:
		/// Dp 50 at Qv 10 gives C0 0.5 and Dp 20 at Qv 10 gives C1 0.2, so the ascending order
		/// stays.
		/// </summary>
		protected void SortADpCurves(List<OverridedMagiQpd.ADpCurves> adpcs)
		{
			adpcs.Sort((c1, c2) => {
				int comparison = c1.a.CompareTo(c2.a);
				if (comparison == 0)
				{
					comparison = c1.Qv.CompareTo(c2.Qv);
				}
				return comparison;
			});
			if (adpcs != null && adpcs.Count > 1)
			{
				// A positive QpdAirDpExponent on the element replaces the default exponent of 2.
				float ca = DefaultQpdAirDpExponent;
				ProductAttribute expAttr;
				if (this.TryGetAttribute(CommonUtils.GetName(new { QpdAirDpExponent = (short)eaid.AttributeID.QpdAirDpExponent }), out expAttr) &&
						expAttr.IsValueSet && expAttr.GetValue<float>() > 0)
				{
					ca = expAttr.GetValue<float>();
				}

				double constant0 = adpcs[0].Dp / Math.Pow(adpcs[0].Qv, ca);
				double constant1 = adpcs[1].Dp / Math.Pow(adpcs[1].Qv, ca);

				double dp1_q0 = constant0 * Math.Pow(adpcs[1].Qv, ca);
				double dp1_q1 = constant1 * Math.Pow(adpcs[1].Qv, ca);

				if (!(dp1_q0 > dp1_q1))
				{
					adpcs.Sort((c1, c2) =>
					{
						int comparison = c2.a.CompareTo(c1.a);
						if (comparison == 0)
						{
							comparison = c1.Qv.CompareTo(c2.Qv);
						}
						return comparison;
					});
				}
			}
		}

		/// <summary>
		/// Reads one Dp/Qv point into the DpCurve attribute, which must already exist; zero values
		/// are raised only for classes in FixZeroCurveValuesForTheseClasses.
		/// </summary>
		protected bool FillDpCurve(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement addCurveElem = GetXElement(parentElem, (short)eaid.AttributeID.DpCurve);
				if (addCurveElem == null)
				{
					isSuccess = false;
				}
				else
				{
					bool fixZeroValues = FixZeroCurveValuesForTheseClasses.Contains(this.ClassID);

					DpCurve dpc = new DpCurve();
					dpc.Dp = CommonUtils.RoundForQpd(float.Parse(GetXElement(addCurveElem, (short)eaid.AttributeID.PressureDp).Value));
					if (fixZeroValues && dpc.Dp == 0) // Fix "too low zero temperature error"
					{
						dpc.Dp = MinDpValue;
					}
					dpc.Qv = CommonUtils.RoundForQpd(float.Parse(GetXElement(addCurveElem, (short)eaid.AttributeID.FlowQv).Value));
					if (fixZeroValues && dpc.Qv == 0) // Fix "too low zero temperature error"
					{
						dpc.Qv = MinQvValue;
					}

					isSuccess &= SetAttribute<object>((short)eaid.AttributeID.DpCurve, dpc);
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Cn version of FillDpCurve, stored into the existing CnCurve attribute.
		/// </summary>
		protected bool FillCnCurve(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement cnCurveElem = GetXElement(parentElem, (short)eaid.AttributeID.CnCurve);
				if (cnCurveElem == null)
				{
					isSuccess = false;
				}
				else
				{
					bool fixZeroValues = FixZeroCurveValuesForTheseClasses.Contains(this.ClassID);

					CnDpCurve cndpc = new CnDpCurve();
					cndpc.Dp = CommonUtils.RoundForQpd(float.Parse(GetXElement(cnCurveElem, (short)eaid.AttributeID.PressureDp).Value));
					if (fixZeroValues && cndpc.Dp == 0) // Fix "too low zero temperature error"
					{
						cndpc.Dp = MinDpValue;
					}
					cndpc.Qv = CommonUtils.RoundForQpd(float.Parse(GetXElement(cnCurveElem, (short)eaid.AttributeID.FlowQv).Value));
					if (fixZeroValues && cndpc.Qv == 0) // Fix "too low zero temperature error"
					{
						cndpc.Qv = MinQvValue;
					}

					isSuccess &= SetAttribute<object>((short)eaid.AttributeID.CnCurve, cndpc);
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Hn version of FillDpCurve, stored into the existing HnCurve attribute.
		/// </summary>
		protected bool FillHnCurve(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement hnCurveElem = GetXElement(parentElem, (short)eaid.AttributeID.HnCurve);
				if (hnCurveElem == null)
				{
					isSuccess = false;
				}
				else
				{
					bool fixZeroValues = FixZeroCurveValuesForTheseClasses.Contains(this.ClassID);

					HnDpCurve hndpc = new HnDpCurve();
					hndpc.Dp = CommonUtils.RoundForQpd(float.Parse(GetXElement(hnCurveElem, (short)eaid.AttributeID.PressureDp).Value));
					if (fixZeroValues && hndpc.Dp == 0) // Fix "too low zero temperature error"
					{
						hndpc.Dp = MinDpValue;
					}
					hndpc.Qv = CommonUtils.RoundForQpd(float.Parse(GetXElement(hnCurveElem, (short)eaid.AttributeID.FlowQv).Value));
					if (fixZeroValues && hndpc.Qv == 0) // Fix "too low zero temperature error"
					{
						hndpc.Qv = MinQvValue;
					}

					isSuccess &= SetAttribute<object>((short)eaid.AttributeID.HnCurve, hndpc);
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Fills Cooling coil data 
		/// </summary>
		/// <param name="parentElem"></param>
		/// <returns></returns>

		protected bool FillWnCurve(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				// Wn version of FillDpCurve, stored into the existing WnCurve attribute.
				XElement wnCurveElem = GetXElement(parentElem, (short)eaid.AttributeID.WnCurve);
				if (wnCurveElem == null)
				{
					isSuccess = false;
				}
				else
				{
					bool fixZeroValues = FixZeroCurveValuesForTheseClasses.Contains(this.ClassID);

					WnDpCurve wndpc = new WnDpCurve();
					wndpc.Dp = CommonUtils.RoundForQpd(float.Parse(GetXElement(wnCurveElem, (short)eaid.AttributeID.PressureDp).Value));
					if (fixZeroValues && wndpc.Dp == 0) // Fix "too low zero temperature error"
					{
						wndpc.Dp = MinDpValue;
					}
					wndpc.Qv = CommonUtils.RoundForQpd(float.Parse(GetXElement(wnCurveElem, (short)eaid.AttributeID.FlowQv).Value));
					if (fixZeroValues && wndpc.Qv == 0) // Fix "too low zero temperature error"
					{
						wndpc.Qv = MinQvValue;
					}

					isSuccess &= SetAttribute<object>((short)eaid.AttributeID.WnCurve, wndpc);
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Exactly one of the damping and supply-air ADLW elements must be present; both or neither
		/// fail. With damping only, if the first stored ADP curve point has an adjustment a, the
		/// damping becomes a single ADLW entry at that a, otherwise it is stored as plain damping.
		/// ADP curves have to be filled before this call for that conversion to happen.
		/// </summary>
		protected bool FillSoundDamping(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement dlwElem = GetXElement(parentElem, (short)eaid.AttributeID.SoundDamping);
                XElement adlwsElem = GetXElement(parentElem, (short)eaid.AttributeID.SupplyAirADLWs);

				bool isMandatory1 = dlwElem != null;
                bool isMandatory2 = adlwsElem != null;
                isSuccess = isMandatory1 != isMandatory2;

                if (isMandatory1)
				{

					float? a = null;
					ProductAttribute curveA;
					TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.ADPCurve), out curveA);
					if (curveA != null && curveA.IsValueSet)
					{
						OverridedMagiQpd.ADpCurves[] curvePoints = curveA.GetValue<OverridedMagiQpd.ADpCurves[]>();
						if (curvePoints != null && curvePoints.Length > 0)
						{
							a = curvePoints[0].a;
						}
					}

                    if (a != null && !isMandatory2)
					{
						isSuccess &= FillADLWsUsingDLW(parentElem, a.Value);
					}
					else
					{
						isSuccess &= FillDLW(parentElem);
					}
				}

                if (isMandatory2) {
                    isSuccess &= FillADLWs(parentElem);
                }
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Parses the eight band values DeltaLw63 to DeltaLw8000 as bytes; a band that fails
		/// TryParse marks failure while the remaining bands are still read. FixNegativeValuesToZero
		/// runs before the value is stored into the existing SoundDamping attribute.
		/// </summary>
		protected bool FillDLW(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement dLWElem = GetXElement(parentElem, (short)eaid.AttributeID.SoundDamping);
				if (dLWElem == null)
				{
					isSuccess = false;
				}
				else
				{
					CdLw dlw = new CdLw();
					isSuccess &= Byte.TryParse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw63).Value, out dlw.dLw63);
					isSuccess &= Byte.TryParse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw125).Value, out dlw.dLw125);
					isSuccess &= Byte.TryParse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw250).Value, out dlw.dLw250);
					isSuccess &= Byte.TryParse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw500).Value, out dlw.dLw500);
					isSuccess &= Byte.TryParse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw1000).Value, out dlw.dLw1000);
					isSuccess &= Byte.TryParse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw2000).Value, out dlw.dLw2000);
					isSuccess &= Byte.TryParse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw4000).Value, out dlw.dLw4000);
					isSuccess &= Byte.TryParse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw8000).Value, out dlw.dLw8000);
					XElement dLWaElem = GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw_a); // Not used!
					dlw.FixNegativeValuesToZero();
					isSuccess &= SetAttribute<object>((short)eaid.AttributeID.SoundDamping, dlw);
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Builds one CadLw per ADLWs child from its adjustment and eight band values, all parsed
		/// with byte.Parse so one bad value fails the whole fill, then stores them sorted by
		/// adjustment. An empty list fails.
		/// </summary>
		protected bool FillADLWs(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement dlwassBaseElem = GetXElement(parentElem, (short)eaid.AttributeID.SupplyAirADLWs);
				if (dlwassBaseElem == null)
				{
					isSuccess = false;
				}
				else
				{
					List<CadLw> adlws = new List<CadLw>();
					IEnumerable<XElement> adlwElems = GetXElements(dlwassBaseElem, (short)eaid.AttributeID.ADLWs);
					foreach (XElement adlwElem in adlwElems)
					{
						CadLw adlw = new CadLw();
						adlw.a = byte.Parse(GetXElement(adlwElem, (short)eaid.AttributeID.QpdAdjustment).Value);
						adlw.dLw63 = byte.Parse(GetXElement(adlwElem, (short)eaid.AttributeID.DeltaLw63).Value);
						adlw.dLw125 = byte.Parse(GetXElement(adlwElem, (short)eaid.AttributeID.DeltaLw125).Value);
						adlw.dLw250 = byte.Parse(GetXElement(adlwElem, (short)eaid.AttributeID.DeltaLw250).Value);
						adlw.dLw500 = byte.Parse(GetXElement(adlwElem, (short)eaid.AttributeID.DeltaLw500).Value);
						adlw.dLw1000 = byte.Parse(GetXElement(adlwElem, (short)eaid.AttributeID.DeltaLw1000).Value);
						adlw.dLw2000 = byte.Parse(GetXElement(adlwElem, (short)eaid.AttributeID.DeltaLw2000).Value);
						adlw.dLw4000 = byte.Parse(GetXElement(adlwElem, (short)eaid.AttributeID.DeltaLw4000).Value);
						adlw.dLw8000 = byte.Parse(GetXElement(adlwElem, (short)eaid.AttributeID.DeltaLw8000).Value);
						adlw.FixNegativeValuesToZero();
						XElement dLWaElem = GetXElement(adlwElem, (short)eaid.AttributeID.DeltaLw_a); // Not used!
						adlws.Add(adlw);
					}
					if (adlws.Count > 0)
					{
						adlws.Sort((adlw1, adlw2) => adlw1.a.CompareTo(adlw2.a));
						isSuccess &= SetAttribute<object[]>((short)eaid.AttributeID.ADLWs, adlws.ToArray());
					}
					else
					{
						isSuccess = false;
					}
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Turns plain damping into a single ADLW entry at adjustment a, so a product with ADP
		/// curves but no per-adjustment sound data still gets an ADLWs value.
		/// </summary>
		protected bool FillADLWsUsingDLW(XElement parentElem, float a)
		{
			bool isSuccess = true;
			try
			{
				// Lw, Pressure Draw - Different curve
				XElement dLWElem = GetXElement(parentElem, (short)eaid.AttributeID.SoundDamping);

				if (dLWElem == null)
				{
					isSuccess = false;
				}
				else
				{
					List<CadLw> adlws = new List<CadLw>();

					CadLw adlw = new CadLw();
					adlw.a = a;
					adlw.dLw63 = byte.Parse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw63).Value);
					adlw.dLw125 = byte.Parse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw125).Value);
					adlw.dLw250 = byte.Parse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw250).Value);
					adlw.dLw500 = byte.Parse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw500).Value);
					adlw.dLw1000 = byte.Parse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw1000).Value);
					adlw.dLw2000 = byte.Parse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw2000).Value);
					adlw.dLw4000 = byte.Parse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw4000).Value);
					adlw.dLw8000 = byte.Parse(GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw8000).Value);
					adlw.FixNegativeValuesToZero();
					XElement dLWaElem = GetXElement(dLWElem, (short)eaid.AttributeID.DeltaLw_a); // Not used!
					adlws.Add(adlw);

					isSuccess &= SetAttribute<object[]>((short)eaid.AttributeID.ADLWs, adlws.ToArray());
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Parses one qv/dp point, raising zeros to the minimum for every class; a null element, a
		/// missing child or a parse error returns null.
		/// </summary>
		protected OverridedMagiQpd.QvDpPoints ParseQvDpPoint(XElement qvDpPointElem)
		{
			try
			{
				if (qvDpPointElem == null)
				{
					return null;
				}
				XElement qvElem = GetXElement(qvDpPointElem, (short)eaid.AttributeID.PointFlowQv); // qv1, Unit: l/s
				XAttribute unitQv = GetXAttribute(qvElem, (short)eaid.AttributeID.AttributeUnit);
				string unitqv = string.Empty;
				if (unitQv != null)
				{
					unitqv = unitQv.Value;
				}
				float qv = CommonUtils.RoundForQpd(float.Parse(qvElem.Value));
				if (qv == 0) // Fix "too low zero temperature error"
				{
					qv = MinQvValue;
				}

				XElement dpElem = GetXElement(qvDpPointElem, (short)eaid.AttributeID.PointPressureDp); // dp1, Unit: Pa
				XAttribute unitdp = GetXAttribute(dpElem, (short)eaid.AttributeID.AttributeUnit);
				string unitdpStr = string.Empty;
				if (unitdp != null)
				{
					unitdpStr = unitdp.Value;
				}
				float dp = CommonUtils.RoundForQpd(float.Parse(dpElem.Value));
				if (dp == 0) // Fix "too low zero temperature error"
				{
					dp = MinDpValue;
				}

				return new OverridedMagiQpd.QvDpPoints() { Qv = qv, Dp = dp };
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Parses a qv/dp/sound point with fan speed and adjustment. Fan speed is 0 when absent or
		/// unparsable, and sound bands are rounded to whole numbers. Any failure returns null,
		/// including the exception raised when an adjustable point's adjustment cannot be found.
		/// </summary>
		protected OverridedMagiQpd.QvDpLwPointsGeneral ParseQvDpLwPoint(XElement qvDpLwPointElem, bool? isAdjustable = null)
		{
			try
			{
				if (qvDpLwPointElem == null)
				{
					return null;
				}
				XElement qvElem = GetXElement(qvDpLwPointElem, (short)eaid.AttributeID.PointFlowQv); // qv1, Unit: l/s
				XAttribute unitQv = GetXAttribute(qvElem, (short)eaid.AttributeID.AttributeUnit);
				string unitqv = string.Empty;
				if (unitQv != null)
				{
					unitqv = unitQv.Value;
				}
				float qv = CommonUtils.RoundForQpd(float.Parse(qvElem.Value));
				if (qv == 0) // Fix "too low zero temperature error"
				{
					qv = MinQvValue;
				}

				XElement dpElem = GetXElement(qvDpLwPointElem, (short)eaid.AttributeID.PointPressureDp); // dp1, Unit: Pa
				XAttribute unitdp = GetXAttribute(dpElem, (short)eaid.AttributeID.AttributeUnit);
				string unitdpStr = string.Empty;
				if (unitdp != null)
				{
					unitdpStr = unitdp.Value;
				}
				float dp = CommonUtils.RoundForQpd(float.Parse(dpElem.Value));
				if (dp == 0) // Fix "too low zero temperature error"
				{
					dp = MinDpValue;
				}

				XElement fanSpeedElem = GetXElement(qvDpLwPointElem, (short)eaid.AttributeID.FanSpeed); // fs1, Unit: rpm
				long fanSpeed = 0;

				if (fanSpeedElem != null)
				{
					long.TryParse(fanSpeedElem.Value, out fanSpeed);
				}
				long deltaLw63 = (long)Math.Round(double.Parse(GetXElement(qvDpLwPointElem, (short)eaid.AttributeID.DeltaLw63).Value));
				long deltaLw125 = (long)Math.Round(double.Parse(GetXElement(qvDpLwPointElem, (short)eaid.AttributeID.DeltaLw125).Value));
				long deltaLw250 = (long)Math.Round(double.Parse(GetXElement(qvDpLwPointElem, (short)eaid.AttributeID.DeltaLw250).Value));
				long deltaLw500 = (long)Math.Round(double.Parse(GetXElement(qvDpLwPointElem, (short)eaid.AttributeID.DeltaLw500).Value));
				long deltaLw1000 = (long)Math.Round(double.Parse(GetXElement(qvDpLwPointElem, (short)eaid.AttributeID.DeltaLw1000).Value));
				long deltaLw2000 = (long)Math.Round(double.Parse(GetXElement(qvDpLwPointElem, (short)eaid.AttributeID.DeltaLw2000).Value));
				long deltaLw4000 = (long)Math.Round(double.Parse(GetXElement(qvDpLwPointElem, (short)eaid.AttributeID.DeltaLw4000).Value));
				long deltaLw8000 = (long)Math.Round(double.Parse(GetXElement(qvDpLwPointElem, (short)eaid.AttributeID.DeltaLw8000).Value));

				float? adjustment = null;

				// isAdjustable null or true requires an adjustment; false fixes it at 0.
				bool adjustmentRequired = !isAdjustable.HasValue || isAdjustable.Value;
				if (adjustmentRequired)
				{
					XElement adjustmentElem = GetXElement(qvDpLwPointElem, (short)eaid.AttributeID.QpdAdjustment); // a, Unit: N/A

					if (adjustmentElem != null)
					{
						adjustment = CommonUtils.RoundForQpd(float.Parse(adjustmentElem.Value));
					}
					else
					{
						XElement airVolElem = GetXElement(qvDpLwPointElem, (short)eaid.AttributeID.AirVolumeAdjustment);

						if (airVolElem != null)
						{
							XAttribute unita = GetXAttribute(airVolElem, (short)eaid.AttributeID.AttributeUnit);

							adjustment = CommonUtils.RoundForQpd(float.Parse(airVolElem.Value));
						}
					}
				}
				else
				{
					adjustment = 0;
				}

				// Adjustment lookup order: the QpdAdjustment child, then the AirVolumeAdjustment
				// child, then a value computed from qv, dp and the supply-air function, and
				// finally 0 unless isAdjustable was explicitly true.
				if (adjustmentRequired && adjustment == null)
				{
					ProductAttribute sdd;
					if (TryGetAttribute((short)eaid.AttributeID.SupplyAirDimensionData, out sdd))
					{
						var addd = sdd.GetValue<AirDeviceDimData>();
						if (addd != null)
						{
							adjustment = (float)Math.Round(CalculationUtils.GetAdjustmentsForQvDpLwPoints(this, qv, dp, eaid.IsTotal(addd.Fnc)));
						}
					}

					if (adjustment == null)
					{
						if (isAdjustable != null && (bool)isAdjustable)
						{
							throw new NullReferenceException("Adjustment nor fan speed element was not found. Also failed to calculate the adjustment value.");
						}
						else
						{
							adjustment = 0;
						}
					}
				}

				return new OverridedMagiQpd.QvDpLwPointsGeneral((float)adjustment, fanSpeed, qv, dp, deltaLw63, deltaLw125, deltaLw250, deltaLw500, deltaLw1000, deltaLw2000, deltaLw4000, deltaLw8000);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Refits measured points to Dp = C·Qv^exponent for each distinct FanSpeedAsFloat: the
		/// group's C comes from CalculateConstant, each point's Qv is recomputed from its Dp, and
		/// the curve whose a equals that fan speed gets its Qv the same way. Example: C 0.5,
		/// exponent 2 and Dp 50 give Qv 10. Fails when some fan speed has no matching curve;
		/// addExtraSoundPoints appends extrapolated low and high sound points per group.
		/// </summary>
		protected static bool FixQvDpLwPointsAndADpCurves(List<OverridedMagiQpd.ADpCurves> curves, List<OverridedMagiQpd.QvDpLwPointsGeneral> points, float exponent, bool addExtraSoundPoints = false)
		{
			bool result = curves != null && points != null && curves.Count > 0 && points.Count > 0 && exponent > 0;
			if (result)
			{
				try
				{
					List<OverridedMagiQpd.QvDpLwPointsGeneral> curvePoints = new List<OverridedMagiQpd.QvDpLwPointsGeneral>();

					float[] distinctAdjustments = points.ConvertAll(p => p.FanSpeedAsFloat).Distinct().ToArray();
					for (int i = 0; i < distinctAdjustments.Length; ++i)
					{
						float adjustment = distinctAdjustments[i];

						curvePoints.Clear();
						curvePoints.AddRange(points.Where(p => p.FanSpeedAsFloat == adjustment));

						float constant = CalculateConstant(curvePoints, exponent);

						foreach (OverridedMagiQpd.QvDpLwPointsGeneral p in curvePoints)
						{
							p.QvAsFloat = (float)Math.Pow(p.DpAsFloat / constant, 1 / exponent);
						}

						OverridedMagiQpd.ADpCurves curve = curves.FirstOrDefault(c => c.a == adjustment);
						result = curve != null;
						if (!result)
						{
							break;
						}
						curve.Qv = (float)Math.Pow(curve.Dp / constant, 1 / exponent);

						if (addExtraSoundPoints)
						{
							// Min sound point
							OverridedMagiQpd.QvDpLwPointsGeneral newMinPoint = GetNewMinPoint(constant, exponent, curvePoints);
							if (newMinPoint != null)
							{
								points.Add(newMinPoint);
							}

							// Max sound point
							OverridedMagiQpd.QvDpLwPointsGeneral newMaxPoint = GetNewMaxPoint(constant, exponent, curvePoints);
							points.Add(newMaxPoint);
						}
					}
				}
				catch (Exception)
				{
					result = false;
				}

				if (addExtraSoundPoints)
				{
					// Sort points
					points = points.OrderBy(x => x.FanSpeedAsFloat).ThenBy(x => x.QvAsFloat).ToList();
				}
			}
			return result;
		}

		[Obsolete]
		float CalculateConstant(float adjustment, float exponent)
		{
			ProductAttribute curveA;
			this.TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.ADPCurve), out curveA);
			if (curveA != null)
			{
				OverridedMagiQpd.ADpCurves curve = curveA.GetValue<OverridedMagiQpd.ADpCurves[]>()?.ToList().FirstOrDefault(c => c.a > adjustment - 0.1f && c.a < adjustment + 0.1f);

				if (curve != null)
				{
					return (float)(curve.Dp / Math.Pow(curve.Qv, exponent));
				}
			}
			return 0;
		}

		/// <summary>
		/// Geometric mean of Dp / Qv^exponent over the points, computed through base-10 logs. With
		/// exponent 2, points (Qv 10, Dp 100) and (Qv 20, Dp 100) give ratios 1 and 0.25, a mean
		/// log of -0.301 and a constant of 0.5. An empty list gives NaN from 0/0.
		/// </summary>
		private static float CalculateConstant(List<OverridedMagiQpd.QvDpLwPointsGeneral> points, float exponent)
		{
			double logSum = 0;
			foreach (OverridedMagiQpd.QvDpLwPointsGeneral p in points)
			{
				logSum += Math.Log10(p.DpAsFloat / Math.Pow(p.QvAsFloat, exponent));
			}

			return (float)Math.Pow(10, logSum / points.Count);
		}

		/// <summary>
		/// Extrapolates one sound point below the smallest flow. Starting from 0, qv moves halfway
		/// toward the minimum flow on each pass (1/2, 3/4, 7/8 of it), Dp follows the curve, and
		/// every band drops by 60·log10(minQv/qv) dB until no band is negative (63 and 8000) or
		/// non-positive (the rest), or 100 passes are done. Example: minQv 10 with Lw125 15 gives
		/// qv 5 and a drop of 18.06, then qv 7.5 and a drop of 7.50, leaving 7.50.
		/// </summary>
		protected static OverridedMagiQpd.QvDpLwPointsGeneral GetNewMinPoint(float constant, float exponent, List<OverridedMagiQpd.QvDpLwPointsGeneral> curvePoints)
		{
			if (curvePoints == null || curvePoints.Count == 0)
			{
				throw new ArgumentException("Invalid curve points. The curve needs to have at least one point");
			}

			// Get point with the smallest flow
			OverridedMagiQpd.QvDpLwPointsGeneral minQvPoint = curvePoints.First(p => p.QvAsFloat == curvePoints.Min(p2 => p2.QvAsFloat));

			// Get a point closest to the original point
			int iterations = 0;
			float qv = 0;

			var newSoundValuePoint = minQvPoint.Clone();
			double dB;
			do
			{
				++iterations;
				qv = (qv + minQvPoint.QvAsFloat) / 2;
				newSoundValuePoint.QvAsFloat = qv;
				newSoundValuePoint.DpAsFloat = (float)(constant * Math.Pow(newSoundValuePoint.QvAsFloat, exponent));

				// Sound level calculation
				dB = 60 * Math.Log10(minQvPoint.QvAsFloat / newSoundValuePoint.QvAsFloat);
				newSoundValuePoint.Lw63 = (minQvPoint.Lw63AsLong - dB).ToString();
				newSoundValuePoint.Lw125 = (minQvPoint.Lw125AsLong - dB).ToString();
				newSoundValuePoint.Lw250 = (minQvPoint.Lw250AsLong - dB).ToString();
				newSoundValuePoint.Lw500 = (minQvPoint.Lw500AsLong - dB).ToString();
				newSoundValuePoint.Lw1000 = (minQvPoint.Lw1000AsLong - dB).ToString();
				newSoundValuePoint.Lw2000 = (minQvPoint.Lw2000AsLong - dB).ToString();
				newSoundValuePoint.Lw4000 = (minQvPoint.Lw4000AsLong - dB).ToString();
				newSoundValuePoint.Lw8000 = (minQvPoint.Lw8000AsLong - dB).ToString();
			}
			while (iterations < 100 && dB > 0 && (newSoundValuePoint.Lw63AsLong < 0 ||
				newSoundValuePoint.Lw125AsLong <= 0 || newSoundValuePoint.Lw250AsLong <= 0 || newSoundValuePoint.Lw500AsLong <= 0 ||
				newSoundValuePoint.Lw1000AsLong <= 0 || newSoundValuePoint.Lw2000AsLong <= 0 || newSoundValuePoint.Lw4000AsLong <= 0 || newSoundValuePoint.Lw8000AsLong < 0));

			// A point within 0.1 of the minimum flow adds nothing, so null is returned and the
			// caller skips it.
			if (minQvPoint.QvAsFloat - newSoundValuePoint.QvAsFloat < 0.1f)
			{
				return null;
			}

			return newSoundValuePoint;
		}

		/// <summary>
		/// Extrapolates one sound point above the largest flow: qv is multiplied by 1 + 1/log10(10
		/// + qv), Dp follows the curve, and every band rises by 60·log10(ratio) dB. Example: qv 90
		/// gives ratio 1.5, a new qv of 135 and a rise of about 10.57 dB; larger flows get smaller
		/// ratios.
		/// </summary>
		protected static OverridedMagiQpd.QvDpLwPointsGeneral GetNewMaxPoint(float constant, float exponent, List<OverridedMagiQpd.QvDpLwPointsGeneral> curvePoints)
		{
			if (curvePoints == null || curvePoints.Count == 0)
			{
				throw new ArgumentException("Invalid curve points. The curve needs to have at least one point");
			}

			// Get point with the biggest flow
			OverridedMagiQpd.QvDpLwPointsGeneral maxQvPoint = curvePoints.First(p => p.QvAsFloat == curvePoints.Max(p2 => p2.QvAsFloat));

			// One sound level point is added to the graph, this should not be shown on QPD UI etc.
			// Soundinfo values are decreased with the same ratio as qv values increase. This ensures that the value is not too high.
			OverridedMagiQpd.QvDpLwPointsGeneral newSoundValuePoint = maxQvPoint.Clone();

			// New qv is 0-10% bigger (the increment is biggest with small points and very small with big numbers)
			float ratio = 1 + (10 / (float)Math.Log10(10 + newSoundValuePoint.QvAsFloat)) / 10;
			newSoundValuePoint.QvAsFloat *= ratio;
			newSoundValuePoint.DpAsFloat = (float)(constant * Math.Pow(newSoundValuePoint.QvAsFloat, exponent));

			// Sound level calculation
			double dB = 60 * Math.Log10(newSoundValuePoint.QvAsFloat / maxQvPoint.QvAsFloat);
			newSoundValuePoint.Lw63 = (newSoundValuePoint.Lw63AsLong + dB).ToString();
			newSoundValuePoint.Lw125 = (newSoundValuePoint.Lw125AsLong + dB).ToString();
			newSoundValuePoint.Lw250 = (newSoundValuePoint.Lw250AsLong + dB).ToString();
			newSoundValuePoint.Lw500 = (newSoundValuePoint.Lw500AsLong + dB).ToString();
			newSoundValuePoint.Lw1000 = (newSoundValuePoint.Lw1000AsLong + dB).ToString();
			newSoundValuePoint.Lw2000 = (newSoundValuePoint.Lw2000AsLong + dB).ToString();
			newSoundValuePoint.Lw4000 = (newSoundValuePoint.Lw4000AsLong + dB).ToString();
			newSoundValuePoint.Lw8000 = (newSoundValuePoint.Lw8000AsLong + dB).ToString();

			return newSoundValuePoint;
		}


		/// <summary>
		/// Applies the per-point floor to every point; a null list throws ArgumentNullException.
		/// </summary>
		protected static void EnsureSoundLevelsAreAboveMinimum(List<OverridedMagiQpd.QvDpLwPointsGeneral> points)
		{
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}
			foreach (OverridedMagiQpd.QvDpLwPointsGeneral p in points)
			{
				EnsureSoundLevelsAreAboveMinimum(p);
			}
		}

		/// <summary>
		/// Raises sound levels in place: bands 63 and 8000 to at least 0, the six bands between to
		/// at least 1, so an Lw125 of -3 becomes 1.
		/// </summary>
		protected static OverridedMagiQpd.QvDpLwPointsGeneral EnsureSoundLevelsAreAboveMinimum(OverridedMagiQpd.QvDpLwPointsGeneral point)
		{
			if (point == null)
			{
				throw new ArgumentNullException("point");
			}

			if (point.Lw63AsLong < 0)
			{
				point.Lw63 = "0";
			}
			if (point.Lw125AsLong < 1)
			{
				point.Lw125 = "1";
			}
			if (point.Lw250AsLong < 1)
			{
				point.Lw250 = "1";
			}
			if (point.Lw500AsLong < 1)
			{
				point.Lw500 = "1";
			}
			if (point.Lw1000AsLong < 1)
			{
				point.Lw1000 = "1";
			}
			if (point.Lw2000AsLong < 1)
			{
				point.Lw2000 = "1";
			}
			if (point.Lw4000AsLong < 1)
			{
				point.Lw4000 = "1";
			}
			if (point.Lw8000AsLong < 0)
			{
				point.Lw8000 = "0";
			}

			return point;
		}

		/// <summary>
		/// Dictionary form of this element's QmodelParams attribute, or null when the attribute is
		/// missing or unset.
		/// </summary>
		public Dictionary<string, string> GetQmodelParamsDictionary()
		{
			ProductAttribute paramsAttr;
			TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.QmodelParams), out paramsAttr);
			if(paramsAttr != null && paramsAttr.IsValueSet)
			{
				return GetQmodelParamsDictionary(paramsAttr.GetValue<string>());
			}
			return null;
		}

		/// <summary>
		/// Generates qmodel params to dictionary where param id is the key.
		/// Duplicates of parameter ids are not allowed.
		/// </summary>
		/// <param name="qModelParams"></param>
		/// <returns></returns>
		public Dictionary<string, string> GetQmodelParamsDictionary(string qModelParams)
		{
			Dictionary<string, string> qmpDict = new Dictionary<string, string>();
			// Strings shorter than three characters give an empty dictionary. One trailing ';' is
			// dropped, keys are trimmed and upper-cased, values trimmed, and entries without
			// exactly one '=' are skipped, so ' d = 200;h=300;' gives D=200 and H=300. A key
			// repeated after upper-casing makes Add throw ArgumentException.
			if (string.IsNullOrEmpty(qModelParams) == false && qModelParams.Length >= 3)
			{
				if (qModelParams[qModelParams.Length - 1] == ';')
				{
					qModelParams = qModelParams.Substring(0, qModelParams.Length - 1); // Exclude last ';'
				}

				string[] qmps = qModelParams.Split(';');
				foreach (string qmp in qmps)
				{
					string[] qp = qmp.Split('=');
					if (qp.Length == 2)
					{
						qmpDict.Add(qp[0].Trim().ToUpper(), qp[1].Trim());
					}
				}
			}
			return qmpDict;
		}

		/// <summary>
		/// Stores the model-id text into QmodelId_2013 when its requirement attribute is absent or
		/// at least V201306, otherwise into QmodelId_2006, adding the attribute when needed. An
		/// unparsable requirement marks failure and, as int.TryParse sets it to 0, compares 0 with
		/// that threshold.
		/// </summary>
		protected bool FillQmodelID(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				if (parentElem == null)
				{
					isSuccess = false;
				}
				else
				{
					XElement qmodel_idElem = GetXElement(parentElem, (short)eaid.AttributeID.QmodelId_2013);
					if (qmodel_idElem == null) // Temp solution...
					{
						qmodel_idElem = GetXElement(parentElem, (short)eaid.AttributeID.QmodelId_2006);
					}
					if (qmodel_idElem != null)
					{
						int aidRequirementValue = (int)eaid.QmodelVersionRequirement.V201306;
						int valueRequirement = aidRequirementValue;
						XAttribute requirementAttr = GetXAttribute(qmodel_idElem, (short)eaid.AttributeID.QmodelRequirement);
						if (requirementAttr != null && !int.TryParse(requirementAttr.Value, out valueRequirement))
						{
							isSuccess = false;
						}
						if (valueRequirement >= aidRequirementValue)
						{
							ProductAttribute qmodelId;
							if (!TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.QmodelId_2013), out qmodelId))
							{
								AddAttribute((short)eaid.AttributeID.QmodelId_2013, typeof(string), CommonUtils.GetName(new { QmodelId_2013 = (short)eaid.AttributeID.QmodelId_2013 }), string.Empty);
								TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.QmodelId_2013), out qmodelId);
							}
							qmodelId.SetValue(qmodel_idElem.Value);
						}
						else
						{
							ProductAttribute qmodelId2006;
							if (!TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.QmodelId_2006), out qmodelId2006))
							{
								AddAttribute((short)eaid.AttributeID.QmodelId_2006, typeof(string), CommonUtils.GetName(new { QmodelId_2006 = (short)eaid.AttributeID.QmodelId_2006 }), string.Empty);
								TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.QmodelId_2006), out qmodelId2006);
							}
							qmodelId2006.SetValue(qmodel_idElem.Value);
						}
					}
					else
					{
						isSuccess = false;
					}
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Normalises the qmodel_params text: parsed into a dictionary, cleaned by FixQmodelParams,
		/// rebuilt as upper-case KEY=value pairs joined by ';', and stored. Each pair is also
		/// appended to Dimensions, which is created when null but not cleared first. Example:
		/// 'd=200;CAT=1;h=300;' becomes 'D=200;H=300'.
		/// </summary>
		protected bool FillQmodelParams(XElement parentElem)
		{
			bool isSuccess = true;
			try
			{
				XElement qmodelParams = GetXElement(parentElem, (short)eaid.AttributeID.QmodelParams);

				if (qmodelParams != null)
				{
					string qmodelParamsStr = qmodelParams.Value;

					if (!string.IsNullOrEmpty(qmodelParamsStr))
					{
						Dictionary<string, string> qmodelParamsDictionary = GetQmodelParamsDictionary(qmodelParamsStr);
						isSuccess = FixQmodelParams(ref qmodelParamsDictionary);
						qmodelParamsStr = string.Empty;
						bool first = true;
						foreach (var qp in qmodelParamsDictionary)
						{
							if (first)
							{
								first = false;
							}
							else
							{
								qmodelParamsStr += ";";
							}
							qmodelParamsStr += string.Format("{0}={1}", qp.Key, qp.Value);

							if (Dimensions == null)
							{
								Dimensions = new List<Dimension>();
							}

							Dimensions.Add(new Dimension() { Name = qp.Key, Value = qp.Value });
						}
						isSuccess &= SetOrAddAttribute((short)eaid.AttributeID.QmodelParams, qmodelParamsStr);
					}
				}
			}
			catch (Exception)
			{
				isSuccess = false;
			}
			return isSuccess;
		}

		/// <summary>
		/// Removes the parameters listed below from the dictionary; in the base class that list
		/// holds only CAT, and the result is false only when a removal fails.
		/// </summary>
		protected virtual bool FixQmodelParams(ref Dictionary<string, string> qmodelParamsDictionary)
		{
			bool isSuccess = true;

			string[] removeParams = {
				"CAT", // Is the type a variant of exhaust air terminal. Always influences only type -> not needed
			};
			foreach (string r in removeParams)
			{
				if (qmodelParamsDictionary.ContainsKey(r))
				{
					isSuccess &= qmodelParamsDictionary.Remove(r);
				}
			}

			return isSuccess;
		}

		/// <summary>
		/// Checks class id, class name and id when they are mandatory, then every other mandatory
		/// attribute not in MandatoryAttributesWithSpecialValidation: it must have a name, exist,
		/// hold a non-null value and, for a generic attribute type, cast to a non-empty
		/// IEnumerable&lt;object&gt;. The first failure returns false.
		/// </summary>
		public virtual bool Validate()
		{
			if (MandatoryAttributes.Contains((short)eaid.AttributeID.ClassID) && ClassID <= 0)
			{
				return false;
			}

			if (MandatoryAttributes.Contains((short)eaid.AttributeID.ClassName) && string.IsNullOrEmpty(ClassName))
			{
				return false;
			}

			if (MandatoryAttributes.Contains((short)eaid.AttributeID.ID) && string.IsNullOrEmpty(ID))
			{
				return false;
			}
			foreach (short key in MandatoryAttributes.Where(ma => !MandatoryAttributesWithSpecialValidation.Exists(ma2 => ma == ma2)))
			{
				ProductAttribute attr = null;
				string attributeName = eaid.GetMCName(key);
				if (string.IsNullOrEmpty(attributeName))
				{
					return false;
				}
				this.TryGetAttribute(attributeName, out attr);

				if (attr == null)
				{
					return false;
				}
				object val = attr.GetValue<object>();
				if (val == null)
				{
					return false;
				}
				if (attr.Type.IsGenericType)
				{
					IEnumerable<object> enumerable = (val as IEnumerable<object>);
					if (enumerable == null || enumerable.Count() == 0)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// True when the 2006 or the 2013 model id holds a value of 1 to 29 characters that matches
		/// the pattern; any exception gives false.
		/// </summary>
		public bool ValidateQmodelID()
		{
			bool result = true;
			try
			{
				ProductAttribute qmodelId_2006;
				this.TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.QmodelId_2006), out qmodelId_2006);
				ProductAttribute qmodelId_2013;
				this.TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.QmodelId_2013), out qmodelId_2013);

				string pattern = @"[0-9A-Z_]*";

				bool result2006 = qmodelId_2006 != null && qmodelId_2006.IsValueSet && Regex.IsMatch(qmodelId_2006.GetValue<string>(), pattern);
				bool result2013 = qmodelId_2013 != null && qmodelId_2013.IsValueSet && Regex.IsMatch(qmodelId_2013.GetValue<string>(), pattern);
				if (result2006)
				{
					string value = qmodelId_2006.GetValue<string>();
					result2006 &= value.Length > 0 && value.Length < 30 && Regex.IsMatch(value, pattern);
				}
				if (result2013)
				{
					string value = qmodelId_2013.GetValue<string>();
					result2013 &= value.Length > 0 && value.Length < 30 && Regex.IsMatch(value, pattern);
				}
				result &= result2006 || result2013;
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Requires a non-empty English description, the DescLargeText entry, and non-empty texts
		/// for every entry whose LanguageCodeShort is mandatory.
		/// </summary>
		public bool ValidateDescriptions()
		{
			bool result = true;

			try
			{
				LocalizedDescription englishDescription = this.LocalizedDescriptions.FirstOrDefault(ld => ld.LanguageCodeShort == (short)eaid.AttributeID.DescLargeText);
				result &= (englishDescription != null) && !string.IsNullOrEmpty(englishDescription.Description);

				foreach (LocalizedDescription localizedDescription in this.LocalizedDescriptions)
				{
					result &= !MandatoryAttributes.Contains(localizedDescription.LanguageCodeShort) || !string.IsNullOrEmpty(localizedDescription.Description);
				}
			}
			catch (Exception)
			{
				result = false;
			}

			return result;
		}

		#endregion

		#region Standard sizes

		/// <summary>
		/// Ascending standard diameters; GetClosestStandard depends on that order.
		/// </summary>
		public static int[] DuctStandardSizesCircular
		{
			get
			{
				if (ductStandardSizesCircular == null)
				{
					ductStandardSizesCircular = new int[]
					{
						100,
						125,
						160,
						200,
						250,
						315,
						400,
						500,
						630,
						800,
						1000,
						1250
					};
				}

				return ductStandardSizesCircular;
			}
		}

		/// <summary>
		/// Rows are width/height pairs sorted by width and, within each width, by height; no height
		/// exceeds its width.
		/// </summary>
		protected static int[,] DuctStandardSizesRectangular
		{
			get
			{
				if (ductStandardSizesRectangular == null)
				{
					ductStandardSizesRectangular = new int[,]
					{
{200, 100},
{200, 150},
{200, 200},
{250, 100},
{250, 150},
{250, 200},
{250, 250},
{300, 100},
{300, 150},
{300, 200},
{300, 250},
{300, 300},
{400, 100},
{400, 150},
{400, 200},
{400, 250},
{400, 300},
{400, 400},
{500, 150},
{500, 200},
{500, 250},
{500, 300},
{500, 400},
{500, 500},
{600, 150},
{600, 200},
{600, 250},
{600, 300},
{600, 400},
{600, 500},
{600, 600},
{800, 200},
{800, 250},
{800, 300},
{800, 400},
{800, 500},
{800, 600},
{800, 800},
{1000, 250},
{1000, 300},
{1000, 400},
{1000, 500},
{1000, 600},
{1000, 800},
{1000, 1000},
{1200, 300},
{1200, 400},
{1200, 500},
{1200, 600},
{1200, 800},
{1200, 1000},
{1200, 1200},
{1400, 400},
{1400, 500},
{1400, 600},
{1400, 800},
{1400, 1000},
{1400, 1200},
{1600, 400},
{1600, 500},
{1600, 600},
{1600, 800},
{1600, 1000},
{1600, 1200},
{1800, 500},
{1800, 600},
{1800, 800},
{1800, 1000},
{1800, 1200},
{2000, 500},
{2000, 600},
{2000, 800},
{2000, 1000},
{2000, 1200},
					};
				}

				return ductStandardSizesRectangular;
			}
		}

		/// <summary>
		/// Snaps a diameter to the nearest standard circular size.
		/// </summary>
		public static int GetClosestStandardCircular(int value)
		{
			return GetClosestStandard(value, DuctStandardSizesCircular);
		}

		/// <summary>
		/// Returns the nearest value of an ascending array, clamped to its ends; a tie goes to the
		/// larger value. With the circular sizes, 140 lies 15 from 125 and 20 from 160 and gives
		/// 125; 225 is 25 from both 200 and 250 and gives 250; 50 gives 100 and 2000 gives 1250. An
		/// empty array throws.
		/// </summary>
		private static int GetClosestStandard(int value, int[] standards)
		{
			int smaller = 0;
			for (; smaller < standards.Length && value > standards[smaller]; ++smaller)
			{ }

			if (smaller == 0) { return standards[0]; }
			if (smaller == standards.Length) { return standards[standards.Length - 1]; }
			if (standards[smaller] == value) { return value; }

			return (value - standards[smaller - 1] < standards[smaller] - value) ? standards[smaller - 1] : standards[smaller];
		}

		/// <summary>
		/// Snaps the width to the nearest standard width, then the height to the nearest height
		/// listed for that width. Example: 450×220 gives width 500 (a tie, so the larger wins) and,
		/// from heights 150 to 500, height 200.
		/// </summary>
		public static int[] GetClosestStandardRectangular(int width, int height)
		{
			int dCount = DuctStandardSizesRectangular.GetLength(0);
			int[] widths = new int[dCount];
			for (int i = 0; i < dCount; ++i)
			{ widths[i] = DuctStandardSizesRectangular[i, 0]; }

			int aClosest = GetClosestStandard(width, widths);

			List<int> heights = new List<int>();
			for (int i = 0; i < dCount; ++i)
			{
				if (DuctStandardSizesRectangular[i, 0] == aClosest) // Same width -> useable in the selection of height
				{ heights.Add(DuctStandardSizesRectangular[i, 1]); }
			}
			int bClosest = GetClosestStandard(height, heights.ToArray());

			return new int[] { aClosest, bClosest };
		}
		#endregion

		#region Custom operations
		/// <summary>
		/// Reads the custom attribute as a list of operation names separated by ';' or ',' and
		/// parsed case-insensitively; a name that fails to parse is stored as Unknown. Returns null
		/// for a null element or a missing attribute.
		/// </summary>
		public eaid.CustomOperation[] GetCustomOperations(XElement parent)
		{
			if (parent == null)
			{
				return null;
			}

			bool successful = true;
			XAttribute attr = GetXAttribute(parent, (short)eaid.AttributeID.CustomAttribute);
			string[] opertionsStr = attr?.Value?.Split(';', ',');

			if (opertionsStr != null && opertionsStr.Length > 0)
			{
				eaid.CustomOperation[] ops = new eaid.CustomOperation[opertionsStr.Length];
				for (int i = 0; i < ops.Length; ++i)
				{
					eaid.CustomOperation op;
					if (successful &= Enum.TryParse(opertionsStr[i], true, out op))
					{
						ops[i] = op;
					}
					else
					{
						ops[i] = eaid.CustomOperation.Unknown;
					}
				}
				return ops;
			}
			return null;
		}

		#endregion

		#region Comparisons

		/// <summary>
		/// Compares this element's version with the Version attribute of other, which must have
		/// that attribute.
		/// </summary>
		public bool IsNewerThan(BaseElement other)
		{
			if (other == null)
			{
				throw new NullReferenceException("other is null.");
			}

			ProductAttribute versionID = null;
			other.TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.Version), out versionID);

			string thisVersionStr = versionID.GetValue<string>();
			try
			{
				return IsNewerThan(thisVersionStr);
			}
			catch (FormatException fe)
			{
				throw fe;
			}
			catch (NullReferenceException ne)
			{
				throw ne;
			}
		}

		/// <summary>
		/// Parses otherVersionStr.
		/// Use if the BaseElement does not have MC7 path: BaseElement itself and the other identifier are straight compared.
		/// </summary>
		/// <param name="otherVersionStr"></param>
		/// <returns></returns>
		public bool IsNewerThan(string otherVersionStr)
		{
			ProductAttribute versionID = null;
			this.TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.Version), out versionID);

			string thisVersionStr = versionID.GetValue<string>();
			// Empty handling: only this version being set returns true, while a missing version on
			// this element throws NullReferenceException whatever the other string holds.
			if (string.IsNullOrEmpty(thisVersionStr) || string.IsNullOrEmpty(otherVersionStr))
			{
				if (!string.IsNullOrEmpty(thisVersionStr))
				{
					return true;
				}
				throw new NullReferenceException("BaseElement is missing VersionID.");
			}
			/* Date (default) */
			try
			{
				bool isDateTime;
				DateTime d1 = DateTime.MinValue, d2 = DateTime.MinValue;
				try
				{
					d1 = ParseDateTime(thisVersionStr);
					d2 = ParseDateTime(otherVersionStr);
					isDateTime = true;
				}
				catch (Exception)
				{
					isDateTime = false;
				}
				// Dates decide when both strings parse with ParseDateTime and lie strictly between
				// 2000-01-01 and now; 20140110120000 against 2014-01-09, for instance, is newer.
				// Dates outside that window and strings that are not dates fall through to the
				// version comparison.
				if (isDateTime)
				{
					DateTime minDateTime = new DateTime(2000, 1, 1);
					DateTime maxDateTime = DateTime.Now;
					maxDateTime.AddDays(1);
					if (DateTime.Compare(minDateTime, d1) < 0 && DateTime.Compare(maxDateTime, d1) > 0 &&
											DateTime.Compare(minDateTime, d2) < 0 && DateTime.Compare(maxDateTime, d2) > 0)
					{ // Must be within a reasonable range
						return DateTime.Compare(d1, d2) > 0;
					}
				}
			}
			catch (FormatException fe)
			{
				throw fe;
			}

			/* Version (old) */
			try
			{
				// Both strings must parse with ParseVersion, else FormatException propagates;
				// System.Version compares numerically, so 1.10 is newer than 1.9.
				Version v1 = ParseVersion(thisVersionStr);
				Version v2 = ParseVersion(otherVersionStr);
				return v1.CompareTo(v2) > 0;
			}
			catch (FormatException fe)
			{
				throw fe;
			}
		}

		/// <summary>
		/// Only formats whose length equals the input are tried: 14 characters for yyyyMMddHHmmss,
		/// 10 for yyyy-MM-dd, 19 for yyyy-MM-dd HH:mm:ss. The text is read as UTC and returned in
		/// local time, and anything else throws FormatException.
		/// </summary>
		public static DateTime ParseDateTime(string timeStr)
		{
			var formats = new[] {
				"yyyyMMddHHmmss", // MC3 Standard, C4
				"yyyy-MM-dd", // MC4 older than 10th January 2014
				@"yyyy-MM-dd HH:mm:ss" // C6
			};

			DateTime d = DateTime.MinValue;
			bool success = false;
			foreach (string format in formats.Where(p => p.Length == timeStr.Length))
			{
				success = DateTime.TryParseExact(timeStr, format, null, DateTimeStyles.AssumeUniversal, out d);
				if (success)
				{
					break;
				}
			}

			if (!success)
			{
				throw new FormatException("Unrecognized format: " + timeStr);
			}
			return d;
		}

		/// <summary>
		/// Converts a version string to System.Version. One kind of separator among , ; / - space |
		/// becomes '.', but a string that already contains '.' plus one of these, or two different
		/// ones, throws. Trailing dots are dropped; any other non-digit, a leading dot or '..'
		/// throws. Dotted text goes to new Version, which needs two to four parts.
		/// </summary>
		public static Version ParseVersion(string versionStr)
		{
			if (string.IsNullOrEmpty(versionStr))
			{
				throw new FormatException("Version is is null or empty.");
			}

			foreach (char c in new char[] { ',', ';', '/', '-', ' ', '|' }) // Standard separators
			{
				if (versionStr.Contains(c))
				{
					if (!versionStr.Contains('.'))
					{
						versionStr = versionStr.Replace(c, '.');
					}
					else
					{
						// Incorrect format detected
						throw new FormatException("Version is unrecognizable format.");
					}
				}
			}

			while (versionStr[versionStr.Length - 1] == '.')
			{
				versionStr = versionStr.Remove(versionStr.Length - 1);
			}

			string extractVersion = versionStr;
			char[] allowedDigits = { '.', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
			for (int i = 0; i < extractVersion.Length; ++i)
			{
				if (!allowedDigits.Contains(extractVersion[i]))
				{
					extractVersion = extractVersion.Remove(i, 1);
					i--;
				}
			}

			// If the format is incorrect, the excepted and extracted strings not match
			if (versionStr != extractVersion || string.IsNullOrEmpty(versionStr) || // File version was empty or other data found
				versionStr[0] == '.' || versionStr.Contains("..")) // Preceding '.' and '..' not allowed
			{
				throw new FormatException("Version is unrecognizable format.");
			}

			if (versionStr.Contains('.')) // It should be in one of the following forms:
			{
				int separatorCount = versionStr.Count(c => c == '.');
				if (separatorCount >= 0 && separatorCount <= 3)
				{
					// 1-4 digits separated by '.'
					return new Version(versionStr);
				}

				throw new FormatException("Version is unrecognizable format.");
			}
			{
				/* This part of codes will be executed if the version is hard-let version (MC3 standard) */
				// Versions (MC3 default)
				// Pattern: yyyymmnn
				// Explanation: Numbers starting from 1 until 0, 9, 10 or greater
				// Examples: 20120901, 201210011
				// x.y.z unsupported
				int major, minor, build;
				// Six or more undotted digits: the first four are major. A fifth digit 0, or 1
				// followed by 0 to 2, with at least seven digits, takes two digits for minor, so
				// 20120901 gives 2012.9.1 and 201210011 gives 2012.10.11; otherwise minor is one
				// digit, so 2012911 gives 2012.9.11. Build stays 0 when the rest does not parse.
				if (versionStr.Length >= 6)
				{
					try
					{
						major = int.Parse(versionStr.Substring(0, 4));
						minor = 0;
						build = 0;

						char mc6build = versionStr[4];
						char[] mc6buildMin = { '0', '1', '2' };
						if (versionStr.Length >= 7 && (mc6build == '0' || (mc6build == '1' && mc6buildMin.Contains(versionStr[5]))))
						// Old MC4 standard - two digit build numbers for version in format yyyymmnn
						{
							minor = int.Parse(versionStr.Substring(4, 2));
							int.TryParse(versionStr.Substring(6), out build);
						}
						else // MC3 standard
						{
							minor = int.Parse(versionStr.Substring(4, 1));
							int.TryParse(versionStr.Substring(5), out build);
						}
						return new Version(major, minor, build);
					}
					catch (Exception ex)
					{
						throw new FormatException("Version is unrecognizable format.", ex);
					}
				}
				else
				{
					// Fewer than six digits: one digit each for major and minor and the rest for
					// build, so 12345 gives 1.2.345.
					try
					{
						major = 0;
						minor = 0;
						build = 0;
						if (versionStr.Length >= 1)
						{
							major = int.Parse(versionStr.Substring(0, 1));
						}
						if (versionStr.Length >= 2)
						{
							minor = int.Parse(versionStr.Substring(1, 1));
						}
						if (versionStr.Length >= 3)
						{
							build = int.Parse(versionStr.Substring(2));
						}

						return new Version(major, minor, build);
					}
					catch (Exception ex)
					{
						throw new FormatException("Version is unrecognizable format.", ex);
					}
				}
			}
		}
		#endregion

		#region XElement handling
		/// <summary>
		/// Id overload: translates the id through AIDToElemNames, which throws for an unmapped id.
		/// </summary>
		protected XAttribute GetXAttribute(XElement parent, short key)
		{
			return GetXAttribute(parent, AIDToElemNames[key]);
		}

		/// <summary>
		/// Namespaced name first, then the bare name.
		/// </summary>
		protected XAttribute GetXAttribute(XElement parent, string name)
		{
			XAttribute attr = parent.Attribute(XName.Get(name, BaseElement.XmlNamespace));
			if (attr == null)
			{
				attr = parent.Attribute(XName.Get(name));
			}
			return attr;
		}

		protected XElement GetXElement(XElement parent, short key, bool caseSensitive = true)
		{
			return GetXElement(parent, AIDToElemNames[key], caseSensitive);
		}

		/// <summary>
		/// Case-sensitive mode tries the namespaced name, then the bare name; the other mode takes
		/// the first child with that local name in any namespace.
		/// </summary>
		protected XElement GetXElement(XElement parent, string name, bool caseSensitive = true)
		{
			XElement elem;
			if (caseSensitive)
			{
				elem = parent.Element(XName.Get(name, BaseElement.XmlNamespace));
				if (elem == null)
				{
					elem = parent.Element(XName.Get(name));
				}
			}
			else
			{
				elem = parent.Elements().FirstOrDefault(e => e.Name.LocalName == name);
			}
			return elem;
		}

		/// <summary>
		/// Ids in GetByPartialName match every child whose local name contains the mapped name; all
		/// other ids need the exact name.
		/// </summary>
		protected IEnumerable<XElement> GetXElements(XElement parent, short key, bool caseSensitive = true)
		{
			if (GetByPartialName.Contains(key))
			{
				return GetXElementsContaining(parent, AIDToElemNames[key], caseSensitive);
			}
			return GetXElements(parent, AIDToElemNames[key], caseSensitive);
		}

		/// <summary>
		/// Falls back from the namespaced name to a local-name match in any namespace; the
		/// case-insensitive mode lower-cases the name before both lookups.
		/// </summary>
		protected IEnumerable<XElement> GetXElements(XElement parent, string name, bool caseSensitive = true)
		{
			IEnumerable<XElement> elems;
			if (caseSensitive)
			{
				elems = parent.Elements(XName.Get(name, BaseElement.XmlNamespace));
				if (elems == null || elems.Count() == 0)
				{
					return parent.Elements().Where(e => e.Name.LocalName == name);
				}
			}
			else
			{
				name = name.ToLower();
				elems = parent.Elements(XName.Get(name, BaseElement.XmlNamespace));
				if (elems == null || elems.Count() == 0)
				{
					return parent.Elements().Where(e => e.Name.LocalName.ToLower() == name);
				}
			}
			return elems;
		}

		/// <summary>
		/// Substring match on local names, optionally ignoring case; Where is deferred, so the
		/// filter runs only when the result is enumerated.
		/// </summary>
		protected IEnumerable<XElement> GetXElementsContaining(XElement parent, string partialName, bool caseSensitive = true)
		{
			IEnumerable<XElement> elems;
			if (caseSensitive)
			{
				elems = parent.Elements().Where(e => e.Name.LocalName.Contains(partialName));
			}
			else
			{
				elems = parent.Elements().Where(e => e.Name.LocalName.ToLower().Contains(partialName.ToLower()));
			}
			return elems;
		}
		#endregion
	}
}
