/*
 * Chooses the exclude code pair that a climate beam product passes to the base exclude handling.
 * The choice depends on the SerialGroup attribute, the caller's exclude text and the two duct
 * connection counts, and clones carry those counts over. Filling from XML gives an existing but
 * empty Dim_L attribute a default value. Mandatory id lists and the id-to-element-name map are
 * built once per type from the base class's data under locks and then shared by all instances.
 */
using Qdraw;

using RenroTo.Utils;
using RenroTo.Utils.Converters;

using System;
using System.Linq;
using System.Collections.Generic;
using RenroTo.Models.Qmd;
using RenroTo.Utils.Enums;
using System.Xml.Linq;

namespace RenroTo.Models.Products
{
    public class ClimateBeamsProduct : GeneralVentilationProduct
    {
        /// <summary>
        /// Applies a fixed priority. A SerialGroup that exists with no text wins first, then a
        /// non-empty caller exclude, then extra duct connections, then LoD-only, then the
        /// connection count. For example, with no SerialGroup attribute, an empty exclude,
        /// ExtraDuctConnectionCount 0, IsLodOnly false and NofDuctConnections 2, the side
        /// connection pair is passed.
        /// </summary>
        public override void HandleExcludeApplication(string exclude = "")
        {
            ProductAttribute serialGroup;
            // If SerialGroup exists and is empty
            this.TryGetAttribute(MCDbIds.SerialGroup.GetName(), out serialGroup);
            // The TryGetAttribute result is ignored; a null serialGroup is what marks the
            // attribute as missing, and a missing one falls through to the later rules.
            if (serialGroup != null)
            {
                if (serialGroup.GetValue<string>() == null || serialGroup.GetValue<string>() == String.Empty)
                {
                    base.HandleExcludeApplication("MC121,MRV121");
                    // Returning here keeps the caller's exclude and the connection rules from
                    // making a second base call.
                    return;
                }
            }

            // Equals is called on exclude itself, so a null argument throws here rather than
            // counting as empty.
            if (!exclude.Equals(string.Empty))
            {
                base.HandleExcludeApplication(exclude);
                return;
            }

            // Any extra duct connection takes precedence over both the LoD-only flag and the
            // ordinary connection count.
            if (ExtraDuctConnectionCount > 0)
            {
                // Crossbeam selection
                base.HandleExcludeApplication("MC221,MRV182");
            }
            else
            {
                if (IsLodOnly)
                {
                    // Standard LoD selection
                    base.HandleExcludeApplication("MC182,MRV182");
                }
                else
                {
                    // A count of 1 or less, including 0, takes the back connection branch.
                    if (NofDuctConnections > 1)
                    {
                        // Standard side connection selection
                        base.HandleExcludeApplication("MC161,MRV171");
                    }
                    else
                    {
                        // Standard back connection selection
                        base.HandleExcludeApplication("MC142,MRV142");
                    }
                }
            }
        }

        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            // The copy is requested as ClimateBeamsProduct whatever T is, so the cast yields this
            // subtype and the counts that steer HandleExcludeApplication can be set on it.
            var newProduct = base.Clone<ClimateBeamsProduct>(selectedAttributes, cloneClassID, selectedDatasets) as ClimateBeamsProduct;
            // duplicate the dependent variables
            newProduct.NofDuctConnections = NofDuctConnections;
            newProduct.ExtraDuctConnectionCount = ExtraDuctConnectionCount;
            return newProduct;
        }

        #region MandatoryAttributes
        private static readonly object MandatoryAttributesLock = new object();
        private static List<short> mandatoryAttributesForTheType = null;
        /// <summary>
        /// Built on first read and then shared by every instance; the lock keeps concurrent first
        /// reads from building the list twice, and later reads return the same list object.
        /// </summary>
        protected override List<short> MandatoryAttributes
        {
            get
            {
                lock (MandatoryAttributesLock)
                {
                    if (mandatoryAttributesForTheType == null)
                    {
                        // Copying the base list into a new List leaves the base list untouched
                        // when the type's own ids are appended.
                        mandatoryAttributesForTheType = new List<short>(base.MandatoryAttributes);
                        mandatoryAttributesForTheType.AddRange(new List<short>
                {
                });

                        // Throws if any id occurs twice, found by comparing each entry's first and
                        // last index; for example, in [5, 7, 5] the value 5 sits at index 0 and
                        // index 2, so the check fails.
                        if (mandatoryAttributesForTheType.Exists(item => mandatoryAttributesForTheType.FindIndex(pred => pred == item)
                            != mandatoryAttributesForTheType.FindLastIndex(pred => pred == item)))
                            throw new System.Exception("There is a duplicate in mandatoryAttributesForTheType list!");
                    }
                }
                return mandatoryAttributesForTheType;
            }
        }

