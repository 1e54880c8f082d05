/*
 * Extends the general ventilation product with installation-point handling.
 * ResolveInstallationPoints reads connection points 111 to 113 from the model and sets one flag
 * per id. It then rebuilds the comma-separated InstallationDef attribute through AddInstallation
 * and recounts InstallationPointCount. Both the after-read hook and AfterModelChanged call it
 * before handing over to the base class, and the before-save hook mirrors the after-read
 * conversion of shape lists. Static per-type caches add installation_definition to the base
 * mandatory list and id-to-element map, and Fill reads that attribute from the product XML after
 * the base fill.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using RenroTo.ConstConfigHandlers;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;

namespace RenroTo.Models.Products
{
    public class AirTerminalDevicesProduct : GeneralVentilationProduct
    {
        public bool IsCeilingUp { get; set; }

        public bool IsCeilingDown { get; set; }

        public bool IsCeilingHorizontal { get; set; }

        /// <summary>
        /// These flags are rewritten by ResolveInstallationPoints whenever the model yields
        /// connection points, and they decide which codes go into InstallationDef.
        /// </summary>
        public bool IsCUInstallation { get; set; }

        public bool IsWBInstallation { get; set; }

        public bool IsFDInstallation { get; set; }
        /// <summary>
        /// Count of entries in InstallationDef; AddInstallation and RemoveInstallation step it by
        /// one, and ResolveInstallationPoints finally recounts it from the string itself.
        /// </summary>
        public int InstallationPointCount { get; set; }

        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            // Installation points are resolved before the sizing lists and the base read run, so
            // the flags and InstallationDef already match the model when the base class continues.
            ResolveInstallationPoints();
            if (IsSizingMode5())
            {
                // In sizing mode 5 the shape and rectangle-range lists are rebuilt from their
                // stored arrays; ProductUpdateBeforeSave converts them back the other way.
                ShapeList = new List<Shape>(RectanglesArrayToList());
                DistinctShapeList = DistinctRectanglesArrayToList();
                RectangleRangeList = RectangleRangeArrayToList();
            }
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
        }

        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            if (IsNotSModeTwo())
            {
                if (Variants.Count > 0)
                {
                    // The product-level function attribute is taken from the first variant; with
                    // no variants the existing value is kept.
                    Attributes[CommonUtils.GetName(new { eaid.product_function })] = Variants[0].Attributes[CommonUtils.GetName(new { eaid.product_function })];
                }
                // The list-to-array calls run before base.ProductUpdateBeforeSave so the saved
                // arrays reflect any edits made to the lists.
                ShapeListToArray();
                DistinctShapeListToArray();
                RectangleRangeListToArray();
            }
            base.ProductUpdateBeforeSave(updateVersion);
        }

        public override void HandleExcludeApplication(string exclude = "")
        {
            // Checks run in priority order and the first match wins: a caller-given exclude
            // string, extra duct connections, LOD-only, more than one duct connection, then the
            // default pair. For example ExtraDuctConnectionCount 1 with IsLodOnly true yields
            // "MC221,MRV182".
            if (!exclude.Equals(string.Empty))
            {
                base.HandleExcludeApplication(exclude);
                return;
            }
            if (ExtraDuctConnectionCount > 0)
            {
                string exc = "MC221,";
                exc += IsLodOnly ? "MRV182" : "MRV162";

                base.HandleExcludeApplication(exc);
                return;
            }
            if (IsLodOnly)
            {
                base.HandleExcludeApplication("MC182,MRV182");
                return;
            }
            if (NofDuctConnections > 1)
            {
                base.HandleExcludeApplication("MC162,MRV162");
                return;
            }
            base.HandleExcludeApplication("MC142,MRV142");
        }

        public override void AfterModelChanged()
        {
            ResolveInstallationPoints();
            base.AfterModelChanged();
        }

        /// <summary>
        /// Set installation points based on the model.
        /// </summary>
        public void ResolveInstallationPoints()
        {
            // Only connection points in the range 111 to 113 are asked for; when the model gives
            // null the three flags keep their previous values.
            Qdraw.CQmdConnectionPoint[] connPoints = GetConnectionPointsFromModel(111, 113);
            if (connPoints != null)
            {
                // Flags are cleared before the loop so that a point missing from the new model
                // also clears its flag.
                IsCUInstallation = false;
                IsWBInstallation = false;
                IsFDInstallation = false;
                foreach (Qdraw.CQmdConnectionPoint cp in connPoints)
                {
                    switch (cp.connectionId())
                    {
                        case 111:
                            IsCUInstallation = true;
                            break;
                        case 112:
                            IsWBInstallation = true;
                            break;
                        case 113:
                            IsFDInstallation = true;
                            break;
                    }
                }
            }
            // Without an InstallationDef attribute nothing is written and InstallationPointCount
            // keeps its old value.
            if (Attributes.ContainsKey("InstallationDef"))
            {
                // The list is emptied first, so the Add calls below rebuild it from the flags
                // alone, in the fixed order CU, FD, WB; with all three set it becomes "CU,FD,WB".
                Attributes["InstallationDef"].SetValue(string.Empty);
                if (IsCUInstallation)
                {
                    AddInstallation("CU");
                }
                if (IsFDInstallation)
                {
                    AddInstallation("FD");
                }
                if (IsWBInstallation)
                {
                    AddInstallation("WB");
                }

                // The count is recomputed from the final string, replacing the increments made by
                // AddInstallation; empty entries are dropped, so an empty list gives 0.
                InstallationPointCount = Attributes["InstallationDef"].GetValue<string>().Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Length;
            }
        }

        /// <summary>
        /// Add new installation point to installation list.
        /// </summary>
        /// <param name="installation">Installation point attribute</param>
        public void AddInstallation(string installation)
        {
            // A null value makes the call a no-op, leaving both the list and the count untouched.
            if (Attributes["InstallationDef"].GetValue<string>() != null)
            {
                string oldList = Attributes["InstallationDef"].GetValue<string>();

                // Example: "" plus "CU" gives "CU", then adding "FD" gives "CU,FD".
                if (!string.IsNullOrEmpty(oldList))
                {
                    // Add installation to separated list
                    oldList += "," + installation;
                }
                else
                {
                    // Add to empty list
                    oldList = installation;
                }
                InstallationPointCount++;
                Attributes["InstallationDef"].SetValue(oldList);
            }
        }

        /// <summary>
        /// Remove installation point from installation list.
        /// </summary>
        /// <param name="installation">Installation point attribute</param>
        public void RemoveInstallation(string installation)
        {
            if (Attributes["InstallationDef"].GetValue<string>() != null)
            {
                string oldList = Attributes["InstallationDef"].GetValue<string>();

                string newList = string.Empty;
                if (!string.IsNullOrEmpty(oldList))
                {
                    newList = oldList;
                    // Ordinal substring search: the position found decides which slice is cut, and
                    // -1 (not present) leaves newList as the old list.
                    int index = oldList.IndexOf(installation, StringComparison.Ordinal);

                    // Installation to be removed is the first one
                    if (index == 0)
                    {
                        // The slicing assumes two-character codes joined by commas: removing the
                        // first of "CU,FD,WB" takes Substring(3), giving "FD,WB", while a lone
                        // "CU" of length 2 becomes empty.
                        if (oldList.Length > 2)
                        {
                            newList = oldList.Substring(3);
                        }
                        else
                        {
                            newList = string.Empty;
                        }
                    }

                    // Try to remove installation if it exist
                    if (index > 0)
                    {
                        // A later entry is cut together with the comma before it: removing "FD"
                        // from "CU,FD,WB" finds index 3, and Remove(2, 3) leaves "CU,WB".
                        newList = oldList.Remove(index - 1, 3);
                    }
                }

                Attributes["InstallationDef"].SetValue(newList);
                InstallationPointCount--;
            }
        }

        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = default(uint?), List<Dataset> selectedDatasets = null)
        {
            // The base clone is created as this type, and the two duct connection counters that
            // HandleExcludeApplication reads are then set on it from this instance.
            AirTerminalDevicesProduct clone = base.Clone<AirTerminalDevicesProduct>(selectedAttributes, cloneClassID, selectedDatasets) as AirTerminalDevicesProduct;
            clone.NofDuctConnections = NofDuctConnections;
            clone.ExtraDuctConnectionCount = ExtraDuctConnectionCount;
            return clone;
        }

        #region Fill method helpers

        /// <summary>
        /// The cache is static, so one list is built per process for this type and shared by every
        /// instance; the lock makes the first build happen once when threads race.
        /// </summary>
        private static readonly object MandatoryAttributesLock = new object();
        private static List<short> mandatoryAttributesForTheType = null;
        protected override List<short> MandatoryAttributes
        {
            get
            {
                lock (MandatoryAttributesLock)
                {
                    if (mandatoryAttributesForTheType == null)
                    {
                        // Starts from the general ventilation list, which already has device_type
                        // and lacks speed_of_rotation, and adds installation_definition. It throws
                        // if any id now appears twice, meaning its first and last index differ. It
                        // then removes speed_of_rotation; List.Remove drops only the first
                        // occurrence.
                        mandatoryAttributesForTheType = new List<short>(base.MandatoryAttributes)
                        {
                            // Change static attribute to mandatory
                            eaid.installation_definition
                        };

                        if (mandatoryAttributesForTheType.Exists(item => mandatoryAttributesForTheType.FindIndex(pred => pred == item)
                                              != mandatoryAttributesForTheType.FindLastIndex(pred => pred == item)))
                        {
                            throw new Exception("There is a duplicate in mandatoryAttributesForTheType list!");
                        }

                        // Remove non used attribute from list
                        mandatoryAttributesForTheType.Remove(eaid.speed_of_rotation);
                    }
                }
                return mandatoryAttributesForTheType;
            }
        }

        private static readonly object MandatoryAttributesWithSpecialValidationLock = new object();
        private static List<short> mandatoryAttributesWithSpecialValidationForTheType = null;
        protected override List<short> MandatoryAttributesWithSpecialValidation
        {
            get
            {
                lock (MandatoryAttributesWithSpecialValidationLock)
                {
                    if (mandatoryAttributesWithSpecialValidationForTheType == null)
                    {
                        mandatoryAttributesWithSpecialValidationForTheType = new List<short>(
                            base.MandatoryAttributesWithSpecialValidation);

                        if (mandatoryAttributesWithSpecialValidationForTheType.Exists(item => mandatoryAttributesWithSpecialValidationForTheType.FindIndex(pred => pred == item)
                                              != mandatoryAttributesWithSpecialValidationForTheType.FindLastIndex(pred => pred == item)))
                        {
                            throw new Exception("There is a duplicate in mandatoryAttributesWithSpecialValidationForTheType list!");
                        }
                    }
                }
                return mandatoryAttributesWithSpecialValidationForTheType;
            }
        }

        /// <summary>
        /// Static map of attribute id to XML element name for this type, built on first access
        /// under the lock by InitAIDToElemNames.
        /// </summary>
        private static readonly object AIDToElemNamesLock = new object();
        private static Dictionary<short, string> aidToElemNamesForTheType = null;
        protected override Dictionary<short, string> AIDToElemNames
        {
            get
            {
                lock (AIDToElemNamesLock)
                {
                    lock (AIDToElemNamesLock)
                    {
                        if (aidToElemNamesForTheType == null)
                        {
                            aidToElemNamesForTheType = new Dictionary<short, string>();
                            InitAIDToElemNames();
                        }
                    }
                }
                return aidToElemNamesForTheType;
            }
        }

        /// <summary>
        /// Copies the base map and then adds installation_definition; Dictionary.Add throws if the
        /// base map already holds that id.
        /// </summary>
        private void InitAIDToElemNames()
        {
            foreach (var kvp in base.AIDToElemNames)
            {
                aidToElemNamesForTheType.Add(kvp.Key, kvp.Value);
            }
            aidToElemNamesForTheType.Add(eaid.installation_definition, "installation_definition");
        }
        #endregion

        #region Union methods

        public override bool Fill(XElement productInfo)
        {
            // A null element returns false at once, before the base fill or any attribute is
            // touched.
            if (productInfo == null)
            {
                return false; // Faster fill without parsing the xml
            }
            bool success = base.Fill(productInfo);
            // After the base fill, speed_of_rotation is set to 2 when that attribute exists,
            // matching its removal from the mandatory list.
            SetValueForAttributeIfKeyExist(eaid.speed_of_rotation.GetMCName(), 2);

            // Check also those mandatory parameters that are in xml and not constant
            var attrIdsThatMustAlsoBeInTheXML = new List<short>
                                                {
                                                     eaid.installation_definition
                                                };

            foreach (short attrID in attrIdsThatMustAlsoBeInTheXML)
            {
                // The non-short-circuit | always calls SetAttribute, so the attribute is read from
                // the XML even when it is not mandatory. A failed read lowers success only for a
                // mandatory id; for example, not mandatory and failed gives true | false = true.
                success &= !MandatoryAttributes.Contains(attrID) | SetAttribute(productInfo, typeof(XElement), attrID);
            }
            return success;
        }

        public override bool Validate()
        {
            // Adds no checks of its own; the result is the base validation result.
            if (!base.Validate())
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
