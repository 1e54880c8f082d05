/*
 * Maps a fan product variant between its stored attribute arrays, in-memory per-port lists and XML
 * import. On read, VariantUpdateAfterRead turns the stored pressure, sound and KOCT arrays into
 * lists for the supply, extract, outdoor and exhaust ports. On save, VariantUpdateBeforeSave sorts
 * and filters those lists and writes them back, and it writes empty arrays for ports the
 * DeviceType does not have. Fill imports a variant from XML and sets DeviceType first, because
 * every write-back method checks IsSupply, IsExtract, IsOutdoor or IsExhaust. Static caches, each
 * behind its own lock, hold the mandatory-attribute lists and the attribute-ID-to-XML-name map
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;
using RenroTo.Utils;
using log4net;
using ConnectionPortSizes = RenroTo.Models.OverridedMagiQpd.CConnectionPortSizes;

namespace RenroTo.Models.Variants
{
    /// <summary>
    /// Overrides Variant's attribute lists, dataset keys and its read, save and fill hooks. The ten
    /// per-port lists declared below are the working copy of the data. The hooks convert those
    /// lists to and from the stored attribute arrays.
    /// </summary>
    public class FanVariant : Variant
    {
        /// <summary>
        /// Holds 5, the same size tolerance that FixQmodelParams writes inline when it snaps a port
        /// size to a standard size. Because it is a protected constant, derived classes can read
        /// it, and its value is fixed at compile time.
        /// </summary>
        protected const int connectionToStandardThreshold = 5;

        /// <summary>
        /// Each static cache has its own lock object, so building the mandatory list never blocks
        /// building the special-validation list, and the reverse.
        /// </summary>
        private static readonly object MandatoryAttributesLock = new object();
        /// <summary>
        /// Built once per process on the first read and then shared by every FanVariant instance. A
        /// null value means the list has not been built yet.
        /// </summary>
        private static List<short> mandatoryAttributesForTheType = null;
        private static readonly object MandatoryAttributesWithSpecialValidationLock = new object();
        private static List<short> mandatoryAttributesWithSpecialValidationForTheType = null;

        protected override List<short> MandatoryAttributes
        {
            get
            {
                // The null check and the build both run inside the lock. Two threads reading the
                // property for the first time therefore cannot both build the list, and neither
                // can see it half filled.
                lock (MandatoryAttributesLock)
                {
                    if (mandatoryAttributesForTheType == null)
                    {
                        // The base list is copied into a new list, so adding device_type here
                        // leaves the base class's own list unchanged.
                        mandatoryAttributesForTheType =
                            new List<short>(base.MandatoryAttributes); //clone mandatory list from the base class
                        mandatoryAttributesForTheType.AddRange(new short[]
                        {
                            (short) AttributeID.device_type
                        });

                        //check for duplicated items in the list
                        if (mandatoryAttributesForTheType.Exists(
                            item =>
                                mandatoryAttributesForTheType.FindIndex(pred => pred == item) !=
                                mandatoryAttributesForTheType.FindLastIndex(pred => pred == item)))
                        {
                            // An item's first and last index differ only when it occurs more than
                            // once; for example, [5, 7, 5] gives indexes 0 and 2 for 5. So if the
                            // base list already contains device_type, the first read of this
                            // property throws.
                            throw new Exception("There is a duplicate in mandatoryAttributesForTheType list!");
                        }
                    }
                }

                // Returns the shared cached list itself, not a copy. A caller that adds to it or
                // removes from it changes the mandatory set for every fan variant.
                return mandatoryAttributesForTheType;
            }
        }

        /// <summary>
        /// Uses the same lazy, locked pattern as MandatoryAttributes. It adds qv_dp_points and
        /// device_type to the base list of attributes that need special validation.
        /// </summary>
        protected override List<short> MandatoryAttributesWithSpecialValidation
        {
            get
            {
                lock (MandatoryAttributesWithSpecialValidationLock)
                {
                    if (mandatoryAttributesWithSpecialValidationForTheType == null)
                    {
                        mandatoryAttributesWithSpecialValidationForTheType =
                            new List<short>(base.MandatoryAttributesWithSpecialValidation);
                        mandatoryAttributesWithSpecialValidationForTheType.AddRange(new short[]
                        {
                            (short) AttributeID.qv_dp_points,
                            (short) AttributeID.device_type
                        });

                        //check for duplicated items in the list
                        if (mandatoryAttributesWithSpecialValidationForTheType.Exists(
                            item =>
                                mandatoryAttributesWithSpecialValidationForTheType.FindIndex(pred => pred == item) !=
                                mandatoryAttributesWithSpecialValidationForTheType.FindLastIndex(
                                    pred => pred == item)))
                        {
                            // Thrown under the same rule as the mandatory list: a base list that
                            // already holds qv_dp_points or device_type makes the first read of
                            // this property fail.
                            throw new Exception(
                                "There is a duplicate in mandatoryAttributesWithSpecialValidationForTheType list!");
                        }
                    }
                }

                return mandatoryAttributesWithSpecialValidationForTheType;
            }
        }

        /// <summary>
        /// Guards the lazy creation of the AID-to-element-name map that all instances share.
        /// </summary>
        private static readonly object AIDToElemNamesLock = new object();
        private static Dictionary<short, string> aidToElemNamesForTheType = null;

        protected override Dictionary<short, string>
            AIDToElemNames //Dictionary containing AID as key and its XML name as value
        {
            get
            {
                lock (AIDToElemNamesLock)
                {
                    if (aidToElemNamesForTheType == null)
                    {
                        // The empty dictionary is stored before InitAIDToElemNames runs. Init adds
                        // the base entries through the AIDToElemNames property again. Because the
                        // field is already non-null and a C# lock is re-entrant on the same
                        // thread, that nested read returns this same dictionary instead of
                        // building another one.
                        aidToElemNamesForTheType = new Dictionary<short, string>();
                        InitAIDToElemNames();
                    }
                }

                // All instances share this dictionary. Lookups such as AIDToElemNames[...] in the
                // fill and add methods throw KeyNotFoundException for an ID that neither this
                // class nor the base class has added.
                return aidToElemNamesForTheType;
            }
        }

        /// <summary>
        /// Runs once, from inside the AIDToElemNames lock. Dictionary.Add throws ArgumentException
        /// on a repeated key, so an ID that the base map already supplies, or an ID listed twice
        /// here, makes that first lookup fail.
        /// </summary>
        private void InitAIDToElemNames()
        {
            foreach (KeyValuePair<short, string> item in base.AIDToElemNames)
            {
                AIDToElemNames.Add(item.Key, item.Value);
            }

            aidToElemNamesForTheType.Add((short) AttributeID.device_type, "device_type");
            // Keys must be unique, but element names may repeat: min, max, point, system, dp and a
            // each belong to more than one ID. The map therefore works only from ID to name, never
            // from name back to ID.
            aidToElemNamesForTheType.Add((short) AttributeID.air_device_dim_data, "air_device_dimension_data");

            //Device dimensional data
            aidToElemNamesForTheType.Add((short) AttributeID.air_device_dim_data_function, "function");
            aidToElemNamesForTheType.Add((short) AttributeID.air_device_dim_data_dim1, "dim1");
            aidToElemNamesForTheType.Add((short) AttributeID.air_device_dim_data_dim2, "dim2");
            aidToElemNamesForTheType.Add((short) AttributeID.air_device_dim_data_qv, "qv");
            aidToElemNamesForTheType.Add((short) AttributeID.air_device_dim_data_qv_min, "min");
            aidToElemNamesForTheType.Add((short) AttributeID.air_device_dim_data_qv_max, "max");
            aidToElemNamesForTheType.Add((short) AttributeID.air_device_dim_data_dp, "dp");
            aidToElemNamesForTheType.Add((short) AttributeID.air_device_dim_data_dp_min, "min");
            aidToElemNamesForTheType.Add((short) AttributeID.air_device_dim_data_dp_max, "max");
            aidToElemNamesForTheType.Add((short) AttributeID.air_device_dim_data_qv_dp_unit, "unit");

            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_points, "qv_dp_points");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_points_point, "point");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_points_system, "system");
            // The system names are stored in uppercase. FillQvDpPoints, FillQvDpLwPoints and the
            // two Add methods uppercase the incoming system text before comparing, so supply
            // written in lowercase in the XML still matches SUPPLY.
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_points_supply, "SUPPLY");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_points_outdoor, "OUTDOOR");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_points_extract, "EXTRACT");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_points_exhaust, "EXHAUST");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_points_qv, "a");
            // Both qv_dp_points_qv and fan_speed map to the element a. ParseQvDpPoint looks up
            // qv_dp_points_qv and stores that element's value as the point's fan speed.
            aidToElemNamesForTheType.Add((short) AttributeID.fan_speed, "a");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_points_dp, "dp");
            aidToElemNamesForTheType.Add((short) AttributeID.voltage, "voltage");

            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points, "qv_dp_lw_points");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_point, "point");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_system, "system");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_supply, "SUPPLY");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_outdoor, "OUTDOOR");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_extract, "EXTRACT");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_exhaust, "EXHAUST");
            aidToElemNamesForTheType.Add((short) AttributeID.lw_reference_level, "lw_reference_level");
            // Each of the eight octave-band sound levels, from 63 up to 8000, has its own element
            // name.
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_lw63, "lw63");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_lw125, "lw125");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_lw250, "lw250");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_lw500, "lw500");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_lw1000, "lw1000");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_lw2000, "lw2000");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_lw4000, "lw4000");
            aidToElemNamesForTheType.Add((short) AttributeID.qv_dp_lw_points_lw8000, "lw8000");

            //CustomAttributes
            aidToElemNamesForTheType.Add((short) AttributeID.custom_attributes, "custom_attributes");
            aidToElemNamesForTheType.Add((short) AttributeID.custom_attributes_attribute, "attribute");
        }

        /// <summary>
        /// Selects which per-port list and which stored attribute type a conversion uses. The
        /// values run Supply = 1, Extract = 2, Outdoor = 3, Exhaust = 4. QvDpPointsArrayToList
        /// handles only Supply and Extract and returns an empty list for the other two.
        /// </summary>
        public enum DevicePart : int
        {
            Supply = 1,
            Extract,
            Outdoor,
            Exhaust
        }

        /// <summary>
        /// Every list starts empty rather than null. Fill and the Add methods can therefore append
        /// to them at once, and the save-side writers always have a list to iterate.
        /// </summary>
        public FanVariant() : base()
        {
            QvDpPointsSupplyList = new List<QvDpPointsGeneral>() { };
            QvDpPointsExtractList = new List<QvDpPointsGeneral>() { };
            QvDpLwPointsSupplyList = new List<QvDpLwPointsGeneral>() { };
            QvDpLwPointsExtractList = new List<QvDpLwPointsGeneral>() { };
            QvDpLwPointsOutdoorList = new List<QvDpLwPointsGeneral>() { };
            QvDpLwPointsExhaustList = new List<QvDpLwPointsGeneral>() { };
            KoctSupplyList = new List<KoctGeneral>() { };
            KoctExtractList = new List<KoctGeneral>() { };
            KoctOutdoorList = new List<KoctGeneral>() { };
            KoctExhaustList = new List<KoctGeneral>() { };
        }

        /// <summary>
        /// Decides which ports this variant has. IsSupply, IsExtract, IsOutdoor and IsExhaust read
        /// it, and every write-back method stores empty arrays for the ports it lacks. It is set
        /// from the parent in VariantUpdateAfterRead and Fill, and from the XML in FillDeviceType.
        /// </summary>
        public FanProduct.DeviceType DeviceType { get; set; }

        /// <summary>
        /// Pressure-curve points for the supply port. The list is sorted by fan speed, then by Qv,
        /// after reading and again before saving when no -999 value is present.
        /// </summary>
        public List<QvDpPointsGeneral> QvDpPointsSupplyList { get; set; }

        /// <summary>
        /// Pressure-curve points for the extract port. There are no outdoor or exhaust pressure
        /// lists, and FillQvDpPoints and AddQvDpPoint refuse those systems.
        /// </summary>
        public List<QvDpPointsGeneral> QvDpPointsExtractList { get; set; }

        /// <summary>
        /// Sound-curve points for each port. Each point also carries a reference level, which is
        /// stored separately in the port's matching _old sound-point attribute.
        /// </summary>
        public List<QvDpLwPointsGeneral> QvDpLwPointsSupplyList { get; set; }

        public List<QvDpLwPointsGeneral> QvDpLwPointsExtractList { get; set; }

        public List<QvDpLwPointsGeneral> QvDpLwPointsOutdoorList { get; set; }

        public List<QvDpLwPointsGeneral> QvDpLwPointsExhaustList { get; set; }

        /// <summary>
        /// KOCT rows for each port, each holding an a value and eight band levels. They are read
        /// and written in stored order and never sorted.
        /// </summary>
        public List<KoctGeneral> KoctSupplyList { get; set; }

        public List<KoctGeneral> KoctExtractList { get; set; }

        public List<KoctGeneral> KoctOutdoorList { get; set; }

        public List<KoctGeneral> KoctExhaustList { get; set; }

        //abstract implementation
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                // Builds a new dictionary on every read, with the base datasets first and then
                // four fan-specific ones. Dictionary.Add throws if the base already lists one of
                // those four datasets.
                var availableDataset = new Dictionary<Dataset, List<string>>();
                base.AvailableDatasets.ForEach(
                    kvp => availableDataset.Add(kvp.Key, kvp.Value));
                availableDataset.Add(Dataset.DiagramLimits, DiagramLimitAttributes);
                availableDataset.Add(Dataset.Pressure, PressureAttributes);
                availableDataset.Add(Dataset.Sound, SoundAttributes);
                availableDataset.Add(Dataset.Power, PowerAttributes);
                return availableDataset;
            }
        }

        /// <summary>
        /// Returns a fresh list each time, so a caller may change it without touching the base list
        /// or later reads.
        /// </summary>
        public override List<string> DiagramLimitAttributes
        {
            get
            {
                var keys = new List<string>();
                base.DiagramLimitAttributes.ForEach(x => { keys.Add(x); });
                keys.Add("AirDeviceDimData");
                return keys;
            }
        }

        public override List<string> PressureAttributes
        {
            get
            {
                var keys = new List<string>();
                base.PressureAttributes.ForEach(x => { keys.Add(x); });
                // These key names are the same ones VariantUpdateBeforeSave uses with
                // Attributes[...] when it clears the pressure arrays of a missing port.
                keys.Add("QvDpPointsSupply");
                keys.Add("QvDpPointsExtract");
                return keys;
            }
        }

        /// <summary>
        /// Rebuilt on every read, adding one key for each port's sound curve.
        /// </summary>
        public override List<string> SoundAttributes
        {
            get
            {
                var keys = new List<string>();
                base.PressureAttributes.ForEach(x => { keys.Add(x); });
                keys.Add("QvDpLwPointsSupply");
                keys.Add("QvDpLwPointsExtract");
                keys.Add("QvDpLwPointsOutdoor");
                keys.Add("QvDpLwPointsExhaust");
                return keys;
            }
        }

        /// <summary>
        /// Runs after the stored attributes are loaded. It takes DeviceType from the parent,
        /// refreshes the dimension data, then converts each stored array into its list. An absent
        /// attribute leaves the matching list as it was, usually the empty list set by the
        /// constructor.
        /// </summary>
        public override void VariantUpdateAfterRead()
        {
            base.VariantUpdateAfterRead();
            // If the parent is not a FanProduct, the as-cast gives null and DeviceType keeps
            // whatever value it already had.
            var parentFanProduct = Parent as FanProduct;
            if (parentFanProduct != null)
            {
                // Add device type to fan variant
                DeviceType = parentFanProduct.FanDeviceType;
            }


            //Update dim1 and dim2 field
            UpdateDNForDeviceDimData();

            #region -- QvDpPoints --

            ProductAttribute supplyPointsAttribute;
            // The bool result of TryGetAttribute is ignored here. The null check on the out value
            // alone decides whether the list is replaced.
            TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_points_supply), out supplyPointsAttribute);
            if (supplyPointsAttribute != null)
            {
                // QvDpPointsArrayToList returns a new list, so the property now refers to a
                // different object than before this call.
                QvDpPointsSupplyList = QvDpPointsArrayToList(supplyPointsAttribute, DevicePart.Supply);

                //Sort before using, because of interpolation functions
                List<QvDpPointsGeneral> newSortedSupplyCurve = new List<QvDpPointsGeneral>();
                // Sorts by fan speed, then by Qv. For example, (speed 2, Qv 100), (1, 300), (1,
                // 200) becomes (1, 200), (1, 300), (2, 100), so each speed's points ascend in Qv.
                newSortedSupplyCurve.AddRange(QvDpPointsSupplyList
                    .OrderBy(x => x.FanSpeed)
                    .ThenBy(x => x.Qv));

                // Clear followed by AddRange puts the sorted order into the same list object the
                // property already holds.
                QvDpPointsSupplyList.Clear();
                QvDpPointsSupplyList.AddRange(newSortedSupplyCurve);
            }

            ProductAttribute extractPointsAttribute;
            TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_points_extract), out extractPointsAttribute);
            if (extractPointsAttribute != null)
            {
                // The extract array is converted and sorted the same way as the supply array,
                // using the extract element type.
                QvDpPointsExtractList = QvDpPointsArrayToList(extractPointsAttribute, DevicePart.Extract);

                //Sort before using, because of interpolation functions
                List<QvDpPointsGeneral> newSortedExtractCurve = new List<QvDpPointsGeneral>();
                newSortedExtractCurve.AddRange(QvDpPointsExtractList
                    .OrderBy(x => x.FanSpeed)
                    .ThenBy(x => x.Qv));

                QvDpPointsExtractList.Clear();
                QvDpPointsExtractList.AddRange(newSortedExtractCurve);
            }

            //Add QvDpLwPoints
            ProductAttribute supplyCurveAttribute;
            ProductAttribute supplySoundAttribute;
            TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_supply), out supplyCurveAttribute);
            // Each sound curve has a companion _old attribute that holds the per-point reference
            // levels. Both are read, and LwCurveArrayToList pairs them by position. These lists
            // are not sorted here; the save path sorts them.
            TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_supply_old), out supplySoundAttribute);
            // Without the curve attribute, the sound attribute is ignored and the list stays as it
            // was.
            if (supplyCurveAttribute != null)
            {
                QvDpLwPointsSupplyList = LwCurveArrayToList(supplyCurveAttribute, supplySoundAttribute, DevicePart.Supply);
            }

            ProductAttribute extractCurveAttribute;
            ProductAttribute extractSoundAttribute;
            TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_extract), out extractCurveAttribute);
            TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_extract_old), out extractSoundAttribute);
            if (extractCurveAttribute != null)
            {
                QvDpLwPointsExtractList = LwCurveArrayToList(extractCurveAttribute, extractSoundAttribute, DevicePart.Extract);
            }

            ProductAttribute outdoorCurveAttribute;
            ProductAttribute outdoorSoundAttribute;
            TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_outdoor), out outdoorCurveAttribute);
            TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_outdoor_old), out outdoorSoundAttribute);
            if (outdoorCurveAttribute != null)
            {
                QvDpLwPointsOutdoorList = LwCurveArrayToList(outdoorCurveAttribute, outdoorSoundAttribute, DevicePart.Outdoor);
            }

            ProductAttribute exhaustCurveAttribute;
            ProductAttribute exhaustSoundAttribute;
            TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_exhaust), out exhaustCurveAttribute);
            TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_exhaust_old), out exhaustSoundAttribute);
            if (exhaustCurveAttribute != null)
            {
                // Exhaust is converted like the other ports. LwCurveArrayToList reads its
                // reference levels as outdoor-type sound points.
                QvDpLwPointsExhaustList = LwCurveArrayToList(exhaustCurveAttribute, exhaustSoundAttribute, DevicePart.Exhaust);
            }

            #endregion

            #region -- KOCT --

            //Supply
            ProductAttribute koctSupplyAttribute;
            // Each port's KOCT rows are converted in stored order with no sorting. A missing
            // attribute leaves that port's list unchanged.
            TryGetAttribute(
                eaid.GetMCName((short) AttributeID.koct_supply),
                out koctSupplyAttribute);
            if (koctSupplyAttribute != null)
            {
                KoctSupplyList = KoctArrayToList(koctSupplyAttribute, DevicePart.Supply);
            }

            //Extract
            ProductAttribute koctExtractAttribute;
            TryGetAttribute(
                eaid.GetMCName((short) AttributeID.koct_extract),
                out koctExtractAttribute);
            if (koctExtractAttribute != null)
            {
                KoctExtractList = KoctArrayToList(koctExtractAttribute, DevicePart.Extract);
            }

            //Outdoor
            ProductAttribute koctOutdoorAttribute;
            TryGetAttribute(
                eaid.GetMCName((short) AttributeID.koct_outdoor),
                out koctOutdoorAttribute);
            if (koctOutdoorAttribute != null)
            {
                KoctOutdoorList = KoctArrayToList(koctOutdoorAttribute, DevicePart.Outdoor);
            }

            //Exhaust
            ProductAttribute koctExhaustAttribute;
            TryGetAttribute(
                eaid.GetMCName((short) AttributeID.koct_exhaust),
                out koctExhaustAttribute);
            if (koctExhaustAttribute != null)
            {
                KoctExhaustList = KoctArrayToList(koctExhaustAttribute, DevicePart.Exhaust);
            }

            #endregion
        }

        /// <summary>
        /// Reverses VariantUpdateAfterRead: after the base step it refreshes the dimension data and
        /// port sizes, then writes every list back to its attribute. DeviceType must already be
        /// correct, because each writer stores an empty array for a port that IsSupply or the other
        /// checks reject.
        /// </summary>
        public override void VariantUpdateBeforeSave()
        {
            base.VariantUpdateBeforeSave();

            UpdateDNForDeviceDimData();
            UpdateConnectionPortSizes();

            // For a variant without an extract port, the stored pressure array is cleared to null
            // before the writers run. QvDpPointsExtractListToArray below then writes an empty
            // array to the extract attribute it finds.
            if (!IsExtract())
            {
                Attributes["QvDpPointsExtract"].SetValue<object[]>(null);
            }
            if (!IsSupply())
            {
                Attributes["QvDpPointsSupply"].SetValue<object[]>(null);
            }

            #region -- QvDpPoints --

            // Sorts each pressure list unless it holds a -999 value, then writes it. The sound and
            // KOCT writers below use the same port gating.
            QvDpPointsSupplyListToArray();
            QvDpPointsExtractListToArray();

            #endregion

            #region -- Sound structure --
            
            //Supply
            UpdateSupplySoundStructure();
            
            //Extract
            UpdateExtractSoundStructure();
            
            //Outdoor
            UpdateOutdoorSoundStructure();
            
            //Exhaust
            UpdateExhaustSoundStructure();

            #endregion

            #region -- KOCT --

            //Supply
            UpdateKoctSupplyStructure();

            //Extract
            UpdateKoctExtractStructure();

            //Outdoor
            UpdateKoctOutdoorStructure();

            //Exhaust
            UpdateKoctExhaustStructure();

            #endregion
            
            //Write device type to variant
            ProductAttribute deviceTypeAttribute;
            // The string form of DeviceType is written last, after all the port data.
            TryGetAttribute(
                eaid.GetMCName((short) AttributeID.device_type),
                out deviceTypeAttribute);
            if (deviceTypeAttribute != null)
            {
                // Requires Parent to be a FanProduct; otherwise the cast throws
                // InvalidCastException. A null Parent gives a NullReferenceException on the next
                // line.
                var parent = (FanProduct) this.Parent;
                string deviceType = parent.GetDeviceTypeString(DeviceType);
                // When the parent has no string for DeviceType, the value of the parent's own
                // deviceType attribute is written instead.
                if (deviceType == string.Empty)
                {
                    deviceType =
                        parent.Attributes["deviceType"].GetValue<string>();
                }
                deviceTypeAttribute.SetValue<string>(deviceType); //Write DeviceType in string format to EA ProductAttribute
            }
        }

        /// <summary>
        /// Prepares a new variant. Dimensions are taken from the model parameters first, then the
        /// dimension-data attribute is given a value.
        /// </summary>
        public override void ClassSpecificInitializationOfVariant()
        {
            UpdateDimensionsFromQmodelParams(true);

            ProductAttribute ductSizes;
            TryGetAttribute(eaid.GetMCName((short) AttributeID.air_device_dim_data), out ductSizes);
            // An existing AirDeviceDimData is left alone. Only a present attribute with a null
            // value gets a new empty object, so after initialization the attribute holds an
            // object.
            if (ductSizes != null && ductSizes.GetValue<object>() == null)
            {
                ductSizes.SetValue<object>(new AirDeviceDimData());
            }
        }

        /*
         * Method moved to QvDpPointsArrayToList()
         */
        public void SupplyCurveArrayToList(ProductAttribute attribute)
        {
            // Replaces QvDpPointsSupplyList with a new list built from the stored supply array.
            // Unlike VariantUpdateAfterRead, no sort follows. A null array gives an empty list.
            var qvDpPointsGeneralList = new List<QvDpPointsGeneral>();

            if (attribute.GetValue<object[]>() != null)
            {
                // The foreach casts each object to CQvDpPointsSupply; an element of another type
                // throws InvalidCastException.
                foreach (CQvDpPointsSupply qvdpPointsSupply in attribute.GetValue<object[]>())
                {
                    var qvDpPoint = new QvDpPointsGeneral(qvdpPointsSupply.FanSpeed, qvdpPointsSupply.Voltage,
                        qvdpPointsSupply.Qv, qvdpPointsSupply.Dp);
                    qvDpPointsGeneralList.Add(qvDpPoint);
                }
            }

            QvDpPointsSupplyList = qvDpPointsGeneralList;
        }

        /// <summary>
        ///  Convert QvDpPoints Magiqpd attribute to generic List QvDpPoints that are easily accessed
        /// </summary>
        /// <param name="attribute">ProductAttribute containing QvDpPoints</param>
        /// <param name="devicePart">Device part</param>
        /// <returns>List of QvDpPointsGeneral</returns>
        public List<QvDpPointsGeneral> QvDpPointsArrayToList(ProductAttribute attribute, DevicePart devicePart)
        {
            // Builds a new list on each call, and a null stored array gives an empty list. Outdoor
            // and Exhaust match no case, so they also return an empty list.
            var qvDpPointsGeneralList = new List<QvDpPointsGeneral>();

            switch (devicePart)
            {
                case DevicePart.Supply:
                    {
                        if (attribute.GetValue<object[]>() != null)
                        {
                            // Fan speed, voltage, Qv and Dp are copied into a QvDpPointsGeneral in
                            // stored order. An element that is not the supply type makes the
                            // foreach cast throw.
                            foreach (CQvDpPointsSupply qvdpPointsSupply in attribute.GetValue<object[]>())
                            {
                                var qvDpPoint = new QvDpPointsGeneral(qvdpPointsSupply.FanSpeed,
                                    qvdpPointsSupply.Voltage, qvdpPointsSupply.Qv, qvdpPointsSupply.Dp);
                                qvDpPointsGeneralList.Add(qvDpPoint);
                            }
                        }
                        break;
                    }

                case DevicePart.Extract:
                    {
                        if (attribute.GetValue<object[]>() != null)
                        {
                            foreach (CQvDpPointsExtract qvdpPointsExtract in attribute.GetValue<object[]>())
                            {
                                var qvDpPoint = new QvDpPointsGeneral(qvdpPointsExtract.FanSpeed,
                                    qvdpPointsExtract.Voltage, qvdpPointsExtract.Qv, qvdpPointsExtract.Dp);
                                qvDpPointsGeneralList.Add(qvDpPoint);
                            }
                        }
                        break;
                    }
            }
            return qvDpPointsGeneralList;
        }

        /// <summary>
        /// Convert QvDpLwPoints Magiqpd attribute to generic List QvDpPoints that are easily accessed
        /// </summary>
        /// <param name="qvdpLwPointsAttribute">ProductAttribute containing QvDpLwPoints</param>
        /// <param name="soundPointsAttribute">> ProductAttribute containing lw63, lw125, lw250, lw500, lw1000, lw2000, lw4000 and lw8000</param>
        /// <param name="devicePart">Device part</param>
        /// <returns>List of QvDpLwPointsGeneral</returns>
        public List<QvDpLwPointsGeneral> LwCurveArrayToList(ProductAttribute qvdpLwPointsAttribute, ProductAttribute soundPointsAttribute, DevicePart devicePart)
        {
            // Sound points count as present only when the attribute exists and holds a non-empty
            // array.
            var qvDpLwPointsGeneralList = new List<QvDpLwPointsGeneral>();
            bool isSoundPointsInUse = (soundPointsAttribute != null && soundPointsAttribute.GetValue<object[]>() != null &&
                soundPointsAttribute.GetValue<object[]>().Any());

            switch (devicePart)
            {
                case DevicePart.Supply:
                    {
                        if (qvdpLwPointsAttribute.GetValue<object[]>() != null)
                        {
                            // Curve points and sound points are paired by position: point i takes
                            // its RefLw from sound point i. With 5 curve points and 3 sound
                            // points, points 0 to 2 get their reference level and points 3 and 4
                            // get 0.
                            int soundPointIndex = 0;
                            foreach (CQvDpLwPointsSupply qvdpLwPointsSupply in qvdpLwPointsAttribute.GetValue<object[]>())
                            {
                                short refLw = 0;
                                // The bounds check stops a shorter sound array from causing an
                                // index error.
                                if (isSoundPointsInUse && soundPointIndex < soundPointsAttribute.GetValue<object[]>().Length)
                                {
                                    refLw = ((CMcrSoundPointsSupply)soundPointsAttribute.GetValue<object[]>()[soundPointIndex]).RefLw;
                                }
                                var qvdpLwPoint = new QvDpLwPointsGeneral(qvdpLwPointsSupply.FanSpeed, refLw,
                                qvdpLwPointsSupply.Qv, qvdpLwPointsSupply.Dp, qvdpLwPointsSupply.Lw63,
                                qvdpLwPointsSupply.Lw125, qvdpLwPointsSupply.Lw250, qvdpLwPointsSupply.Lw500,
                                qvdpLwPointsSupply.Lw1000, qvdpLwPointsSupply.Lw2000, qvdpLwPointsSupply.Lw4000,
                                qvdpLwPointsSupply.Lw8000);

                                qvDpLwPointsGeneralList.Add(qvdpLwPoint);
                                soundPointIndex++;
                            }
                        }
                        break;
                    }

                case DevicePart.Extract:
                    {
                        if (qvdpLwPointsAttribute.GetValue<object[]>() != null)
                        {
                            int soundPointIndex = 0;
                            foreach (CQvDpLwPointsExtract qvdpLwPointsExtract in qvdpLwPointsAttribute.GetValue<object[]>())
                            {
                                short refLw = 0;
                                if (isSoundPointsInUse && soundPointIndex < soundPointsAttribute.GetValue<object[]>().Length)
                                {
                                    // The extract branch reads reference levels as
                                    // CMcrSoundPointsExtract, the type UpdateExtractSoundStructure
                                    // writes.
                                    refLw = ((CMcrSoundPointsExtract)soundPointsAttribute.GetValue<object[]>()[soundPointIndex]).RefLw;
                                }
                                var qvdpLwPoints = new QvDpLwPointsGeneral(qvdpLwPointsExtract.FanSpeed, refLw,
                                qvdpLwPointsExtract.Qv, qvdpLwPointsExtract.Dp, qvdpLwPointsExtract.Lw63,
                                qvdpLwPointsExtract.Lw125, qvdpLwPointsExtract.Lw250, qvdpLwPointsExtract.Lw500,
                                qvdpLwPointsExtract.Lw1000, qvdpLwPointsExtract.Lw2000, qvdpLwPointsExtract.Lw4000,
                                qvdpLwPointsExtract.Lw8000);

                                qvDpLwPointsGeneralList.Add(qvdpLwPoints);
                                soundPointIndex++;
                            }
                        }
                        break;
                    }

                case DevicePart.Outdoor:
                    {
                        if (qvdpLwPointsAttribute.GetValue<object[]>() != null)
                        {
                            int soundPointIndex = 0;
                            foreach (CQvDpLwPointsOutdoor qvdpLwPointsOutdoor in qvdpLwPointsAttribute.GetValue<object[]>())
                            {
                                short refLw = 0;
                                if (isSoundPointsInUse && soundPointIndex < soundPointsAttribute.GetValue<object[]>().Length)
                                {
                                    refLw = ((CMcrSoundPointsOutdoor)soundPointsAttribute.GetValue<object[]>()[soundPointIndex]).RefLw;
                                }
                                var qvdpLwPoints = new QvDpLwPointsGeneral(qvdpLwPointsOutdoor.FanSpeed, refLw,
                                qvdpLwPointsOutdoor.Qv, qvdpLwPointsOutdoor.Dp, qvdpLwPointsOutdoor.Lw63,
                                qvdpLwPointsOutdoor.Lw125, qvdpLwPointsOutdoor.Lw250, qvdpLwPointsOutdoor.Lw500,
                                qvdpLwPointsOutdoor.Lw1000, qvdpLwPointsOutdoor.Lw2000, qvdpLwPointsOutdoor.Lw4000,
                                qvdpLwPointsOutdoor.Lw8000);

                                qvDpLwPointsGeneralList.Add(qvdpLwPoints);
                                soundPointIndex++;
                            }
                        }
                        break;
                    }

                case DevicePart.Exhaust:
                    {
                        if (qvdpLwPointsAttribute.GetValue<object[]>() != null)
                        {
                            int soundPointIndex = 0;
                            foreach (CQvDpLwPointsExhaust qvdpLwPointsExhaust in qvdpLwPointsAttribute.GetValue<object[]>())
                            {
                                short refLw = 0;
                                if (isSoundPointsInUse && soundPointIndex < soundPointsAttribute.GetValue<object[]>().Length)
                                {
                                    // The exhaust branch reads sound points as
                                    // CMcrSoundPointsOutdoor, the same type
                                    // UpdateExhaustSoundStructure writes into the exhaust sound
                                    // attribute.
                                    refLw = ((CMcrSoundPointsOutdoor)soundPointsAttribute.GetValue<object[]>()[soundPointIndex]).RefLw;
                                }
                                var qvdpLwPoints = new QvDpLwPointsGeneral(qvdpLwPointsExhaust.FanSpeed, refLw,
                                qvdpLwPointsExhaust.Qv, qvdpLwPointsExhaust.Dp, qvdpLwPointsExhaust.Lw63,
                                qvdpLwPointsExhaust.Lw125, qvdpLwPointsExhaust.Lw250, qvdpLwPointsExhaust.Lw500,
                                qvdpLwPointsExhaust.Lw1000, qvdpLwPointsExhaust.Lw2000, qvdpLwPointsExhaust.Lw4000,
                                qvdpLwPointsExhaust.Lw8000);

                                qvDpLwPointsGeneralList.Add(qvdpLwPoints);
                                soundPointIndex++;
                            }
                        }
                        break;
                    }
            }
            return qvDpLwPointsGeneralList;
        }

        /// <summary>
        /// Convert KOCT Magiqpd attribute to generic List KoctGeneral that are easily accessed
        /// </summary>
        /// <param name="attribute">ProductAttribute containing KOCT values</param>
        /// <param name="devicePart">Device part</param>
        /// <returns>List of KoctGeneral</returns>
        public List<KoctGeneral> KoctArrayToList(ProductAttribute attribute, DevicePart devicePart)
        {
            // Has the same shape as QvDpPointsArrayToList but handles all four ports. Each stored
            // row's a value and eight band levels go into a KoctGeneral, in stored order. A null
            // array gives an empty list.
            var koctGeneralList = new List<KoctGeneral>();

            switch (devicePart)
            {
                case DevicePart.Supply:
                {
                    if (attribute.GetValue<object[]>() != null)
                    {
                        // Each element is cast to the supply KOCT type; an element of any other
                        // type throws InvalidCastException.
                        foreach (CMcrKoctSupply koctSupply in attribute.GetValue<object[]>())
                        {
                            var koct = new KoctGeneral(koctSupply.a, koctSupply.Lw63,
                                koctSupply.Lw125, koctSupply.Lw250, koctSupply.Lw500,
                                koctSupply.Lw1000, koctSupply.Lw2000, koctSupply.Lw4000,
                                koctSupply.Lw8000);
                            koctGeneralList.Add(koct);
                        }
                    }
                    break;
                }

                case DevicePart.Extract:
                {
                    if (attribute.GetValue<object[]>() != null)
                    {
                        foreach (CMcrKoctExtract koctExtract in attribute.GetValue<object[]>())
                        {
                            var koct = new KoctGeneral(koctExtract.a, koctExtract.Lw63,
                                koctExtract.Lw125, koctExtract.Lw250, koctExtract.Lw500,
                                koctExtract.Lw1000, koctExtract.Lw2000, koctExtract.Lw4000,
                                koctExtract.Lw8000);
                            koctGeneralList.Add(koct);
                        }
                    }
                    break;
                }

                case DevicePart.Outdoor:
                {
                    if (attribute.GetValue<object[]>() != null)
                    {
                        foreach (CMcrKoctOutdoor koctOutdoor in attribute.GetValue<object[]>())
                        {
                            var koct = new KoctGeneral(koctOutdoor.a, koctOutdoor.Lw63,
                                koctOutdoor.Lw125, koctOutdoor.Lw250, koctOutdoor.Lw500,
                                koctOutdoor.Lw1000, koctOutdoor.Lw2000, koctOutdoor.Lw4000,
                                koctOutdoor.Lw8000);
                            koctGeneralList.Add(koct);
                        }
                    }
                    break;
                }

                case DevicePart.Exhaust:
                {
                    if (attribute.GetValue<object[]>() != null)
                    {
                        foreach (CMcrKoctExhaust koctExhaust in attribute.GetValue<object[]>())
                        {
                            var koct = new KoctGeneral(koctExhaust.a, koctExhaust.Lw63,
                                koctExhaust.Lw125, koctExhaust.Lw250, koctExhaust.Lw500,
                                koctExhaust.Lw1000, koctExhaust.Lw2000, koctExhaust.Lw4000,
                                koctExhaust.Lw8000);
                            koctGeneralList.Add(koct);
                        }
                    }
                    break;
                }
            }
            return koctGeneralList;
        }

        /// <summary>
        /// Update DN fields in DeviceDimData attribute
        /// </summary>
        public override void UpdateDNForDeviceDimData()
        {
            ProductAttribute deviceDimDataAttrib;
            // The attribute must exist, because GetValue is called on it without a null check. A
            // null stored value is replaced by a new AirDeviceDimData, which is then written back.
            TryGetAttribute(eaid.GetMCName((short) AttributeID.air_device_dim_data), out deviceDimDataAttrib);
            var deviceDimData = (AirDeviceDimData) deviceDimDataAttrib.GetValue<object>() ?? new AirDeviceDimData();
            // The function code is set to 40 on every call, whatever the port data holds.
            deviceDimData.Fnc = 40;
            
            //Check if ConnectionPortSizes contains a supply connection (ID 200-299)
            List<ConnectionPortSizes> connectionPortSizeList = GetConnectionPortSizeList(false);
            // The presence test only checks that some port has an ID in the 200-299 range. The
            // sizes are taken from the first such port in the list.
            ConnectionPortSizes connectionPortSizeSupply = connectionPortSizeList.FirstOrDefault(cs => cs.connectionpointID >= 200 && cs.connectionpointID < 300); //AHU_Supply
            // If no port has an ID in 200-299, d1 and d2 keep their earlier values, but the object
            // is still written back with the function code set.
            if (connectionPortSizeSupply != null)
            {
                // Shape 0 is circular: the diameter comes from b and d2 is zeroed. Any other shape
                // is treated as rectangular; for example, b = 500 and h = 300 give d1 = 500 and d2
                // = 300.
                if (connectionPortSizeSupply.shape == 0) //Circular
                {
                    deviceDimData.d1 = (short)connectionPortSizeSupply.b;
                    deviceDimData.d2 = 0;
                }
                else //Rectangular
                {
                    deviceDimData.d1 = (short)connectionPortSizeSupply.b;
                    deviceDimData.d2 = (short)connectionPortSizeSupply.h;
                }
            }
            deviceDimDataAttrib.SetValue<object>(deviceDimData);
        }

        /// <summary>
        /// Method returns true if variant Device Function contains Supply port
        /// </summary>
        /// <returns>boolean value if VariantDeviceFunction has supply port</returns>
        public bool IsSupply()
        {
            // Supply ports exist for AHU_SUP_EXH, AHU_SUP, DUCTFAN, FAN_SUP and FAN_ONE_SYSTEM.
            // Every other device type returns false.
            if (DeviceType == FanProduct.DeviceType.AHU_SUP_EXH
               || DeviceType == FanProduct.DeviceType.AHU_SUP
               || DeviceType == FanProduct.DeviceType.DUCTFAN
               || DeviceType == FanProduct.DeviceType.FAN_SUP
               || DeviceType == FanProduct.DeviceType.FAN_ONE_SYSTEM)
            {
                return true;
            }
            return false;
        }

		/// <summary>
        /// Method returns true if variant Device Function contains Extract port
        /// </summary>
        /// <returns>boolean value if VariantDeviceFunction has extract port</returns>
        public bool IsExtract()
        {
            // ROOFFAN counts as extract but not exhaust, while DUCTFAN and FAN_ONE_SYSTEM count as
            // supply but not outdoor. Only AHU_SUP_EXH passes all four checks.
            if (DeviceType == FanProduct.DeviceType.AHU_SUP_EXH
               || DeviceType == FanProduct.DeviceType.AHU_EXH
               || DeviceType == FanProduct.DeviceType.ROOFFAN
               || DeviceType == FanProduct.DeviceType.FAN_EXH)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Method returns true if variant Device Function contains outdoor port
        /// </summary>
        /// <returns>boolean value if VariantDeviceFunction has outdoor port</returns>
        public bool IsOutdoor()
        {
            // Outdoor ports exist only for AHU_SUP_EXH, AHU_SUP and FAN_SUP, so the outdoor sound
            // and KOCT writers store empty arrays for every other type.
            if (DeviceType == FanProduct.DeviceType.AHU_SUP_EXH
               || DeviceType == FanProduct.DeviceType.AHU_SUP
               || DeviceType == FanProduct.DeviceType.FAN_SUP)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Method returns true if variant Device Function contains exhaust port
        /// </summary>
        /// <returns>boolean value if VariantDeviceFunction has exhaust port</returns>
        public bool IsExhaust()
        {
            // Exhaust ports exist only for AHU_SUP_EXH, AHU_EXH and FAN_EXH. ROOFFAN is excluded
            // here even though IsExtract accepts it.
            if (DeviceType == FanProduct.DeviceType.AHU_SUP_EXH
               || DeviceType == FanProduct.DeviceType.AHU_EXH
               || DeviceType == FanProduct.DeviceType.FAN_EXH)
            {
                return true;
            }
            return false;
        }

        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null,
            uint? cloneClassID = default(uint?), List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
        {
            // T is not passed on: the base clone is always asked for a FanVariant. The optional
            // selections and the updateAfterRead flag pass through unchanged.
            return base.Clone<FanVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
        }

        #region -- QvDpPoints methods --

        /// <summary>
        /// Writes QvDpPointsSupplyList to the supply pressure attribute. A -999 in the Qv or Dp of
        /// any point skips the sort, and a point is written unless both its Qv and Dp are -999. For
        /// example, (Qv 100, Dp -999) is still written, but the list keeps its current order.
        /// </summary>
        private void QvDpPointsSupplyListToArray()
        {
            List<CQvDpPointsSupply> qvDpPointsSupplyReadyToWrite = new List<CQvDpPointsSupply>();
            ProductAttribute supplyPointsAttribute;
            if (QvDpPointsSupplyList != null)
            {
                bool isInputValid = true;
                foreach (var qvDpPoint in QvDpPointsSupplyList)
                {
                    // One such point is enough to mark the whole list as unsortable. The loop
                    // keeps going, but the flag cannot turn true again.
                    if (qvDpPoint.Qv == -999f || qvDpPoint.Dp == -999f)
                    {
                        isInputValid = false;
                    }
                }

                if (isInputValid)
                {
                    //SORT
                    //Sort before using, because of interpolation functions
                    List<QvDpPointsGeneral> newSortedSupplyCurve = new List<QvDpPointsGeneral>();
                    newSortedSupplyCurve.AddRange(QvDpPointsSupplyList
                        .OrderBy(x => x.FanSpeed)
                        .ThenBy(x => x.Qv));

                    // The sort happens in place, so callers that hold QvDpPointsSupplyList see the
                    // new order too.
                    QvDpPointsSupplyList.Clear();
                    QvDpPointsSupplyList.AddRange(newSortedSupplyCurve);
                }

                foreach (var qvDpPoints in QvDpPointsSupplyList)
                {
                    // Only a point whose Qv and Dp are both -999 is dropped.
                    if (qvDpPoints.Dp != -999f || qvDpPoints.Qv != -999f)
                    {
                        var qvDpPointSupply = new CQvDpPointsSupply()
                        {
                            Dp = qvDpPoints.Dp,
                            Qv = qvDpPoints.Qv,
                            FanSpeed = qvDpPoints.FanSpeed,
                            Voltage = qvDpPoints.Voltage
                        };

                        qvDpPointsSupplyReadyToWrite.Add(qvDpPointSupply);
                    }
                }
            }
            // If the attribute is absent, nothing is written. Otherwise a variant without a supply
            // port gets an empty array, not null.
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_points_supply), out supplyPointsAttribute))
            {
                if (IsSupply())
                {
                    supplyPointsAttribute.SetValue<object[]>(qvDpPointsSupplyReadyToWrite.ToArray());
                }
                else
                {
                    supplyPointsAttribute.SetValue<object[]>(new List<CQvDpPointsSupply>().ToArray());
                }
            }
        }

        /// <summary>
        /// Does the same for the extract port, with the same -999 and sorting rules, gated by
        /// IsExtract.
        /// </summary>
        private void QvDpPointsExtractListToArray()
        {
            List<CQvDpPointsExtract> qvDpPointsExtractReadyToWrite = new List<CQvDpPointsExtract>();
            ProductAttribute extractPointsAttribute;
            if (QvDpPointsExtractList != null)
            {
                bool isInputValid = true;
                foreach (var qvDpPoint in QvDpPointsExtractList)
                {
                    if (qvDpPoint.Qv == -999f || qvDpPoint.Dp == -999f)
                    {
                        isInputValid = false;
                    }
                }

                if (isInputValid)
                {
                    //SORT
                    //Sort before using, because of interpolation functions
                    List<QvDpPointsGeneral> newSortedExtractCurve = new List<QvDpPointsGeneral>();
                    newSortedExtractCurve.AddRange(QvDpPointsExtractList
                        .OrderBy(x => x.FanSpeed)
                        .ThenBy(x => x.Qv));

                    QvDpPointsExtractList.Clear();
                    QvDpPointsExtractList.AddRange(newSortedExtractCurve);
                }

                foreach (var qvDpPoints in QvDpPointsExtractList)
                {
                    if (qvDpPoints.Dp != -999f || qvDpPoints.Qv != -999f)
                    {
                        var qvDpPointExtract = new CQvDpPointsExtract()
                        {
                            Dp = qvDpPoints.Dp,
                            Qv = qvDpPoints.Qv,
                            FanSpeed = qvDpPoints.FanSpeed,
                            Voltage = qvDpPoints.Voltage
                        };

                        qvDpPointsExtractReadyToWrite.Add(qvDpPointExtract);
                    }
                }
            }
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_points_extract), out extractPointsAttribute))
            {
                if (IsExtract())
                {
                    // The extract pressure array is stored only when DeviceType has an extract
                    // port.
                    extractPointsAttribute.SetValue<object[]>(qvDpPointsExtractReadyToWrite.ToArray());
                }
                else
                {
                    extractPointsAttribute.SetValue<object[]>(new List<CQvDpPointsExtract>().ToArray());
                }
            }
        }

        #endregion

        #region -- Sound structure methods --

        /// <summary>
        /// Fill CQvDpLwPointsSupply structure
        /// </summary>
        /// <param name="qvdplwPointsGeneral">QvDpLwPoints with Qv, Dp and LW63-LW8000 values</param>
        /// <returns></returns>
        private CQvDpLwPointsSupply SetSoundSupplyStructure(QvDpLwPointsGeneral qvdplwPointsGeneral)
        {
            // Builds the stored supply sound point from a general point. The extract, outdoor and
            // exhaust writers also call it and then copy the result into their own types.
            var tempQvDpLwSupplyPoint = new CQvDpLwPointsSupply()
            {
                Dp = qvdplwPointsGeneral.DpAsFloat,
                Qv = qvdplwPointsGeneral.QvAsFloat,
                FanSpeed = qvdplwPointsGeneral.FanSpeedAsFloat,
            };

            // Each band level is clamped below at 0, so -3 and 0 both store 0. Positive values are
            // cast to byte; above 255, the default unchecked cast keeps only the low eight bits,
            // so 300 stores 44.
            if (qvdplwPointsGeneral.Lw63AsLong <= 0)
            {
                tempQvDpLwSupplyPoint.Lw63 = 0; 
            }
            else
            {
                tempQvDpLwSupplyPoint.Lw63 = (byte)qvdplwPointsGeneral.Lw63AsLong;
            }

            if (qvdplwPointsGeneral.Lw125AsLong <= 0)
            {
                tempQvDpLwSupplyPoint.Lw125 = 0;
            }
            else
            {
                tempQvDpLwSupplyPoint.Lw125 = (byte)qvdplwPointsGeneral.Lw125AsLong;
            }

            if (qvdplwPointsGeneral.Lw250AsLong <= 0)
            {
                tempQvDpLwSupplyPoint.Lw250 = 0;
            }
            else
            {
                tempQvDpLwSupplyPoint.Lw250 = (byte)qvdplwPointsGeneral.Lw250AsLong;
            }

            if (qvdplwPointsGeneral.Lw500AsLong <= 0)
            {
                tempQvDpLwSupplyPoint.Lw500 = 0;
            }
            else
            {
                tempQvDpLwSupplyPoint.Lw500 = (byte)qvdplwPointsGeneral.Lw500AsLong;
            }

            if (qvdplwPointsGeneral.Lw1000AsLong <= 0)
            {
                tempQvDpLwSupplyPoint.Lw1000 = 0;
            }
            else
            {
                tempQvDpLwSupplyPoint.Lw1000 = (byte)qvdplwPointsGeneral.Lw1000AsLong;
            }

            if (qvdplwPointsGeneral.Lw2000AsLong <= 0)
            {
                tempQvDpLwSupplyPoint.Lw2000 = 0;
            }
            else
            {
                tempQvDpLwSupplyPoint.Lw2000 = (byte)qvdplwPointsGeneral.Lw2000AsLong;
            }

            if (qvdplwPointsGeneral.Lw4000AsLong <= 0)
            {
                tempQvDpLwSupplyPoint.Lw4000 = 0;
            }
            else
            {
                tempQvDpLwSupplyPoint.Lw4000 = (byte)qvdplwPointsGeneral.Lw4000AsLong;
            }

            if (qvdplwPointsGeneral.Lw8000AsLong <= 0)
            {
                tempQvDpLwSupplyPoint.Lw8000 = 0;
            }
            else
            {
                tempQvDpLwSupplyPoint.Lw8000 = (byte)qvdplwPointsGeneral.Lw8000AsLong;
            }

            return tempQvDpLwSupplyPoint;
        }

        /// <summary>
        /// Writes the supply sound curve and, when they are used, its reference levels to two
        /// attributes. The reference-level array is written only if some point has a RefLw above 0.
        /// It then gets one entry per written curve point, in the same order, which is the
        /// positional pairing LwCurveArrayToList expects on read.
        /// </summary>
        private void UpdateSupplySoundStructure()
        {
            List<CQvDpLwPointsSupply> qvDpLwPointsSupplyReadyToWrite = new List<CQvDpLwPointsSupply>();
            List<CMcrSoundPointsSupply> soundPointsSupplyReadyToWrite = new List<CMcrSoundPointsSupply>();
            // IsSoundPointsInUse iterates the list before the null check below, so the list must
            // not be null here; the constructor starts it empty.
            bool isSoundPointsInUse = IsSoundPointsInUse(QvDpLwPointsSupplyList);
            ProductAttribute supplyCurveAttribute;
            ProductAttribute supplySoundAttribute;
            if (QvDpLwPointsSupplyList != null)
            {
                bool isInputValid = true;
                foreach (var qvdplwPointsGeneral in QvDpLwPointsSupplyList)
                {
                    if (qvdplwPointsGeneral.QvAsFloat == -999f ||
                        qvdplwPointsGeneral.DpAsFloat == -999f)
                    {
                        isInputValid = false;
                    }
                }

                // Follows the same -999 rule as the pressure writers: any such Qv or Dp leaves the
                // list unsorted, and a point is skipped only when both values are -999.
                if (isInputValid)
                {
                    //SORT
                    //Sort before using, because of interpolation functions
                    List<QvDpLwPointsGeneral> newSortedSupplyCurve = new List<QvDpLwPointsGeneral>();
                    newSortedSupplyCurve.AddRange(QvDpLwPointsSupplyList
                        .OrderBy(x => x.FanSpeedAsFloat)
                        .ThenBy(x => x.QvAsFloat));

                    QvDpLwPointsSupplyList.Clear();
                    QvDpLwPointsSupplyList.AddRange(newSortedSupplyCurve);
                }

                foreach (QvDpLwPointsGeneral qvdplwPointsSupply in QvDpLwPointsSupplyList)
                {
                    // Each written curve point adds a matching sound point at the same time, so
                    // the two arrays keep equal lengths and the same order.
                    if (qvdplwPointsSupply.DpAsFloat != -999f || qvdplwPointsSupply.QvAsFloat != -999f)
					{
                        CQvDpLwPointsSupply tempQvDpLwSupplyPoint = SetSoundSupplyStructure(qvdplwPointsSupply);
						qvDpLwPointsSupplyReadyToWrite.Add(tempQvDpLwSupplyPoint);

                        if (isSoundPointsInUse)
                        {
                            // The sound point takes the fan speed as its a value and RefLw cast to
                            // byte.
                            var tempCMcrSoundPointsSupply = new CMcrSoundPointsSupply()
                            {
                                a = qvdplwPointsSupply.FanSpeedAsFloat,
                                RefLw = (byte)qvdplwPointsSupply.RefLwAsLong,
                            };
                            soundPointsSupplyReadyToWrite.Add(tempCMcrSoundPointsSupply);
                        }
					}
                }
            }
            // A port that DeviceType lacks gets empty arrays in both attributes, even if its list
            // holds points.
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_supply), out supplyCurveAttribute))
            {
                if (IsSupply())
                {
                    supplyCurveAttribute.SetValue<object[]>(qvDpLwPointsSupplyReadyToWrite.ToArray());
                }
                else
                {
                    supplyCurveAttribute.SetValue<object[]>(
                        new List<CQvDpLwPointsSupply>().ToArray());
                }
            }
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_supply_old), out supplySoundAttribute))
            {
                if (IsSupply())
                {
                    supplySoundAttribute.SetValue<object[]>(soundPointsSupplyReadyToWrite.ToArray());
                }
                else
                {
                    supplySoundAttribute.SetValue<object[]>(
                        new List<CMcrSoundPointsSupply>().ToArray());
                }
            }
        }

        /// <summary>
        /// Runs the same steps as UpdateSupplySoundStructure for the extract port, gated by
        /// IsExtract.
        /// </summary>
        private void UpdateExtractSoundStructure()
        {
            List<CQvDpLwPointsExtract> qvDpLwPointsExtractReadyToWrite = new List<CQvDpLwPointsExtract>();
            List<CMcrSoundPointsExtract> soundPointsExtractReadyToWrite = new List<CMcrSoundPointsExtract>();
            bool isSoundPointsInUse = IsSoundPointsInUse(QvDpLwPointsExtractList);
            ProductAttribute extractCurveAttribute;
            ProductAttribute extractSoundAttribute;
            if (QvDpLwPointsExtractList != null)
            {
                bool isInputValid = true;
                foreach (var qvdplwPointsGeneral in QvDpLwPointsExtractList)
                {
                    if (qvdplwPointsGeneral.QvAsFloat == -999f ||
                        qvdplwPointsGeneral.DpAsFloat == -999f)
                    {
                        isInputValid = false;
                    }
                }

                if (isInputValid)
                {
                    //SORT
                    //Sort before using, because of interpolation functions
                    List<QvDpLwPointsGeneral> newSortedExtractCurve = new List<QvDpLwPointsGeneral>();
                    newSortedExtractCurve.AddRange(QvDpLwPointsExtractList
                        .OrderBy(x => x.FanSpeedAsFloat)
                        .ThenBy(x => x.QvAsFloat));

                    QvDpLwPointsExtractList.Clear();
                    QvDpLwPointsExtractList.AddRange(newSortedExtractCurve);
                }

                foreach (QvDpLwPointsGeneral qvdplwPointsExtract in QvDpLwPointsExtractList)
                {
                    if (qvdplwPointsExtract.DpAsFloat != -999f || qvdplwPointsExtract.QvAsFloat != -999f)
					{
                        // The point is built with the supply helper so the clamping of band levels
                        // is shared. CommonUtils.CopyObject then copies its values into a
                        // CQvDpLwPointsExtract.
                        CQvDpLwPointsSupply tempCQvDpLwSupplyPoint = SetSoundSupplyStructure(qvdplwPointsExtract);
                        var tempCQvDpLwExtractPoint = new CQvDpLwPointsExtract();
                        CommonUtils.CopyObject<CQvDpLwPointsExtract>(tempCQvDpLwSupplyPoint, ref tempCQvDpLwExtractPoint);
						qvDpLwPointsExtractReadyToWrite.Add(tempCQvDpLwExtractPoint);

                        if (isSoundPointsInUse)
                        {
                            var tempCMcrSoundPointsExtract = new CMcrSoundPointsExtract()
                            {
                                a = qvdplwPointsExtract.FanSpeedAsFloat,
                                RefLw = (byte)qvdplwPointsExtract.RefLwAsLong,
                            };
                            soundPointsExtractReadyToWrite.Add(tempCMcrSoundPointsExtract);
                        }
					}
                }
            }
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_extract), out extractCurveAttribute))
            {
                if (IsExtract())
                {
                    extractCurveAttribute.SetValue<object[]>(qvDpLwPointsExtractReadyToWrite.ToArray());
                }
                else
                {
                    extractCurveAttribute.SetValue<object[]>(
                       new List<CQvDpLwPointsExtract>()
                           .ToArray());
                }
            }
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_extract_old), out extractSoundAttribute))
            {
                if (IsExtract())
                {
                    // The reference levels are written only for an extract port. An unused list
                    // still writes an empty array, because the list was left empty.
                    extractSoundAttribute.SetValue<object[]>(soundPointsExtractReadyToWrite.ToArray());
                }
                else
                {
                    extractSoundAttribute.SetValue<object[]>(
                        new List<CMcrSoundPointsExtract>().ToArray());
                }
            }
        }

        /// <summary>
        /// Runs the same steps for the outdoor port, gated by IsOutdoor.
        /// </summary>
        private void UpdateOutdoorSoundStructure()
        {
            List<CQvDpLwPointsOutdoor> qvDpLwPointsOutdoorReadyToWrite = new List<CQvDpLwPointsOutdoor>();
            List<CMcrSoundPointsOutdoor> soundPointsOutdoorReadyToWrite = new List<CMcrSoundPointsOutdoor>();
            bool isSoundPointsInUse = IsSoundPointsInUse(QvDpLwPointsOutdoorList);
            ProductAttribute outdoorCurveAttribute;
            ProductAttribute outdoorSoundAttribute;
            if (QvDpLwPointsOutdoorList != null)
            {
                bool isInputValid = true;
                foreach (var qvdplwPointsGeneral in QvDpLwPointsOutdoorList)
                {
                    if (qvdplwPointsGeneral.QvAsFloat == -999f ||
                        qvdplwPointsGeneral.DpAsFloat == -999f)
                    {
                        isInputValid = false;
                    }
                }

                if (isInputValid)
                {
                    //SORT
                    //Sort before using, because of interpolation functions
                    List<QvDpLwPointsGeneral> newSortedOutdoorCurve = new List<QvDpLwPointsGeneral>();
                    newSortedOutdoorCurve.AddRange(QvDpLwPointsOutdoorList
                        .OrderBy(x => x.FanSpeedAsFloat)
                        .ThenBy(x => x.QvAsFloat));

                    QvDpLwPointsOutdoorList.Clear();
                    QvDpLwPointsOutdoorList.AddRange(newSortedOutdoorCurve);
                }

                foreach (QvDpLwPointsGeneral qvdplwPointsOutdoor in QvDpLwPointsOutdoorList)
                {
                    if (qvdplwPointsOutdoor.DpAsFloat != -999f || qvdplwPointsOutdoor.QvAsFloat != -999f)
                    {
                        CQvDpLwPointsSupply tempCQvDpLwSupplyPoint = SetSoundSupplyStructure(qvdplwPointsOutdoor);
                        var tempCQvDpLwOutdoorPoint = new CQvDpLwPointsOutdoor();
                        // The values go through the supply helper and are copied into the outdoor
                        // point type, so the clamping rules match the other ports.
                        CommonUtils.CopyObject<CQvDpLwPointsOutdoor>(tempCQvDpLwSupplyPoint, ref tempCQvDpLwOutdoorPoint);
                        qvDpLwPointsOutdoorReadyToWrite.Add(tempCQvDpLwOutdoorPoint);

                        if (isSoundPointsInUse)
                        {
                            var tempCMcrSoundPointsOutdoor = new CMcrSoundPointsOutdoor()
                            {
                                a = qvdplwPointsOutdoor.FanSpeedAsFloat,
                                RefLw = (byte)qvdplwPointsOutdoor.RefLwAsLong,
                            };
                            soundPointsOutdoorReadyToWrite.Add(tempCMcrSoundPointsOutdoor);
                        }
                    }
                }
            }
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_outdoor), out outdoorCurveAttribute))
            {
                if (IsOutdoor())
                {
                    outdoorCurveAttribute.SetValue<object[]>(qvDpLwPointsOutdoorReadyToWrite.ToArray());
                }
                else
                {
                    outdoorCurveAttribute.SetValue<object[]>(
                        new List<CQvDpLwPointsOutdoor>().ToArray());
                }
            }
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_outdoor_old), out outdoorSoundAttribute))
            {
                if (IsOutdoor())
                {
                    outdoorSoundAttribute.SetValue<object[]>(soundPointsOutdoorReadyToWrite.ToArray());
                }
                else
                {
                    outdoorSoundAttribute.SetValue<object[]>(
                        new List<CMcrSoundPointsOutdoor>().ToArray());
                }
            }
        }

        /// <summary>
        /// Runs the same steps for the exhaust port, gated by IsExhaust. The reference levels are
        /// stored as CMcrSoundPointsOutdoor objects, the type LwCurveArrayToList casts to when
        /// reading exhaust.
        /// </summary>
        private void UpdateExhaustSoundStructure()
        {
            List<CQvDpLwPointsExhaust> qvDpLwPointsExhaustReadyToWrite = new List<CQvDpLwPointsExhaust>();
            List<CMcrSoundPointsOutdoor> soundPointsExhaustReadyToWrite = new List<CMcrSoundPointsOutdoor>();
            bool isSoundPointsInUse = IsSoundPointsInUse(QvDpLwPointsExhaustList);
            ProductAttribute exhaustCurveAttribute;
            ProductAttribute exhaustSoundAttribute;
            if (QvDpLwPointsExhaustList != null)
            {
                bool isInputValid = true;
                foreach (var qvdplwPointsGeneral in QvDpLwPointsExhaustList)
                {
                    if (qvdplwPointsGeneral.QvAsFloat == -999f ||
                        qvdplwPointsGeneral.DpAsFloat == -999f)
                    {
                        isInputValid = false;
                    }
                }

                if (isInputValid)
                {
                    //SORT
                    //Sort before using, because of interpolation functions
                    List<QvDpLwPointsGeneral> newSortedExhaustCurve = new List<QvDpLwPointsGeneral>();
                    newSortedExhaustCurve.AddRange(QvDpLwPointsExhaustList
                        .OrderBy(x => x.FanSpeedAsFloat)
                        .ThenBy(x => x.QvAsFloat));

                    QvDpLwPointsExhaustList.Clear();
                    QvDpLwPointsExhaustList.AddRange(newSortedExhaustCurve);
                }

                foreach (QvDpLwPointsGeneral qvdplwPointsExhaust in QvDpLwPointsExhaustList)
                {
                    if (qvdplwPointsExhaust.DpAsFloat != -999f || qvdplwPointsExhaust.QvAsFloat != -999f)
                    {
                        CQvDpLwPointsSupply tempCQvDpLwSupplyPoint = SetSoundSupplyStructure(qvdplwPointsExhaust);
                        var tempCQvDpLwExhaustPoint = new CQvDpLwPointsExhaust();
                        CommonUtils.CopyObject<CQvDpLwPointsExhaust>(tempCQvDpLwSupplyPoint, ref tempCQvDpLwExhaustPoint);
                        qvDpLwPointsExhaustReadyToWrite.Add(tempCQvDpLwExhaustPoint);

                        if (isSoundPointsInUse)
                        {
                            var tempCMcrSoundPointsOutdoor = new CMcrSoundPointsOutdoor()
                            {
                                a = qvdplwPointsExhaust.FanSpeedAsFloat,
                                RefLw = (byte)qvdplwPointsExhaust.RefLwAsLong,
                            };
                            soundPointsExhaustReadyToWrite.Add(tempCMcrSoundPointsOutdoor);
                        }
                    }
                }
            }
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_exhaust), out exhaustCurveAttribute))
            {
                if (IsExhaust())
                {
                    exhaustCurveAttribute.SetValue<object[]>(qvDpLwPointsExhaustReadyToWrite.ToArray());
                }
                else
                {
                    exhaustCurveAttribute.SetValue<object[]>(
                        new List<CQvDpLwPointsExhaust>().ToArray());
                }
            }
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.qv_dp_lw_points_exhaust_old), out exhaustSoundAttribute))
            {
                if (IsExhaust())
                {
                    exhaustSoundAttribute.SetValue<object[]>(soundPointsExhaustReadyToWrite.ToArray());
                }
                else
                {
                    exhaustSoundAttribute.SetValue<object[]>(
                        new List<CMcrSoundPointsOutdoor>().ToArray());
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one point has a RefLw above 0. An empty list gives false, so no
        /// reference-level entries are written for it.
        /// </summary>
        private bool IsSoundPointsInUse(List<QvDpLwPointsGeneral> qvdpLwPointsGeneralList)
        {
            bool isSoundPointsInUse = false;
            foreach (var qvDpLwPoints in qvdpLwPointsGeneralList)
            {
                if (qvDpLwPoints.RefLwAsLong > 0)
                {
                    isSoundPointsInUse = true;
                    break;
                }
            }
            return isSoundPointsInUse;
        }

        #endregion

        #region -- KOCT structure --

        /// <summary>
        /// Writes KOCT rows in list order, with no sorting and no -999 check across the list. A row
        /// is skipped only when both a and Lw63 are -999. Band levels are cast to short, which
        /// keeps values from -32768 to 32767 unchanged.
        /// </summary>
        private void UpdateKoctSupplyStructure()
        {
            List<CMcrKoctSupply> koctSupplyReadyToWrite = new List<CMcrKoctSupply>();
            ProductAttribute koctSupplyAttribute;
            if (KoctSupplyList != null)
            {
                foreach (KoctGeneral koctSupply in KoctSupplyList)
                {
                    if (koctSupply.AAsFloat != -999f || koctSupply.Lw63AsLong != -999)
                    {
                        var tempKoctSupply = new CMcrKoctSupply()
                        {
                            a = koctSupply.AAsFloat,
                            Lw63 = (short)koctSupply.Lw63AsLong,
                            Lw125 = (short)koctSupply.Lw125AsLong,
                            Lw250 = (short)koctSupply.Lw250AsLong,
                            Lw500 = (short)koctSupply.Lw500AsLong,
                            Lw1000 = (short)koctSupply.Lw1000AsLong,
                            Lw2000 = (short)koctSupply.Lw2000AsLong,
                            Lw4000 = (short)koctSupply.Lw4000AsLong,
                            Lw8000 = (short)koctSupply.Lw8000AsLong
                        };
                        koctSupplyReadyToWrite.Add(tempKoctSupply);
                    }
                }
            }
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.koct_supply), out koctSupplyAttribute))
            {
                if (IsSupply())
                {
                    // Written only for a supply port; otherwise the attribute gets an empty array.
                    koctSupplyAttribute.SetValue<object[]>(
                        koctSupplyReadyToWrite.ToArray());
                }
                else
                {
                    koctSupplyAttribute.SetValue<object[]>(
                        new List<CMcrKoctSupply>().ToArray());
                }
            }
        }

        /// <summary>
        /// Runs the same KOCT write for the extract port, gated by IsExtract.
        /// </summary>
        private void UpdateKoctExtractStructure()
        {
            List<CMcrKoctExtract> koctExtractReadyToWrite = new List<CMcrKoctExtract>();
            ProductAttribute koctExtractAttribute;
            if (KoctExtractList != null)
            {
                foreach (KoctGeneral koctExtract in KoctExtractList)
                {
                    if (koctExtract.AAsFloat != -999f || koctExtract.Lw63AsLong != -999)
                    {
                        var tempKoctExtract = new CMcrKoctExtract()
                        {
                            a = koctExtract.AAsFloat,
                            Lw63 = (short)koctExtract.Lw63AsLong,
                            Lw125 = (short)koctExtract.Lw125AsLong,
                            Lw250 = (short)koctExtract.Lw250AsLong,
                            Lw500 = (short)koctExtract.Lw500AsLong,
                            Lw1000 = (short)koctExtract.Lw1000AsLong,
                            Lw2000 = (short)koctExtract.Lw2000AsLong,
                            Lw4000 = (short)koctExtract.Lw4000AsLong,
                            Lw8000 = (short)koctExtract.Lw8000AsLong
                        };
                        koctExtractReadyToWrite.Add(tempKoctExtract);
                    }
                }
            }
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.koct_extract), out koctExtractAttribute))
            {
                if (IsExtract())
                {
                    koctExtractAttribute.SetValue<object[]>(
                        koctExtractReadyToWrite.ToArray());
                }
                else
                {
                    koctExtractAttribute.SetValue<object[]>(
                        new List<CMcrKoctExtract>().ToArray());
                }
            }
        }

        /// <summary>
        /// Runs the same KOCT write for the outdoor port, gated by IsOutdoor.
        /// </summary>
        private void UpdateKoctOutdoorStructure()
        {
            List<CMcrKoctOutdoor> koctOutdoorReadyToWrite = new List<CMcrKoctOutdoor>();
            ProductAttribute koctOutdoorAttribute;
            if (KoctOutdoorList != null)
            {
                foreach (KoctGeneral koctOutdoor in KoctOutdoorList)
                {
                    if (koctOutdoor.AAsFloat != -999f || koctOutdoor.Lw63AsLong != -999)
                    {
                        var tempKoctOutdoor = new CMcrKoctOutdoor()
                        {
                            a = koctOutdoor.AAsFloat,
                            Lw63 = (short)koctOutdoor.Lw63AsLong,
                            Lw125 = (short)koctOutdoor.Lw125AsLong,
                            Lw250 = (short)koctOutdoor.Lw250AsLong,
                            Lw500 = (short)koctOutdoor.Lw500AsLong,
                            Lw1000 = (short)koctOutdoor.Lw1000AsLong,
                            Lw2000 = (short)koctOutdoor.Lw2000AsLong,
                            Lw4000 = (short)koctOutdoor.Lw4000AsLong,
                            Lw8000 = (short)koctOutdoor.Lw8000AsLong
                        };
                        koctOutdoorReadyToWrite.Add(tempKoctOutdoor);
                    }
                }
            }
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.koct_outdoor), out koctOutdoorAttribute))
            {
                if (IsOutdoor())
                {
                    koctOutdoorAttribute.SetValue<object[]>(
                        koctOutdoorReadyToWrite.ToArray());
                }
                else
                {
                    koctOutdoorAttribute.SetValue<object[]>(
                        new List<CMcrKoctOutdoor>().ToArray());
                }
            }
        }

        /// <summary>
        /// Runs the same KOCT write for the exhaust port, gated by IsExhaust.
        /// </summary>
        private void UpdateKoctExhaustStructure()
        {
            List<CMcrKoctExhaust> koctExhaustReadyToWrite = new List<CMcrKoctExhaust>();
            ProductAttribute koctExhaustAttribute;
            if (KoctExhaustList != null)
            {
                foreach (KoctGeneral koctExhaust in KoctExhaustList)
                {
                    if (koctExhaust.AAsFloat != -999f || koctExhaust.Lw63AsLong != -999)
                    {
                        var tempKoctExhaust = new CMcrKoctExhaust()
                        {
                            a = koctExhaust.AAsFloat,
                            Lw63 = (short)koctExhaust.Lw63AsLong,
                            Lw125 = (short)koctExhaust.Lw125AsLong,
                            Lw250 = (short)koctExhaust.Lw250AsLong,
                            Lw500 = (short)koctExhaust.Lw500AsLong,
                            Lw1000 = (short)koctExhaust.Lw1000AsLong,
                            Lw2000 = (short)koctExhaust.Lw2000AsLong,
                            Lw4000 = (short)koctExhaust.Lw4000AsLong,
                            Lw8000 = (short)koctExhaust.Lw8000AsLong
                        };
                        koctExhaustReadyToWrite.Add(tempKoctExhaust);
                    }
                }
            }
            if (TryGetAttribute(eaid.GetMCName((short) AttributeID.koct_exhaust), out koctExhaustAttribute))
            {
                if (IsExhaust())
                {
                    koctExhaustAttribute.SetValue<object[]>(
                        koctExhaustReadyToWrite.ToArray());
                }
                else
                {
                    koctExhaustAttribute.SetValue<object[]>(
                        new List<CMcrKoctExhaust>().ToArray());
                }
            }
        }

        #endregion

        #region -- Fill variant --

        /// <summary>
        /// Imports the variant from XML. Without XML or a parent, it returns false at once.
        /// Otherwise it runs every fill step and combines their results with AND. Parent must be a
        /// FanProduct, or the cast throws.
        /// </summary>
        public override bool Fill(XElement variantInfo)
        {
            if (variantInfo == null || this.Parent == null)
            {
                return false;
            }
            var parentFan = (FanProduct) Parent;

            bool isOk = base.Fill(variantInfo);
            // DeviceType is taken from the parent before any point data is filled, because the
            // point fill methods write through IsSupply and the other checks. FillDeviceType may
            // then replace it with the value from the XML.
            DeviceType = parentFan.FanDeviceType;
            foreach (var aid in new short[]
            {
                
            })
            {
                isOk &= !MandatoryAttributes.Contains(aid) | SetAttribute(variantInfo, typeof(XElement), aid);
            }

            // The non-short-circuit | always runs the fill step. A failure lowers isOk only if the
            // attribute is mandatory: for a non-mandatory attribute, !Contains is true, and true |
            // false stays true. The dimension-finishing step at the end is always counted.
            isOk &= !MandatoryAttributes.Contains((short) AttributeID.device_type) |
                    FillDeviceType(variantInfo, parentFan);

			//Set Dim
			isOk &= !MandatoryAttributes.Contains((short) AttributeID.air_device_dim_data) | FillAirDeviceDimensionData(variantInfo);

            //QvDpPoints
            isOk &= !MandatoryAttributes.Contains((short) AttributeID.qv_dp_points) | FillQvDpPoints(variantInfo);

            //QvDpLwPoints
            isOk &= !MandatoryAttributes.Contains((short) AttributeID.qv_dp_lw_points) | FillQvDpLwPoints(variantInfo);
    
            //Connection port sizes
            isOk &= !MandatoryAttributes.Contains((short)AttributeID.cconnection_port_sizes) |
                    FillConnectionPortSizesUsingQmodel();

            //Finish filling dimension datasets
            isOk &= FinishFillDimDatasUsingQmodel();       

            return isOk;
        }

        /// <summary>
        /// Reads device_type from the XML, uppercases it and parses it as a FanProduct.DeviceType
        /// name, so ahu_sup becomes AHU_SUP. An unknown name makes Enum.Parse throw; the exception
        /// is caught and the method returns false.
        /// </summary>
        protected bool FillDeviceType(XElement parentElem, FanProduct parent)
        {
            bool isOk = true;
            try
            {
                var deviceType = GetXElement(parentElem, (short)AttributeID.device_type, true); //fill attributes by old name or CustomAttribute              
                if (deviceType != null)
                {
                    var elemValue = deviceType.Value.ToUpper();
                    DeviceType = (FanProduct.DeviceType)Enum.Parse(
                        typeof(FanProduct.DeviceType), elemValue);
                }
                else if (parent != null)
                {
                    // Without the element, the parent's type is copied and its string form is
                    // written to the attribute, so the stored device_type is filled either way.
                    // With neither an element nor a parent, the method fails.
                    DeviceType = parent.FanDeviceType;

                    string deviceTypeText = parent.GetDeviceTypeString(DeviceType);
                    isOk &= this.SetAttribute<string>(
                    (short)AttributeID.device_type, deviceTypeText);
                }
                else
                {
                    isOk = false;
                }
            }
            catch (Exception)
            {
                isOk = false;
            }
            return isOk;
        }
        
        #region -- QvDp, QvDpLw POINTS --
        /// <summary>
        /// Fill QvDpPoints
        /// </summary>
        /// <param name="parentElem">XElement containing QvDpPoints variant</param>
        /// <returns>Returns true if QvDpPoints are filled successfully from the XML</returns>
        protected bool FillQvDpPoints(XElement parentElem)
        {
            // Fails when the qv_dp_points element is missing, when any point fails to parse, or
            // when the system is not SUPPLY or EXTRACT. A missing system attribute, or an EXHAUST
            // or OUTDOOR system, throws and is caught, which also returns false.
            bool isOk = true;
            try
            {
                XElement qvDpPoints = GetXElement(parentElem, (short)AttributeID.qv_dp_points, true);

                if (qvDpPoints == null)
                {
                    isOk = false;
                }
                else
                {
                    string deviceType = GetXAttribute(qvDpPoints, (short)AttributeID.qv_dp_points_system).Value.ToUpper();

                    var qvDpPointsList = new List<QvDpPointsGeneral>();

                    foreach (var qvDpPointElem in GetXElements(qvDpPoints,
                        (short)AttributeID.qv_dp_points_point, true))
                    {
                        // A point that fails to parse is left out and marks the result false. The
                        // isOk check below then stops every parsed point from being added.
                        QvDpPointsGeneral qvDpPoint = ParseQvDpPoint(qvDpPointElem);
                        if (qvDpPoint != null)
                        {
                            qvDpPointsList.Add(qvDpPoint);
                        }
                        else
                        {
                            isOk = false;
                        }
                    }

                    //Add QvDpPoints to corresponding list
                    if (isOk && qvDpPointsList.Count > 0)
                    {
                        if (deviceType == AIDToElemNames[(short)AttributeID.qv_dp_points_exhaust])
                        {
                            throw new NotImplementedException("FanVarian doesn't contain QvDpPointsExhaustList.");
                        }
                        else if ((deviceType == AIDToElemNames[(short)AttributeID.qv_dp_points_extract]))
                        {
                            // Appends to the existing list rather than replacing it, then writes
                            // the whole list back through the same method the save path uses,
                            // sorting it unless a -999 value is present. With no points, nothing
                            // changes and the result stays true.
                            QvDpPointsExtractList.AddRange(qvDpPointsList);
                            QvDpPointsExtractListToArray();
                        }
                        else if (deviceType == AIDToElemNames[(short)AttributeID.qv_dp_points_outdoor])
                        {
                            throw new NotImplementedException("FanVarian doesn't contain QvDpPointsOutdoorList.");
                        }
                        else if (deviceType == AIDToElemNames[(short)AttributeID.qv_dp_points_supply])
                        {
                            QvDpPointsSupplyList.AddRange(qvDpPointsList);
                            QvDpPointsSupplyListToArray();
                        }
                        else
                        {
                            isOk = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                isOk = false;
            }

            return isOk;
        }

        /// <summary>
        /// Extends the base parse, which supplies Qv and Dp. This method adds the fan speed from
        /// the a element and the value of the voltage element. Both are parsed with float.Parse,
        /// which uses the current culture, and are rounded with CommonUtils.RoundForQpd. A null
        /// base result gives null.
        /// </summary>
        protected QvDpPointsGeneral ParseQvDpPoint(XElement qvDpPointElem)
        {
            QvDpPoints qvDpPoint = base.ParseQvDpPoint(qvDpPointElem);
            QvDpPointsGeneral qvDpPointVariant = null;
            try
            {
                if (qvDpPoint != null)
                {
                    XElement fanSpeedElem = GetXElement(qvDpPointElem, (short)AttributeID.qv_dp_points_qv, true);
                    XAttribute unitAtt = GetXAttribute(fanSpeedElem, (short) AttributeID.air_device_dim_data_qv_dp_unit);
                    string fanSpeedUnit = unitAtt == null ? string.Empty : unitAtt.Value;
                    var fanSpeed = CommonUtils.RoundForQpd(float.Parse(fanSpeedElem.Value));

                    XElement voltageElem = GetXElement(qvDpPointElem, (short)AttributeID.voltage, true);
                    unitAtt = GetXAttribute(voltageElem, (short)AttributeID.air_device_dim_data_qv_dp_unit);
                    if (unitAtt != null)
                    {
                        string voltageUnit = unitAtt.Value;
                    }
                    var voltage = CommonUtils.RoundForQpd(float.Parse(voltageElem.Value));

                    // The result is assigned only here, on the last line of the try. Any earlier
                    // exception, such as a missing element or a number that does not parse,
                    // therefore leaves the return value null.
                    qvDpPointVariant = new QvDpPointsGeneral(fanSpeed, voltage, qvDpPoint.Qv, qvDpPoint.Dp);
                }
            }
            catch (Exception)
            {
                qvDpPoint = null;
            }

            return qvDpPointVariant;
        }

        /// <summary>
        /// Adds one point to the supply or extract list by system name, ignoring case. It does not
        /// sort or write the attribute; that happens at the next save. A null, empty or unknown
        /// system returns false, and EXHAUST or OUTDOOR throw inside the try and also return false.
        /// </summary>
        protected bool AddQvDpPoint(QvDpPointsGeneral qvDpPoint, string system)
        {
            bool isOk = true;
            if (qvDpPoint == null || string.IsNullOrEmpty(system))
            {
                isOk = false;
            }
            else
            {
                try
                {
                    //Add QvDpPoints to corresponding list
                   
                    system = system.ToUpper();
                    if (system == AIDToElemNames[(short)AttributeID.qv_dp_points_exhaust])
                    {
                        throw new NotImplementedException("FanVarian doesn't contain QvDpPointsExhaustList.");
                    }
                    else if ((system == AIDToElemNames[(short)AttributeID.qv_dp_points_extract]))
                    {
                        QvDpPointsExtractList.Add(qvDpPoint);
                    }
                    else if (system == AIDToElemNames[(short)AttributeID.qv_dp_points_outdoor])
                    {
                        throw new NotImplementedException("FanVarian doesn't contain QvDpPointsOutdoorList.");
                    }
                    else if (system == AIDToElemNames[(short)AttributeID.qv_dp_points_supply])
                    {
                        QvDpPointsSupplyList.Add(qvDpPoint);
                    }
                    else
                    {
                        isOk = false;
                    }
                }
                catch (Exception)
                {
                    isOk = false;
                }
            }
            return isOk;
        }

        /// <summary>
        /// Works like FillQvDpPoints for sound curves, but accepts all four systems. Each one
        /// appends to its list, then rewrites that port's curve and reference-level attributes. A
        /// port that DeviceType lacks ends up with empty arrays.
        /// </summary>
        protected bool FillQvDpLwPoints(XElement parentElem)
        {
            bool isOk = true;
            try
            {
                XElement qvDpLwPoints = GetXElement(parentElem, (short)AttributeID.qv_dp_lw_points, true);

                if (qvDpLwPoints == null)
                {
                    isOk = false;
                }
                else
                {
                    string deviceType = GetXAttribute(qvDpLwPoints, (short)AttributeID.qv_dp_lw_points_system).Value.ToUpper();

                    var qvDpLwPointsList = new List<QvDpLwPointsGeneral>();

                    foreach (var qvDpLwPointElem in GetXElements(qvDpLwPoints,
                        (short)AttributeID.qv_dp_lw_points_point, true))
                    {
                        // A point that fails to parse makes the whole element fail, and the isOk
                        // check below then keeps every point from this element out of the lists.
                        QvDpLwPointsGeneral qvDpLwPoint = ParseQvDpLwPoint(qvDpLwPointElem, true);
                        if (qvDpLwPoint != null)
                        {
                            qvDpLwPointsList.Add(qvDpLwPoint);
                        }
                        else
                        {
                            isOk = false;
                        }
                    }

                    //Check if the variant contains the Lw reference level attribute
                    ProductAttribute lwReferenceLevelAttribute;
                    if (TryGetAttribute(eaid.GetMCName(1365), out lwReferenceLevelAttribute))
                    {
                        var lwReferenceLevelValue = lwReferenceLevelAttribute.GetValue<float>();
                    }

                    //Add QvDpLwPoints to corresponding list 
                    if (isOk && qvDpLwPointsList.Count > 0)
                    {
                        if (deviceType == AIDToElemNames[(short)AttributeID.qv_dp_lw_points_exhaust])
                        {
                            QvDpLwPointsExhaustList.AddRange(qvDpLwPointsList);
                            UpdateExhaustSoundStructure();
                        }
                        else if (deviceType == AIDToElemNames[(short)AttributeID.qv_dp_lw_points_extract])
                        {
                            QvDpLwPointsExtractList.AddRange(qvDpLwPointsList);
                            UpdateExtractSoundStructure();
                        }
                        else if (deviceType == AIDToElemNames[(short)AttributeID.qv_dp_lw_points_outdoor])
                        {
                            QvDpLwPointsOutdoorList.AddRange(qvDpLwPointsList);
                            UpdateOutdoorSoundStructure();
                        }
                        else if (deviceType == AIDToElemNames[(short)AttributeID.qv_dp_lw_points_supply])
                        {
                            QvDpLwPointsSupplyList.AddRange(qvDpLwPointsList);
                            UpdateSupplySoundStructure();
                        }
                        else
                        {
                            isOk = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                isOk = false;
            }

            return isOk;
        }

        /// <summary>
        /// Works like AddQvDpPoint for sound points and accepts all four systems. The lists are
        /// only written at the next save.
        /// </summary>
        protected bool AddQvDpLwPoint(QvDpLwPointsGeneral qvDpLwPoint, string system)
        {
            bool isOk = true;
            if (qvDpLwPoint == null || string.IsNullOrEmpty(system))
            {
                isOk = false;
            }
            else
            {
                try
                {
                    //Add QvDpLwPoints to corresponding list
                    system = system.ToUpper();
                    if (system == AIDToElemNames[(short)AttributeID.qv_dp_lw_points_exhaust])
                    {
                        QvDpLwPointsExhaustList.Add(qvDpLwPoint);
                    }
                    else if (system == AIDToElemNames[(short)AttributeID.qv_dp_lw_points_extract])
                    {
                        QvDpLwPointsExtractList.Add(qvDpLwPoint);
                    }
                    else if (system == AIDToElemNames[(short)AttributeID.qv_dp_lw_points_outdoor])
                    {
                        QvDpLwPointsOutdoorList.Add(qvDpLwPoint);
                    }
                    else if (system == AIDToElemNames[(short)AttributeID.qv_dp_lw_points_supply])
                    {
                        QvDpLwPointsSupplyList.Add(qvDpLwPoint);
                    }
                    else
                    {
                        isOk = false;
                    }
                }
                catch (Exception)
                {
                    isOk = false;
                }
            }
            return isOk;
        }
        #endregion

        /// <summary>
        /// Uses the dimensions of the variant to create the AttributeID.cconnection_port_sizes attribute
        /// </summary>
        [Obsolete]
        protected bool FillConnectionPortSizesUsingQmodelParams()
        {
            // Builds connection port sizes from named dimensions. DI, DO, DI2 and DO2 give
            // circular ports 201, 202, 208 and 209; BI/HI, BO/HO, BI2/HI2 and BO2/HO2 give
            // rectangular ports when the circular name is missing. For example, DI = 250 together
            // with BO = 500 and HO = 300, without DO, yields port 201 circular (b 250) and port
            // 202 rectangular (b 500, h 300).
            bool isOk = true;
            try
            {
                // With no dimensions the method returns false and writes no attribute.
                isOk &= this.Dimensions.Count > 0;

                if (isOk)
                {
                    Dimension di = Dimensions.FirstOrDefault(d => d.Name == "DI");
                    Dimension bi = Dimensions.FirstOrDefault(d => d.Name == "BI");
                    Dimension hi = Dimensions.FirstOrDefault(d => d.Name == "HI");
                    Dimension @do = Dimensions.FirstOrDefault(d => d.Name == "DO");
                    Dimension bo = Dimensions.FirstOrDefault(d => d.Name == "BO");
                    Dimension ho = Dimensions.FirstOrDefault(d => d.Name == "HO");

                    //For supply port 
                    Dimension di2 = Dimensions.FirstOrDefault(d => d.Name == "DI2");
                    Dimension bi2 = Dimensions.FirstOrDefault(d => d.Name == "BI2");
                    Dimension hi2 = Dimensions.FirstOrDefault(d => d.Name == "HI2");

                    //For outdoor port
                    Dimension do2 = Dimensions.FirstOrDefault(d => d.Name == "DO2");
                    Dimension bo2 = Dimensions.FirstOrDefault(d => d.Name == "BO2");
                    Dimension ho2 = Dimensions.FirstOrDefault(d => d.Name == "HO2");

                    List<ConnectionPortSizes> connectionPortSizesArray = new List<ConnectionPortSizes>();
                    // A circular size wins when both the circular and rectangular names exist. A
                    // rectangular port needs both its width and its height, or it is left out.
                    if (di != null)
                    {
                        connectionPortSizesArray.Add(new ConnectionPortSizes()
                        {
                            connectionpointID = 201,
                            b = CommonUtils.RoundForQpd(float.Parse(di.Value)),
                            h = 0,
                            shape = 0 //circular
                        });
                    }
                    else if (bi != null && hi != null)
                    {
                        connectionPortSizesArray.Add(new ConnectionPortSizes()
                        {
                            connectionpointID = 201,
                            b = CommonUtils.RoundForQpd(float.Parse(bi.Value)),
                            h = CommonUtils.RoundForQpd(float.Parse(hi.Value)),
                            shape = 1 //rectangular
                        });
                    }

                    if (@do != null)
                    {
                        connectionPortSizesArray.Add(new ConnectionPortSizes()
                        {
                            connectionpointID = 202,
                            b = CommonUtils.RoundForQpd(float.Parse(@do.Value)),
                            h = 0,
                            shape = 0 //circular
                        });
                    }
                    else if (bo != null && ho != null)
                    {
                        connectionPortSizesArray.Add(new ConnectionPortSizes()
                        {
                            connectionpointID = 202,
                            b = CommonUtils.RoundForQpd(float.Parse(bo.Value)),
                            h = CommonUtils.RoundForQpd(float.Parse(ho.Value)),
                            shape = 1 //rectangular
                        });
                    }

                    //Check for supply
                    if (di2 != null)
                    {
                        connectionPortSizesArray.Add(new ConnectionPortSizes()
                        {
                            connectionpointID = 208,
                            b = CommonUtils.RoundForQpd(float.Parse(di2.Value)),
                            h = 0,
                            shape = 0 //circular
                        });
                    }
                    else if (bi2 != null && hi2 != null)
                    {
                        connectionPortSizesArray.Add(new ConnectionPortSizes()
                        {
                            connectionpointID = 208,
                            b = CommonUtils.RoundForQpd(float.Parse(bi2.Value)),
                            h = CommonUtils.RoundForQpd(float.Parse(hi2.Value)),
                            shape = 1 //rectangular
                        });
                    }

                    //Check for outdoor
                    if (do2 != null)
                    {
                        connectionPortSizesArray.Add(new ConnectionPortSizes()
                        {
                            connectionpointID = 209,
                            b = CommonUtils.RoundForQpd(float.Parse(do2.Value)),
                            h = 0,
                            shape = 0 //circular
                        });
                    }
                    else if (bo2 != null && ho2 != null)
                    {
                        connectionPortSizesArray.Add(new ConnectionPortSizes()
                        {
                            connectionpointID = 209,
                            b = CommonUtils.RoundForQpd(float.Parse(bo2.Value)),
                            h = CommonUtils.RoundForQpd(float.Parse(ho2.Value)),
                            shape = 1 //rectangular
                        });
                    }
                    // All four IDs lie in 200-299, the range UpdateDNForDeviceDimData scans for
                    // the supply connection. A parse failure anywhere is caught and returns false
                    // before anything is written.
                    isOk &= this.SetAttribute<object[]>((short)AttributeID.cconnection_port_sizes, connectionPortSizesArray.ToArray());
                }

            }
            catch (Exception)
            {
                isOk = false;
            }

            return isOk;
        }

        /// <summary>
        /// After the base implementation runs, snaps each round port size to the closest standard
        /// size when the difference is at most 5. The round names are D, DI and DO and their
        /// numbered copies (D2, DI2, DO2, D3, and so on). The rectangular pairs B/H, BI/HI and
        /// BO/HO are treated the same way. Values are parsed with int.Parse, which throws on
        /// non-integers, and that exception is not caught here.
        /// </summary>
        protected override bool FixQmodelParams(ref Dictionary<string, string> qmodelParamsDictionary)
        {
            bool isOk = base.FixQmodelParams(ref qmodelParamsDictionary);

            int count = 0;
            bool notFinished = true;
            string[] roundPortsNames = { "D", "DI", "DO" };
            // Pass 1 uses the bare names, and pass n adds the suffix n. The loop stops after the
            // first pass in which none of the three names exists; for example, with D and D2
            // present but no D3, a D4 is never looked at.
            while (notFinished)
            {
                notFinished = false;
                count++;
                foreach (var roundPortName in roundPortsNames)
                {
                    string key = roundPortName;
                    if (count > 1)
                        key = key + count;
                    if (qmodelParamsDictionary.ContainsKey(key))
                    {
                        int portSize = int.Parse(qmodelParamsDictionary[key]);
                        int closestPortSize = BaseElement.GetClosestStandardCircular(portSize);
                        // If the closest standard size to 248 were 250, the difference of 2 is
                        // within 5 and the value becomes 250. If the closest size to 240 were 250,
                        // the difference of 10 leaves 240 unchanged.
                        if (portSize != closestPortSize && System.Math.Abs(closestPortSize - portSize) <= 5)
                        {
                            qmodelParamsDictionary[key] = closestPortSize.ToString();
                        }
                        // Any matching key keeps the loop going into the next numbered pass,
                        // whether or not its value changed.
                        notFinished = true;
                    }
                }
            }
            notFinished = true;
            count = 0;
            // The rectangular pairs use the same pass numbering: pass 2 checks B2/H2, BI2/HI2 and
            // BO2/HO2.
            string[][] rectPortsNames = { new string[] { "B", "H" }, new string[] { "BI", "HI" }, new string[] { "BO", "HO" } };
            while (notFinished)
            {
                notFinished = false;
                count++;
                foreach (var rectPortName in rectPortsNames)
                {
                    string key1 = rectPortName[0];
                    string key2 = rectPortName[1];
                    if (count > 1)
                    {
                        key1 = key1 + count;
                        key2 = key2 + count;
                    }
                    // Both dimensions must be present, and both must lie within 5 of the standard
                    // pair. Otherwise neither is changed.
                    if (qmodelParamsDictionary.ContainsKey(key1) && qmodelParamsDictionary.ContainsKey(key2))
                    {
                        int portWidth = int.Parse(qmodelParamsDictionary[key1]);
                        int portHeight = int.Parse(qmodelParamsDictionary[key2]);
                        int[] closestSize = BaseElement.GetClosestStandardRectangular(portWidth, portHeight);
                        if (System.Math.Abs(closestSize[0] - portWidth) <= 5 &&
                            System.Math.Abs(closestSize[1] - portHeight) <= 5)
                        {
                            qmodelParamsDictionary[key1] = closestSize[0].ToString();
                            qmodelParamsDictionary[key2] = closestSize[1].ToString();
                        }
                        notFinished = true;
                    }
                }
            }
            return isOk;
        }

        /// <summary>
        /// Adds no checks of its own; all validation is done by the base class.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate();
        }
        #endregion
    }
}
