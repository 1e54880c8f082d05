/*
 * Models a climate-beam ventilation variant on top of GeneralVentilationVariant, and adds air,
 * heating and cooling keys to the diagram-limit, pressure and sound datasets. Filling from XML
 * runs the base fill and adjusts the air device function code, then completes connection ports and
 * dimension data from the Qmodel. Saving recomputes connection port sizes and drops any heating or
 * cooling curve whose Dp and Qv are both -999f. Initialization seeds heating and cooling device
 * data, and UpdateDNForDeviceDimData clears that data for a side not in use. The
 * mandatory-attribute lists and the ID-to-element-name map are static caches, built once under
 * locks and shared by all instances.
 */
using RenroTo.Utils;
using RenroTo.Models.OverridedMagiQpd;
using System;
using System.Collections.Generic;
using System.Linq;
using eaid = RenroTo.RawInputVariant;
using ContentElement = System.Xml.Linq.XElement;

namespace RenroTo.Models.Variants
{
    public class ClimateBeamsVariant : GeneralVentilationVariant
    {
        private static readonly object MandatoryAttributesLock = new object();
        private static List<short> mandatoryAttributesForTheType = null;
        private static readonly object MandatoryAttributesWithSpecialValidationLock = new object();
        private static List<short> mandatoryAttributesWithSpecialValidationForTheType = null;
        private static readonly object AIDToElemNamesLock = new object();
        private static Dictionary<short, string> aidToElemNamesForTheType = null;

        #region Override Datasets ////////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Builds a new dictionary on each read, with the base datasets first and then four more.
        /// Dictionary.Add throws if the base already holds one of these keys. PowerAttributes is
        /// inherited unchanged.
        /// </summary>
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                var datasets = new Dictionary<Dataset, List<string>>();
                CommonUtils.ForEach(base.AvailableDatasets, x => datasets.Add(x.Key, x.Value));

                datasets.Add(Dataset.DiagramLimits, DiagramLimitAttributes);
                datasets.Add(Dataset.Pressure, PressureAttributes);
                datasets.Add(Dataset.Sound, SoundAttributes);
                datasets.Add(Dataset.Power, PowerAttributes);