        #region MandatoryAttributesWithSpecialValidation
        private static readonly object MandatoryAttributesWithSpecialValidationLock = new object();
        private static List<short> mandatoryAttributesWithSpecialValidationForTheType = null;
        /// <summary>
        /// Uses the same lazy, locked, per-type caching and duplicate check as MandatoryAttributes,
        /// for the ids that need special validation.
        /// </summary>
        protected override List<short> MandatoryAttributesWithSpecialValidation
        {
            get
            {
                lock (MandatoryAttributesWithSpecialValidationLock)
                {
                    if (mandatoryAttributesWithSpecialValidationForTheType == null)
                    {
                        mandatoryAttributesWithSpecialValidationForTheType = new List<short>(base.
                                                           MandatoryAttributesWithSpecialValidation);
                        mandatoryAttributesWithSpecialValidationForTheType.AddRange(new List<short>
                {
                });

                        if (mandatoryAttributesWithSpecialValidationForTheType.Exists(item => mandatoryAttributesWithSpecialValidationForTheType.FindIndex(pred => pred == item)
                            != mandatoryAttributesWithSpecialValidationForTheType.FindLastIndex(pred => pred == item)))
                            throw new System.Exception("There is a duplicate in mandatoryAttributesWithSpecialValidationForTheType list!");
                    }
                }
                return mandatoryAttributesWithSpecialValidationForTheType;
            }
        }
        #endregion
        #endregion

        #region AID to element name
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
                        // The dictionary is assigned before InitAIDToElemNames runs because that
                        // method fills the static field directly.
                        aidToElemNamesForTheType = new Dictionary<short, string>();
                        InitAIDToElemNames();
                    }
                }
                return aidToElemNamesForTheType;
            }
        }

        private void InitAIDToElemNames()
        {
            foreach (var keyValuePair in base.AIDToElemNames)
            {
                // Add would throw on a repeated key, but keys read from a dictionary are distinct,
                // so the copy cannot collide.
                aidToElemNamesForTheType.Add(keyValuePair.Key, keyValuePair.Value);
            }
        }
        #endregion

        /// <summary>
        /// Returns false at once for null input; otherwise returns the base fill result, turned
        /// false if Dim_L is missing or a listed mandatory id cannot be set.
        /// </summary>
        public override bool Fill(XElement productInfo)
        {
            if (productInfo == null)
                return false;

            var ret = base.Fill(productInfo);

            ProductAttribute attribute = null;
            TryGetAttribute(((short)MCDbIds.Dim_L).GetMCName(), out attribute); ;

            if (attribute != null)
            {
                // An existing Dim_L without a value gets the short value 2. A missing Dim_L is not
                // created; it only makes Fill report false.
                if (attribute.GetValue<object>() == null)
                    attribute.SetValue((short)2);   // If no value defined, than set default value
            }
            else
            {
                ret = false;
            }

            var specificMandatoryAttributes = new short[]
            {
            };

            foreach (var specificMandatoryAttribute in specificMandatoryAttributes)
            {
                // An id fails the fill only when it is mandatory and SetAttribute returns false.
                // The single | still calls SetAttribute for every id, and &= keeps any earlier
                // false.
                ret &= !MandatoryAttributes.Contains(specificMandatoryAttribute) | this.SetAttribute(productInfo, typeof(XElement), specificMandatoryAttribute);
            }

            return ret;
        }

        public override bool Validate()
        {
            // Adds no checks of its own, so the result is the base validation result.
            if (!base.Validate()) return false;

            return true;
        }
    }
}
