/*
 * Models a pump variant whose curve data is stored in product attributes as object arrays, and
 * keeps editable list copies of those arrays next to them. After a read, VariantUpdateAfterRead
 * refreshes the connection port sizes and the DN and pump type in the HnDeviceDimData attribute,
 * then turns the point arrays and the ADpCurves array into sorted lists of extension objects.
 * Before a save, VariantUpdateBeforeSave runs the reverse: it sorts the lists where allowed, drops
 * rows holding -999 and writes fresh arrays back into the attributes. Fill parses the variant XML
 * and combines the success of each filler into one result. The mandatory-attribute lists and the
 * ID-to-element-name map are built once into static fields under locks, each extending the base
 * class's values.
 */
using log4net;
using RenroTo.DataAccess;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;
using RenroTo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RenroTo.Models.Variants
{
    public class PumpVariant : Variant
    {
        /// <summary>
        /// Seeds ADpCurvesPipingList with two rows whose first constructor arguments are 0 and 1. A
        /// later read replaces this list only when the stored ADpCurves attribute has a value set.
        /// </summary>
        public PumpVariant()
        {
            QvDpPointsList = new List<QvDpPointsExtension>();
            QvDpPointsPumpList = new List<QvDpPointsPumpExtension>();
            List<ADpCurvesPiping> aDpCurvesPipingArrayList = new List<ADpCurvesPiping>();
            ADpCurvesPiping aDpCurvesPiping1 = new ADpCurvesPiping(0, 0, 0, 0);
            ADpCurvesPiping aDpCurvesPiping2 = new ADpCurvesPiping(1, 0, 0, 0);
            aDpCurvesPipingArrayList.Add(aDpCurvesPiping1);
            aDpCurvesPipingArrayList.Add(aDpCurvesPiping2);
            this.ADpCurvesPipingList = aDpCurvesPipingArrayList;
        }

        /// <summary>
        /// Builds a new dictionary on every get, copies the base entries and adds three datasets.
        /// Dictionary.Add throws if the base already holds any of these three keys.
        /// </summary>
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                Dictionary<Dataset, List<string>> availableDatasets = new Dictionary<Dataset, List<string>>();
                base.AvailableDatasets.ForEach(x => availableDatasets.Add(x.Key, x.Value));
                availableDatasets.Add(Dataset.DiagramLimits, DiagramLimitAttributes);
                availableDatasets.Add(Dataset.Pressure, PressureAttributes);
                availableDatasets.Add(Dataset.Power, PowerAttributes);
                return availableDatasets;
            }
        }

        /// <summary>
        /// Returns a fresh list on each get, so callers may change it without touching the base
        /// list.
        /// </summary>
        public override List<string> DiagramLimitAttributes
        {
            get
            {
                List<string> availableAttributes = new List<string>();
                base.DiagramLimitAttributes.ForEach(x => availableAttributes.Add(x));
                availableAttributes.Add("HnDeviceDimData");
                return availableAttributes;
            }
        }

        /// <summary>
        /// Like DiagramLimitAttributes, this builds a new list on every call: the base names plus
        /// "QvDpPoints".
        /// </summary>
        public override List<string> PressureAttributes
        {
            get
            {
                List<string> availableAttributes = new List<string>();
                base.PressureAttributes.ForEach(x => availableAttributes.Add(x));
                availableAttributes.Add("QvDpPoints");
                return availableAttributes;
            }
        }

        public List<ADpCurvesPiping> ADpCurvesPipingList { get; set; }

        public List<QvDpPointsExtension> QvDpPointsList { get; set; }

        public List<QvDpPointsPumpExtension> QvDpPointsPumpList { get; set; }

        /// <summary>
        /// Looks up the connection port ID from the model for the electrical connection dimension
        /// data.
        /// </summary>
        public override void ClassSpecificInitializationOfVariant()
        {
            GetConnectionPortIdFromModelForQpdElectConnDimData();
        }

        /// <summary>
        /// The order matters: base processing runs first, then DN and pump type are refreshed from
        /// the port sizes, and only then are the stored arrays turned into the sorted lists that
        /// editors work on.
        /// </summary>
        public override void VariantUpdateAfterRead()
        {
            base.VariantUpdateAfterRead();
            UpdateConnectionPortSizesAndDN();
            QvDpPointsArrayToList();
            QvDpRpmPointsArrayToList();
            InitializeADpCurvesPipingList();
        }

        /// <summary>
        /// Mirror of VariantUpdateAfterRead. The lists are written back into the attribute arrays
        /// last, so whatever a save then serializes reflects the edited lists.
        /// </summary>
        public override void VariantUpdateBeforeSave()
        {
            base.VariantUpdateBeforeSave();
            UpdateConnectionPortSizesAndDN();
            SetPumpTypeToHnDeviceDimData();
            QvDpPointsListToArray();
            QvDpRpmPointsListToArray();
            ADpCurvesPipingListToArray();
        }

        /// <summary>
        /// Refreshes the port sizes, then writes the DN of the first port with ID 301 or 302 into
        /// HnDeviceDimData. Returns early, leaving everything unchanged, when that attribute is
        /// missing or null.
        /// </summary>
        protected void UpdateConnectionPortSizesAndDN()
        {
            UpdateConnectionPortSizes();
            List<CConnectionPortSizes> connectionPortSize = GetConnectionPortSizeList(false);

            ProductAttribute productAttribute;
            if (!TryGetAttribute(CommonUtils.GetName(new am<short>(1649)), out productAttribute) || productAttribute == null)
            {
                return;
            }
            // Stays 0 when no port with ID 301 or 302 is present.
            short dn = 0;

            // Whichever of the two IDs comes first in list order wins. For example, [302 with
            // b=50, 301 with b=65] gives dn=50.
            foreach (CConnectionPortSizes item in connectionPortSize)
            {
                // "Outlet" port
                if (item.connectionpointID == 301)
                {
                    dn = (short)item.b;
                    break;
                }

                // "Inlet" port
                if (item.connectionpointID == 302)
                {
                    dn = (short)item.b;
                    break;
                }
            }

            HnDeviceDimData hnDeviceDimData = (HnDeviceDimData)productAttribute.GetValue<object>();
            // No stored value yet, so a new object with default flow and pressure limits is
            // created; an existing value keeps its limits and only gets a new DN and Func.
            if (hnDeviceDimData == null)
            {
                hnDeviceDimData = new HnDeviceDimData();
                hnDeviceDimData.QvMin = (float)0.1;
                hnDeviceDimData.QvMax = 10;
                hnDeviceDimData.DpMin = 10;
                hnDeviceDimData.DpMax = 400;
            }
            hnDeviceDimData.DN = dn;

            // The explicit cast throws InvalidCastException if the parent is not a PumpProduct.
            PumpProduct product = (PumpProduct)this.Parent;
            hnDeviceDimData.Func = (short)product.PumpType;

            productAttribute.SetValue<object>(hnDeviceDimData);
            // Stores the attribute back under the same name so the updated dim data object is kept
            // on the variant.
            this.SetAttribute<object>(CommonUtils.GetName(new am<short>(1649)), productAttribute);

        }

        /// <summary>
        /// Always clones as PumpVariant and always passes true for updateAfterRead, whatever T and
        /// updateAfterRead the caller gives.
        /// </summary>
        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = default(uint?), List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
        {
            return base.Clone<PumpVariant>(selectedAttributes, cloneClassID, selectedDatasets, true);
        }

        private void QvDpPointsArrayToList()
        {
            ProductAttribute productAttribute;
            // If the attribute is absent, QvDpPointsList keeps its previous content, such as the
            // empty list from the constructor.
            TryGetAttribute(CommonUtils.GetName(new bc<short>(1657)), out productAttribute);
            if (productAttribute != null)
            {
                List<QvDpPointsExtension> qvDpPointsList = new List<QvDpPointsExtension>();
                // A present attribute with a null value yields an empty list.
                if (productAttribute.GetValue<object[]>() != null)
                {
                    // The foreach casts each object to QvDpPoints and throws InvalidCastException
                    // if an element is another type.
                    foreach (QvDpPoints item in productAttribute.GetValue<object[]>())
                    {
                        QvDpPointsExtension qvDpPointsExtension = new QvDpPointsExtension(item);
                        qvDpPointsList.Add(qvDpPointsExtension);
                    }
                }
                this.QvDpPointsList = qvDpPointsList;
                List<QvDpPointsExtension> qvDpPointsListCopy = new List<QvDpPointsExtension>();
                // The sorted copy is put back into the same list instance, so the list assigned
                // just above ends up ordered by ascending Qv.
                qvDpPointsListCopy.AddRange(this.QvDpPointsList.OrderBy(x => x.Qv));
                this.QvDpPointsList.Clear();
                this.QvDpPointsList.AddRange(qvDpPointsListCopy);
            }
        }

        private void QvDpRpmPointsArrayToList()
        {
            ProductAttribute productAttribute;
            // Same conversion as QvDpPointsArrayToList, for points that also carry an Rpm value.
            TryGetAttribute(CommonUtils.GetName(new de<short>(1708)), out productAttribute);
            if (productAttribute != null)
            {
                List<QvDpPointsPumpExtension> qvDpPointsPumpList = new List<QvDpPointsPumpExtension>();
                if (productAttribute.GetValue<object[]>() != null)
                {
                    foreach (QvDpPointsPump item in productAttribute.GetValue<object[]>())
                    {
                        QvDpPointsPumpExtension qvDpPointsPumpExtension = new QvDpPointsPumpExtension(item);
                        qvDpPointsPumpList.Add(qvDpPointsPumpExtension);
                    }
                }
                this.QvDpPointsPumpList = qvDpPointsPumpList;
                List<QvDpPointsPumpExtension> qvDpPointsPumpListCopy = new List<QvDpPointsPumpExtension>();
                // Points are grouped by Rpm and then ordered by Qv. For example, (Rpm 1500, Qv 3),
                // (1000, 5), (1000, 2) becomes (1000, 2), (1000, 5), (1500, 3).
                qvDpPointsPumpListCopy.AddRange(this.QvDpPointsPumpList.OrderBy(x => x.Rpm).ThenBy(x => x.Qv));
                this.QvDpPointsPumpList.Clear();
                this.QvDpPointsPumpList.AddRange(qvDpPointsPumpListCopy);
            }
        }

        /// <summary>
        /// Copies the parent pump type into Func only when the dim data already exists; unlike
        /// UpdateConnectionPortSizesAndDN, it never creates the object.
        /// </summary>
        private void SetPumpTypeToHnDeviceDimData()
        {
            ProductAttribute productAttribute;
            TryGetAttribute(CommonUtils.GetName(new am<short>(1649)), out productAttribute);
            if (productAttribute != null)
            {
                HnDeviceDimData hnDeviceDimData = (HnDeviceDimData)productAttribute.GetValue<object>();
                if (hnDeviceDimData != null)
                {
                    PumpProduct product = (PumpProduct)this.Parent;
                    hnDeviceDimData.Func = (short)product.PumpType;
                }
            }
        }

        /// <summary>
        /// For pumps we will remove the rows with -999 in order to avoid corrupted ranges.
        /// </summary>
        private void QvDpPointsListToArray()
        {
            List<QvDpPoints> qvDpPointsArrayList = new List<QvDpPoints>();
            ProductAttribute productAttribute;
            if (this.QvDpPointsList != null)
            {

                // Becomes false if any row has an empty AirFlow or PressureDrop string. In that
                // case the rows are written in their current order and are not sorted by Qv.
                bool listIsNotEdited = true;

                foreach (var item in QvDpPointsList)
                {
                    if (item.AirFlow.Equals(string.Empty) || item.PressureDrop.Equals(string.Empty))
                    {
                        listIsNotEdited = false;
                    }
                }
                if (listIsNotEdited)
                {
                    List<QvDpPointsExtension> qvDpPointsListCopy = new List<QvDpPointsExtension>();
                    qvDpPointsListCopy.AddRange(this.QvDpPointsList.OrderBy(x => x.Qv));
                    this.QvDpPointsList.Clear();
                    this.QvDpPointsList.AddRange(qvDpPointsListCopy);
                }

                // A null list entry still produces a default-constructed QvDpPoints instead of
                // being skipped.
                foreach (QvDpPointsExtension qvDpPointsExtension in this.QvDpPointsList)
                {
                    QvDpPoints qvDp = new QvDpPoints();
                    if (qvDpPointsExtension != null)
                    {
                        qvDp.Dp = qvDpPointsExtension.Dp;
                        qvDp.Qv = qvDpPointsExtension.Qv;
                    }
                    // A row is dropped only when both Dp and Qv equal -999. For example, (Qv=-999,
                    // Dp=5) is kept and (-999, -999) is dropped.
                    if (qvDp.Dp != -999 || qvDp.Qv != -999)
                    {
                        qvDpPointsArrayList.Add(qvDp);
                    }
                }

            }

            // The array is written even when QvDpPointsList is null; in that case the attribute
            // gets an empty array.
            if (TryGetAttribute(CommonUtils.GetName(new bc<short>(1657)), out productAttribute))
            {
                productAttribute.SetValue<object[]>(qvDpPointsArrayList.ToArray());
            }
        }

        private void QvDpRpmPointsListToArray()
        {
            List<QvDpPointsPump> qvDpPointsPumpArrayList = new List<QvDpPointsPump>();
            ProductAttribute productAttribute;
            if (this.QvDpPointsPumpList != null)
            {

                // As in QvDpPointsListToArray, an empty Flow or PressureDrop string on any row
                // disables the Rpm-then-Qv sort.
                bool listIsNotEdited = true;

                foreach (var item in QvDpPointsPumpList)
                {
                    if (item.Flow.Equals(string.Empty) || item.PressureDrop.Equals(string.Empty))
                    {
                        listIsNotEdited = false;
                    }
                }
                if (listIsNotEdited)
                {
                    List<QvDpPointsPumpExtension> qvDpPointsListCopy = new List<QvDpPointsPumpExtension>();
                    qvDpPointsListCopy.AddRange(this.QvDpPointsPumpList.OrderBy(x => x.Rpm).ThenBy(x => x.Qv));
                    this.QvDpPointsPumpList.Clear();
                    this.QvDpPointsPumpList.AddRange(qvDpPointsListCopy);
                }

                foreach (QvDpPointsPumpExtension qvDpPointsPumpExtension in this.QvDpPointsPumpList)
                {
                    QvDpPointsPump qvDpRpm = new QvDpPointsPump();
                    if (qvDpPointsPumpExtension != null)
                    {
                        qvDpRpm.dP = qvDpPointsPumpExtension.dP;
                        qvDpRpm.Qv = qvDpPointsPumpExtension.Qv;
                        qvDpRpm.Rpm = qvDpPointsPumpExtension.Rpm;
                    }

                    // A row is dropped only when dP, Qv and Rpm are all -999; one real value is
                    // enough to keep it.
                    if (qvDpRpm.dP != -999 || qvDpRpm.Qv != -999 || qvDpRpm.Rpm != -999)
                    {
                        qvDpPointsPumpArrayList.Add(qvDpRpm);
                    }
                }
            }

            if (TryGetAttribute(CommonUtils.GetName(new de<short>(1708)), out productAttribute))
            {
                productAttribute.SetValue<object[]>(qvDpPointsPumpArrayList.ToArray());
            }
        }

        /// <summary>
        /// Reloads ADpCurvesPipingList from the ADpCurves attribute. The list is sorted by
        /// KvAsDouble only when it is not empty and its first entry has a non-empty Kv string.
        /// </summary>
        public void InitializeADpCurvesPipingList()
        {
            ProductAttribute adp = null;
            TryGetAttribute(CommonUtils.GetName(new ao<short>(1652)), out adp);

            if (adp != null)
            {
                ADpCurvesPipingArrayToList(adp);
                
                // Only the first entry's Kv is checked before sorting the whole list.
                if (ADpCurvesPipingList != null && ADpCurvesPipingList.Count > 0 && !ADpCurvesPipingList[0].Kv.Equals(string.Empty))
                {
                    List<ADpCurvesPiping> adpCurvesPipingCopy = new List<ADpCurvesPiping>();

                    adpCurvesPipingCopy.AddRange(this.ADpCurvesPipingList.OrderBy(x => x.KvAsDouble));
                    this.ADpCurvesPipingList.Clear();
                    this.ADpCurvesPipingList.AddRange(adpCurvesPipingCopy);
                }
            }
        }

        /// <summary>
        /// Replaces ADpCurvesPipingList only when the attribute has a value set; otherwise the
        /// current list, such as the two constructor rows, stays as it is.
        /// </summary>
        public void ADpCurvesPipingArrayToList(ProductAttribute attribute)
        {
            List<ADpCurvesPiping> adpCPList = new List<ADpCurvesPiping>();

            if (attribute.IsValueSet)
            {
                foreach (ADpCurves adpCurves in attribute.GetValue<object[]>())
                {
                    // Maps the stored a, Qv and Dp values into a piping row whose fourth
                    // constructor argument is always 0.
                    ADpCurvesPiping adpCurvesPiping = new
                                                     ADpCurvesPiping(
                                                     adpCurves.a,
                                                     adpCurves.Qv,
                                                     adpCurves.Dp,
                                                     0);
                    adpCPList.Add(adpCurvesPiping);
                }
                this.ADpCurvesPipingList = adpCPList;
            }
        }

        private void ADpCurvesPipingListToArray()
        {
            List<ADpCurves> adpArrayList = new List<ADpCurves>();
            ProductAttribute adp;

            // Unlike the read path, this sort by KvAsDouble runs without any check for empty Kv.
            if (this.ADpCurvesPipingList != null)
            {
                List<ADpCurvesPiping> aDpCurvesListCopy = new List<ADpCurvesPiping>();
                aDpCurvesListCopy.AddRange(this.ADpCurvesPipingList.OrderBy(x => x.KvAsDouble));
                this.ADpCurvesPipingList.Clear();
                this.ADpCurvesPipingList.AddRange(aDpCurvesListCopy);

                MoveADpCurvesPipingToADpCurves(adpArrayList);
            }
            // The attribute is overwritten even when the list is null; in that case it gets an
            // empty array.
            if(TryGetAttribute(CommonUtils.GetName(new ao<short>(1652)), out adp))
            {
                adp.SetValue<object[]>(adpArrayList.ToArray());
            }
        }

        /// <summary>
        /// Appends to the list it is given and does not clear it first. It assumes
        /// ADpCurvesPipingList is not null.
        /// </summary>
        public void MoveADpCurvesPipingToADpCurves (List<ADpCurves> adpCurvesList) 
        {
            foreach (ADpCurvesPiping item in this.ADpCurvesPipingList)
            {
                ADpCurves adpCurves = new ADpCurves()
                {
                    a = item.AAsFloat,
                    Dp = item.DpAsFloat,
                    Qv = item.QvAsFloat
                };
                // Unlike the point lists, a row is dropped when any one of a, Dp or Qv is -999.
                // For example, (a=1, Qv=-999, Dp=3) is dropped.
                if (adpCurves.a != -999 && adpCurves.Dp != -999 && adpCurves.Qv != -999)
                {
                    adpCurvesList.Add(adpCurves);
                }
            }
        }

        /// <summary>
        /// Private static object lock used to synchronize the class.
        /// </summary>
        private static readonly object MandatoryAttributesLock = new object();

        /// <summary>
        /// List with class specific mandatory attributes.
        /// </summary>
        private static List<short> mandatoryAttributesForTheType = null;

        /// <summary>
        /// Gets the list of mandatory attributes IDs.
        /// List the attributes IDs, that must be present in each valid XML document describing an product instance.
        /// </summary>
        protected override List<short> MandatoryAttributes
        {
            get
            {
                // Builds the static list once, inside the lock. Every caller then gets the same
                // shared list instance.
                lock (MandatoryAttributesLock)
                {
                    if (mandatoryAttributesForTheType == null)
                    {
                        mandatoryAttributesForTheType = new List<short>(base.MandatoryAttributes);

                        mandatoryAttributesForTheType.AddRange(new short[]
                        {
                        });

                        // Finds duplicates by comparing the first and last index of each value.
                        // For example, [5, 7, 5] gives indexes 0 and 2 for 5, so it throws.
                        if (mandatoryAttributesForTheType.Exists(item => mandatoryAttributesForTheType.FindIndex(pred => pred == item) != mandatoryAttributesForTheType.FindLastIndex(pred => pred == item)))
                        {
                            throw new Exception(string.Format("There is a duplicate in {0} list!", "mandatoryAttributesForTheType"));
                        }
                    }
                }

                return mandatoryAttributesForTheType;
            }
        }

        /// <summary>
        /// Private static object lock used to synchronize the class.
        /// </summary>
        private static readonly object MandatoryAttributesWithSpecialValidationLock = new object();

        /// <summary>
        /// List with class specific mandatory attributes requiring special validation.
        /// </summary>
        private static List<short> mandatoryAttributesWithSpecialValidationForTheType = null;

        /// <summary>
        /// Gets the list of mandatory attributes IDs.
        /// List the attributes IDs, that must be present in each valid XML document describing an product instance.
        /// </summary>
        protected override List<short> MandatoryAttributesWithSpecialValidation
        {
            get
            {
                // Same one-time build and duplicate check as MandatoryAttributes, using its own
                // lock and static field.
                lock (MandatoryAttributesWithSpecialValidationLock)
                {
                    if (mandatoryAttributesWithSpecialValidationForTheType == null)
                    {
                        mandatoryAttributesWithSpecialValidationForTheType = new List<short>(base.MandatoryAttributesWithSpecialValidation);

                        mandatoryAttributesWithSpecialValidationForTheType.AddRange(new short[]
                        {
                        });

                        if (mandatoryAttributesWithSpecialValidationForTheType.Exists(item => mandatoryAttributesWithSpecialValidationForTheType.FindIndex(pred => pred == item) != mandatoryAttributesWithSpecialValidationForTheType.FindLastIndex(pred => pred == item)))
                        {
                            throw new Exception(string.Format("There is a duplicate in {0} list!", "mandatoryAttributesWithSpecialValidationForTheType"));
                        }
                    }
                }

                return mandatoryAttributesWithSpecialValidationForTheType;
            }
        }

        /// <summary>
        /// Private static object lock used to synchronize the class.
        /// </summary>
        private static readonly object AIDToElemNamesLock = new object();

        /// <summary>
        /// Dictionary with class specific mappings of attribute IDs to XML elements names
        /// </summary>
        private static Dictionary<short, string> aidToElemNamesForTheType = null;

        /// <summary>
        /// Gets the current variant's AID -> XML Element Name mappings.
        /// </summary>
        protected override Dictionary<short, string> AIDToElemNames
        {
            get
            {
                // The static dictionary is assigned before it is filled, but both happen inside
                // the lock, so no other thread can read a partly filled map through this property.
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
        /// Populates the dictionary with class specific attribute IDs to XML element names.
        /// </summary>
        private void InitAIDToElemNames()
        {
            // Copies the base mappings first; Dictionary.Add throws if the base already maps one
            // of the four IDs added below.
            foreach (KeyValuePair<short, string> kvp in base.AIDToElemNames)
                aidToElemNamesForTheType.Add(kvp.Key, kvp.Value);

            aidToElemNamesForTheType.Add((short)RenroTo.Utils.CommonAttributesIDs.ConnectionPortSizes, "connection_port_sizes"); //1647
            aidToElemNamesForTheType.Add((short)RenroTo.Utils.CommonAttributesIDs.ConnectionPoint, "connection_point"); //20180
            aidToElemNamesForTheType.Add((short)RenroTo.Utils.CommonAttributesIDs.b, "b"); //20181
            aidToElemNamesForTheType.Add((short)RenroTo.Utils.CommonAttributesIDs.h, "h"); //20182
        }

        /// <summary>
        /// Reads the variant specific attributes from the variant XML document.
        /// </summary>
        /// <returns>
        /// True if the attributes are successfully read.
        /// </returns>
        public override bool Fill(XElement variantInfo)
        { 
            // A null document fails at once, before base.Fill runs.
            if (variantInfo == null)
            {
                return false;
            }

            Product product = (Product)this.Parent;

            // Base attributes are read first. Each step below is ANDed into this result, so one
            // failed step makes the whole fill false.
            bool result = base.Fill(variantInfo);

            foreach (short aid in new short[]
            {
            })
            {
                // The non-short-circuit | means SetAttribute always runs, but its result only
                // matters for mandatory IDs: a non-mandatory ID adds true whatever happens.
                result &= !MandatoryAttributes.Contains(aid) |
                            SetAttribute(variantInfo, typeof(XElement), aid);
            }

            // Each filler always runs. For example, if FillQvDpPoints fails while QvDpPoints is
            // not mandatory, the line adds true and the result is unchanged.
            result &= !MandatoryAttributes.Contains((short)RenroTo.Utils.CommonAttributesIDs.HnDeviceDimData) | FillHnDeviceDimensionData(variantInfo);
            result &= !MandatoryAttributes.Contains((short)RenroTo.Utils.CommonAttributesIDs.ConnectionPortSizes) | FillConnectionPortSizesUsingQmodel();
            // Unlike the other steps, this one counts toward the result whether or not any
            // attribute is mandatory.
            result &= FinishFillDimDatasUsingQmodel();
            result &= !MandatoryAttributes.Contains((short)RenroTo.Utils.CommonAttributesIDs.QvDpPoints) | FillQvDpPoints(variantInfo);

            return result;
        }
        /// <summary>
        /// Parses the QvDpPoints XML element into an array stored in the QvDpPoints attribute. It
        /// returns false on a missing element, a point that cannot be parsed, or any exception.
        /// </summary>
        protected bool FillQvDpPoints(XElement parentElem)
        {
            bool result = true;

            try
            {
                XElement subelem = GetXElement(parentElem, (short)RenroTo.Utils.CommonAttributesIDs.QvDpPoints, true);
                if (subelem == null)
                {
                    // The attribute is left untouched when the element is absent.
                    result = false;
                }
                else
                {
                    // If GetXAttribute returns null, reading Value throws, and the catch below
                    // turns that into a false result.
                    string subelemVersion = GetXAttribute(subelem, (short)RenroTo.Utils.CommonAttributesIDs.version).Value.ToUpper();

                    List<QvDpPoints> qvDpPointsList = new List<QvDpPoints>();

                    foreach (XElement elem in GetXElements(subelem, (short)RenroTo.Utils.CommonAttributesIDs.qvdp_point, true))
                    {
                        QvDpPoints p = ParseQvDpPoint(elem);
                        if (p != null)
                        {
                            qvDpPointsList.Add(p);
                        }
                        else
                        {
                            // Parsing goes on after a bad point, so the valid points are still
                            // stored even though the method reports failure.
                            result = false;
                        }
                    }

                    ProductAttribute qvDpPointsAttribute;
                    // The parsed array is stored only if the attribute exists on this variant.
                    if (TryGetAttribute(CommonUtils.GetName(new bc<short>(1657)), out qvDpPointsAttribute) && qvDpPointsAttribute != null)
                    {
                        qvDpPointsAttribute.SetValue<object[]>(qvDpPointsList.ToArray());
                    }
                }
            }
            catch (Exception)
            {

                result = false;
            }

            return result;
        }

        /// <summary>
        /// Validate the variant object data.
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            // Adds no checks of its own; the result is whatever base.Validate returns.
            if (!base.Validate())
            {
                return false;
            }

            return true;
        }
    }
}
