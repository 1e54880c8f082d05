/*
 * Describes a ventilation component variant on top of the general ventilation variant, adding
 * diagram limit, pressure, sound and power datasets with their attribute keys. The key getters
 * rebuild their lists from the base values on each call. The mandatory and special-validation ID
 * lists and the ID-to-element-name map are built lazily, once and under locks, and stored in
 * static fields shared by every instance. The mandatory list differs from the base one by dropping
 * ID 1654. Cloning produces a ComponentsVariant and can run the after-read update on the copy, and
 * Fill and Validate follow the base steps with a fixed sizing mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RenroTo.Utils;
using RenroTo.Models.OverridedMagiQpd;

namespace RenroTo.Models.Variants
{
    public class ComponentsVariant : GeneralVentilationVariant
    {
        #region Inherated properties

        /// <summary>
        /// Built anew on each get: base entries first, then four datasets whose key lists come from
        /// the getters below. A key already present in the base result makes Dictionary.Add throw.
        /// </summary>
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                var datasets = new Dictionary<Dataset, List<string>>();

                base.AvailableDatasets.ForEach(x => datasets.Add(x.Key, x.Value));
                datasets.Add(Dataset.DiagramLimits, DiagramLimitAttributes);
                datasets.Add(Dataset.Pressure, PressureAttributes);
                datasets.Add(Dataset.Sound, SoundAttributes);
                datasets.Add(Dataset.Power, PowerAttributes);

                return datasets;
            }
        }

        /// <summary>
        /// "AirDeviceDimData" is appended after the inherited diagram limit keys.
        /// </summary>
        public override List<string> DiagramLimitAttributes
        {
            get
            {
                var keys = new List<string>();
                base.DiagramLimitAttributes.ForEach(x => keys.Add(x));
                keys.Add("AirDeviceDimData");
                return keys;
            }
        }

        /// <summary>
        /// The inherited pressure keys come first, then the three keys below.
        /// </summary>
        public override List<string> PressureAttributes
        {
            get
            {
                var keys = new List<string>();
                base.PressureAttributes.ForEach(x => keys.Add(x));
                keys.Add("DpCurve");
                keys.Add("aDpCurves");
                keys.Add("qpdAirDpExponent");
                return keys;
            }
        }

        /// <summary>
        /// The base sound keys come first, then three more; the result is a fresh list.
        /// </summary>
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

        /// <summary>
        /// The type-specific initialization only refreshes the dimensions from the model
        /// parameters.
        /// </summary>
        public override void ClassSpecificInitializationOfVariant()
        {
            this.UpdateDimensionsFromQmodelParams(true);
        }

        /// <summary>
        /// T is not used; the base builds a ComponentsVariant, and the cast throws
        /// InvalidCastException if a different type comes back. When updateAfterRead is true,
        /// VariantUpdateAfterRead is then called on the clone, after the base has already received
        /// the same flag.
        /// </summary>
        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
        {
            var clone = (ComponentsVariant) base.Clone<ComponentsVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);

            if (updateAfterRead)
            {
                clone.VariantUpdateAfterRead();
            }

            return clone;
        }

        #endregion

        #region Overrided abstract properties

        private static readonly object MandatoryAttributesLock = new object();
        /// <summary>
        /// Static and shared across instances; once built, the same list object is returned to
        /// every caller.
        /// </summary>
        private static List<short> mandatoryAttributesForTheType = null;
        protected override List<short> MandatoryAttributes
        {
            get
            {
                lock (MandatoryAttributesLock)
                {
                    if (mandatoryAttributesForTheType == null)
                    {
                        mandatoryAttributesForTheType = new List<short>(base.MandatoryAttributes);
                        mandatoryAttributesForTheType.AddRange(new short[]
                        {
                            
                        });

                        // Duplicates are detected by comparing each ID's first and last index. The
                        // check runs before the removal below, so a base list holding 1654 twice
                        // throws here instead of keeping one copy.
                        if (mandatoryAttributesForTheType.Exists(item => mandatoryAttributesForTheType.FindIndex(pred => pred == item) != mandatoryAttributesForTheType.FindLastIndex(pred => pred == item)))
                            throw new Exception("There is a duplicate in mandatoryAttributesForTheType list!");


					    // List.Remove drops only the first match and does nothing if 1654 is
					    // absent. Because of the duplicate check above, the list ends up with no
					    // 1654 at all. Example: a base list [A, 1654, B] becomes [A, B].
					    mandatoryAttributesForTheType.Remove(1654);
                    }
                }

                return mandatoryAttributesForTheType;
            }
        }

        private static readonly object MandatoryAttributesWithSpecialValidationLock = new object();
        private static List<short> mandatoryAttributesWithSpecialValidationForTheType = null;
        /// <summary>
        /// Built like MandatoryAttributes but without any removal, so it equals the base
        /// special-validation list.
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
                        mandatoryAttributesWithSpecialValidationForTheType.AddRange(new short[]
                        {
                            
                        });

                        if (mandatoryAttributesWithSpecialValidationForTheType.Exists(item => mandatoryAttributesWithSpecialValidationForTheType.FindIndex(pred => pred == item) != mandatoryAttributesWithSpecialValidationForTheType.FindLastIndex(pred => pred == item)))
                            throw new Exception("There is a duplicate in mandatoryAttributesWithSpecialValidationForTheType list!");
                    }
                }

                return mandatoryAttributesWithSpecialValidationForTheType;
            }
        }

        private static readonly object AIDToElemNamesLock = new object();
        private static Dictionary<short, string> aidToElemNamesForTheType = null;
        protected override Dictionary<short, string> AIDToElemNames
        {
            get
            {
                lock (AIDToElemNamesLock)
                {
                    if (aidToElemNamesForTheType == null)
                    {
                        aidToElemNamesForTheType = new Dictionary<short, string>();
                        // The static map is created empty and filled by InitAIDToElemNames before
                        // the lock is released.
                        InitAIDToElemNames();
                    }
                }

                return aidToElemNamesForTheType;
            }
        }

        /// <summary>
        /// Copies the inherited ID-to-name pairs one by one into the shared map.
        /// </summary>
        private void InitAIDToElemNames()
        {
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var aid2ElemName in base.AIDToElemNames)
            {
                aidToElemNamesForTheType.Add(aid2ElemName.Key, aid2ElemName.Value);
            }
        }

        #endregion

        #region Overrided methods

        /// <summary>
        /// Null XML returns false without touching any attribute.
        /// </summary>
        public override bool Fill(XElement variantInfo)
        {
            if (variantInfo == null)
                return false;

		    var component = Parent;
			
            var allAttributesAreFilled = base.Fill(variantInfo);

            // After the base fill, the sizing mode attribute is set to 2 when its key exists.
            SetValueForAttributeIfKeyExist(eaid.GetMCName(eaid.eaidSizingMode_LOV_), 2);

            // here are the specific attributes to filling for the type
            foreach (var attribute in new short[]
            {
                        
            })
                allAttributesAreFilled &= (!MandatoryAttributes.Contains(attribute) | SetAttribute(variantInfo, typeof(XElement), attribute));

            return allAttributesAreFilled;
        }

        /// <summary>
        /// Returns false exactly when the base validation fails.
        /// </summary>
        public override bool Validate()
        {
            if (!base.Validate())
                return false;

            
            return true;
        }

        #endregion
    }
}