                return datasets;
            }
        }
        public override List<string> DiagramLimitAttributes
        {
            get
            {
                var keys = new List<string>();
                base.DiagramLimitAttributes.ForEach(x => keys.Add(x));

                keys.Add("AirDeviceDimData");
                keys.Add("HnDeviceDimData");
                keys.Add("CnDeviceDimData");

                return keys;
            }
        }

        public override List<string> PressureAttributes
        {
            get
            {
                var keys = new List<string>();
                base.PressureAttributes.ForEach(x => keys.Add(x));

                keys.Add("DpCurve");
                keys.Add("HnDpCurve");
                keys.Add("CnDpCurve");
                keys.Add("aDpCurves");

                keys.Add("qpdAirDpExponent");
                keys.Add("qpdHnDpExponent");
                keys.Add("qpdCnDpExponent");


                return keys;
            }
        }

        public override List<string> SoundAttributes
        {
            get
            {
                var keys = new List<string>();
                base.SoundAttributes.ForEach(x => keys.Add(x));

                keys.Add("QvDpLwPoints");
                keys.Add("adLw");
                keys.Add("dLw");

                return keys;
            }
        }
        #endregion

        #region Overrided methods ////////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Port sizes are recomputed after the base update. Each heating or cooling curve is then
        /// set to null only when both Dp and Qv equal -999f, so a curve with just one of them at
        /// -999f is saved as it is.
        /// </summary>
        public override void VariantUpdateBeforeSave()
        {
            base.VariantUpdateBeforeSave();

            UpdateConnectionPortSizes();
            HnDpCurve hnDpCurve = Attributes["HnDpCurve"].GetValue<object>() as HnDpCurve;
            if (hnDpCurve != null)
            {
                if ((hnDpCurve.Dp == -999f) && (hnDpCurve.Qv == -999f))
                {
                    Attributes["HnDpCurve"].SetValue<object>(null);
                }
            }
            CnDpCurve cnDpCurve = Attributes["CnDpCurve"].GetValue<object>() as CnDpCurve;
            if (cnDpCurve != null)
            {
                if ((cnDpCurve.Dp == -999f) && (cnDpCurve.Qv == -999f))
                {
                    Attributes["CnDpCurve"].SetValue<object>(null);
                }
            }
        }

        /// <summary>
        /// Groups ports by ID, with air from 201 to 299 and water from 301 to 399; other IDs are
        /// not tested but are still stored. The attribute is cleared when each group is a single
        /// port or consists only of size-duplicated ports, and otherwise it receives the full
        /// array. Example: air port 212 alone with water ports 311 and 312 of equal b and h clears
        /// it, while adding water port 313 of another size stores all four.
        /// </summary>
        public override void UpdateConnectionPortSizes()
        {
            List<CConnectionPortSizes> connectionPortSizes = GetConnectionPortSizeList(true);

            // Check if only one default connection besides primary air and primary water(if has water connection maybe also another inlet for cooling)(like 212 for normal duct and no seperated inlet and outlet for water)
            List<CConnectionPortSizes> airConnections = connectionPortSizes.Where(p => (p.connectionpointID < 300) && (p.connectionpointID > 200)).ToList();
            bool fHasDefaultAirConnection = (airConnections.Count == 1);
            bool fHasDuplicateAirPorts = CheckAllHaveDuplicates(airConnections);


            // Check if only one default connection besides primary and secondary water(like 312 for normal duct and no seperated inlet and outlet for water)
            List<CConnectionPortSizes> waterConnections = connectionPortSizes.Where(p => (p.connectionpointID < 400) && (p.connectionpointID > 300)).ToList();
            bool fHasDefaultWaterConnection = (waterConnections.Count == 1);
            bool fHasDuplicateWaterPorts = CheckAllHaveDuplicates(waterConnections);
            ProductAttribute connectionPortSizesAttribute;
            // Without this attribute the port list is neither stored nor cleared.
            if (TryGetAttribute(CommonUtils.GetName(new { connectionPortInfo = (short)1647 }), out connectionPortSizesAttribute))
            {
                if ((fHasDefaultAirConnection || fHasDuplicateAirPorts) && (fHasDefaultWaterConnection || fHasDuplicateWaterPorts))
                {
                    connectionPortSizesAttribute.Clear();
                }
                else
                {
                    connectionPortSizesAttribute.SetValue<object[]>(connectionPortSizes.ToArray());
                }
            }
        }


        /// <summary>
        /// Returns true when every port matches b and h with a port of another connectionpointID.
        /// All ordered pairs are compared, and matched IDs become dictionary keys. An empty list
        /// returns true, so an empty group also counts as satisfied. Repeated IDs yield fewer keys
        /// than ports, which gives false. Example: 221 and 222 at 100 by 50 plus 223 at 200 by 50
        /// give two keys for three ports, so the result is false.
        /// </summary>
        private static bool CheckAllHaveDuplicates(List<CConnectionPortSizes> ports)
        {
            var duplicatedPorts = new Dictionary<short, int>();
            for (int p1 = 0; p1 < ports.Count; p1++)
            {
                var port1 = ports[p1];
                for (int p2 = 0; p2 < ports.Count; p2++)
                {
                    var port2 = ports[p2];
                    if (port1.b == port2.b && port1.h == port2.h && port1.connectionpointID != port2.connectionpointID)
                    {
                        duplicatedPorts[port1.connectionpointID] = p1;
                        duplicatedPorts[port2.connectionpointID] = p2;
                    }
                }
            }

            return duplicatedPorts.Count == ports.Count;
        }

        /// <summary>
        /// Dimensions are updated from the Qmodel first. The heating and cooling device data then
        /// get a default with DpMin = 1 only when the attribute exists and holds no value, so
        /// loaded data is never replaced.
        /// </summary>
        public override void ClassSpecificInitializationOfVariant()
        {
            UpdateDimensionsFromQmodelParams();

            // Workaround to get environment for calculation INSIDE AIR DEVICE
            ProductAttribute attribute;
            TryGetAttribute(CommonUtils.GetName(new { HnDeviceDimData = (short)1649 }), out attribute);
            if (attribute != null && (attribute.GetValue<object>() == null))
            {
                attribute.SetValue<object>(new HnDeviceDimData() { DpMin = 1 });
            }

            // Workaround to get environment for calculation INSIDE AIR DEVICE
            TryGetAttribute(CommonUtils.GetName(new { CnDeviceDimData = (short)1648 }), out attribute);
            if (attribute != null && (attribute.GetValue<object>() == null))
            {
                attribute.SetValue<object>(new CnDeviceDimData() { DpMin = 1 });
            }
        }
        /// <summary>
        /// After the base update, cooling device data is set to null when IsCooling is false, and
        /// heating device data when IsHeating is false.
        /// </summary>
        public override void UpdateDNForDeviceDimData()
        {
            base.UpdateDNForDeviceDimData();
            if (!IsCooling)
            {
                Attributes["CnDeviceDimData"].SetValue<object>(null);
            }
            if (!IsHeating)
            {
                Attributes["HnDeviceDimData"].SetValue<object>(null);
            }
        }
        /// <summary>
        /// Ignores T and always clones as ClimateBeamsVariant, passing all arguments on.
        /// </summary>
        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null,
    uint? cloneClassID = null,
    List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
        {
            return base.Clone<ClimateBeamsVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
        }
        #endregion

        /// <summary>
        /// On first read the base list is copied and 1632 is appended. An Exception is thrown if
        /// any value's first and last index differ, meaning the value occurs more than once. Later
        /// reads return the same cached List object, so a change made through it is seen by every
        /// instance.
        /// </summary>
        protected override List<short> MandatoryAttributes
        {
            get
            {
                lock (MandatoryAttributesLock)
                {
                    if (mandatoryAttributesForTheType == null)
                    {
                        mandatoryAttributesForTheType = new List<short>(base.MandatoryAttributes);

                        mandatoryAttributesForTheType.AddRange(new[]
                        {
                            (short)1632
                        });

                        if (mandatoryAttributesForTheType.Exists(item => mandatoryAttributesForTheType.FindIndex((short pred) => { return pred == item; }) !=
                        mandatoryAttributesForTheType.FindLastIndex((short pred) => { return pred == item; })))
                        {
                            throw new Exception("There is a duplicate in mandatoryAttributesForTheType list!");
                        }
                    }
                }

                return mandatoryAttributesForTheType;
            }
        }

        /// <summary>
        /// Follows the same once-per-type pattern but appends nothing. The cache therefore equals
        /// the base list at first read, and the duplicate check catches only repeats already
        /// present in the base.
        /// </summary>
        protected override List<short> MandatoryAttributesWithSpecialValidation
        {
            get
            {
                lock (MandatoryAttributesWithSpecialValidationLock)
                {
                    if (mandatoryAttributesWithSpecialValidationForTheType == null)
                    {
                        mandatoryAttributesWithSpecialValidationForTheType = new List<short>(base.MandatoryAttributesWithSpecialValidation);

                        mandatoryAttributesWithSpecialValidationForTheType.AddRange(new short[0]);

                        if (mandatoryAttributesWithSpecialValidationForTheType.Exists(item => mandatoryAttributesWithSpecialValidationForTheType.FindIndex((short pred) => { return pred == item; }) !=
                        mandatoryAttributesWithSpecialValidationForTheType.FindLastIndex((short pred) => { return pred == item; })))
                        {
                            throw new Exception("There is a duplicate in mandatoryAttributesWithSpecialValidationForTheType list!");
                        }
                    }
                }

                return mandatoryAttributesWithSpecialValidationForTheType;
            }
        }

        /// <summary>
        /// Creates the dictionary and fills it while holding the lock. InitAIDToElemNames writes to
        /// the static field and relies on it being new and empty, since Add throws on a repeated
        /// key.
        /// </summary>
        protected override Dictionary<short, string> AIDToElemNames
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

        private void InitAIDToElemNames()
        {
            foreach (var item in base.AIDToElemNames)
            {
                aidToElemNamesForTheType.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Null input returns false before any work. Otherwise the steps are combined with the
        /// non-short-circuit &amp; and |, so each step runs even after an earlier failure, and the
        /// result stays true only if none fails.
        /// </summary>
        public override bool Fill(ContentElement variantInfo)
        {
            if (variantInfo == null)
            {
                return false;
            }

            var parent = Parent;

            var result = base.Fill(variantInfo);

            foreach (var item in new short[0])
            {
                result &= (!MandatoryAttributes.Contains(item) | SetAttribute(variantInfo, typeof(ContentElement), item));
            }

            FixADDDFunction();

            // A failed connection-port fill makes the result false only when attribute 1647 is
            // mandatory. Because | does not short-circuit, the fill runs either way.
            result &= !MandatoryAttributes.Contains(1647) | FillConnectionPortSizesUsingQmodel();
            result &= FinishFillDimDatasUsingQmodel();

            return result;
        }

        /// <summary>
        /// Each flag below is true when its attribute is missing or has no value, and the branch
        /// runs only when exactly one flag is true. If the DpCurve attribute lacks a value, Fnc 10
        /// becomes 20 and 110 becomes 120. If the ADPCURVES attribute lacks one, 20 becomes 10 and
        /// 120 becomes 110. Other Fnc values, a missing air attribute or null air data leave
        /// everything unchanged.
        /// </summary>
        private void FixADDDFunction()
        {
            ProductAttribute airAttribute;
            TryGetAttribute(eaid.GetMCName(1650), out airAttribute);
            if (airAttribute != null)
            {
                ProductAttribute calculatedPBandLBAttribute;
                TryGetAttribute(eaid.GetMCName(eaid.AttributeID.ADPCURVES), out calculatedPBandLBAttribute);
                ProductAttribute ADDDPBandLBAttribute;
                TryGetAttribute(eaid.GetMCName(eaid.AttributeID.DpCurve), out ADDDPBandLBAttribute);

                bool isADDDPBandLBSet = ADDDPBandLBAttribute == null || (!ADDDPBandLBAttribute.IsValueSet);
                bool isCalculatedPBandLBSet = calculatedPBandLBAttribute == null || (!calculatedPBandLBAttribute.IsValueSet);
                if ((isADDDPBandLBSet || isCalculatedPBandLBSet) && (isADDDPBandLBSet != isCalculatedPBandLBSet))
                {
                    AirDeviceDimData airDeviceDimData = airAttribute.GetValue<AirDeviceDimData>();
                    if (airDeviceDimData == null)
                        return;
                    if (isADDDPBandLBSet)
                    {
                        if (airDeviceDimData.Fnc == 10)
                            airDeviceDimData.Fnc = 20;
                        else if (airDeviceDimData.Fnc == 110)
                            airDeviceDimData.Fnc = 120;
                    }
                    else
                    {
                        if (airDeviceDimData.Fnc == 20)
                            airDeviceDimData.Fnc = 10;
                        else if (airDeviceDimData.Fnc == 120)
                            airDeviceDimData.Fnc = 110;
                    }
                }
            }
        }

        /// <summary>
        /// Adds no checks of its own; the result is that of base.Validate.
        /// </summary>
        public override bool Validate()
        {
            if (!base.Validate())
            {
                return false;
            }

            return true;
        }
    }
}
