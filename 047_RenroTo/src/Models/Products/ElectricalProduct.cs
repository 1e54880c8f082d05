/*
 * Gives electrical products two behaviours driven by class ID: a Revit category kept in an
 * attribute, and the exclude string passed to the base HandleExcludeApplication. RevitCategoryType
 * reads and writes the category. SetDefaultRevitCategory sets a per-class value when a product is
 * created, and again after a read when the stored value is not positive. RevitCategoryTypes lists
 * the choices each class offers. HandleExcludeApplication picks its string from the class ID, the
 * IsLodOnly flag and, for cable facilities, whether a CL dimension exists. MoveValuesToVariant
 * hands a fixed set of attributes over to a Variant and empties most of them on the product.
 */
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using System;
using System.Collections.Generic;

namespace RenroTo.Models.Products
{
    /// <summary>
    /// Each per-class decision below switches on base.ClassID against cid constants, and a class ID
    /// that a switch does not list gets that switch's default branch.
    /// </summary>
    public class ElectricalProduct : Product
    {
        /// <summary>
        /// Fills in a missing or unset category after loading. Any value of 0 or below is replaced
        /// by the class default, and that includes the -1 the getter returns when the attribute is
        /// absent. If the attribute itself is absent, the setter stores nothing and the value stays
        /// -1.
        /// </summary>
        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            if (this.RevitCategoryType <= 0)
            {
                this.SetDefaultRevitCategory();
            }
        }

        /// <summary>
        /// Every new product gets the class default, whether or not it came from a template, so any
        /// category a template carried is overwritten.
        /// </summary>
        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
            this.SetDefaultRevitCategory();
        }

        /// <summary>
        /// Backed by the attribute named from MIGD_RevitCategoryType_db.Key. Reading returns -1
        /// when that attribute is absent, and writing is dropped without error in that case, so
        /// this property can never create the attribute.
        /// </summary>
        public short RevitCategoryType
        {
            get
            {
                short result = -1;
                string nameKey = CommonUtils.GetName<MIGD_RevitCategoryType_db>(MIGD_RevitCategoryType_db.Key);
                if (base.Attributes.ContainsKey(nameKey))
                {
                    result = base.Attributes[nameKey].GetValue<short>();
                }
                return result;
            }
            set
            {
                string nameKey = CommonUtils.GetName<MIGD_RevitCategoryType_db>(MIGD_RevitCategoryType_db.Key);
                if (base.Attributes.ContainsKey(nameKey))
                {
                    base.Attributes[nameKey].SetValue<short>(value);
                }
            }
        }

        /// <summary>
        /// Picks the exclude string from the class ID and IsLodOnly and passes it to the base; the
        /// exclude argument is not read. Nothing reaches the base when the Mcm_ConstructionTo
        /// attribute is absent or when the class ID is not listed, because the default case returns
        /// early.
        /// </summary>
        public override void HandleExcludeApplication(string exclude = "")
        {
            ProductAttribute productAttribute = null;
            // The bool result is ignored. A failed lookup leaves productAttribute null, and the
            // check below catches that.
            this.TryGetAttribute(CommonUtils.GetName<Mcm_ConstructionTo_db>(Mcm_ConstructionTo_db.Key), out productAttribute);
            if (productAttribute != null)
            {
                switch (base.ClassID)
                {
                    // Cable facilities depend on a dimension named exactly CL, and the match is
                    // case-sensitive. With CL present the second code is MRV201 in both LOD modes.
                    // Without CL, or with no Dimensions list at all, the strings are the same as
                    // on the shared path after the switch.
                    case cid.CCABLE_FACILITY:
                        if (this.Dimensions != null)
                        {
                            bool hasClDimension = false;
                            // The loop does not stop at the first match; one CL among any number
                            // of dimensions is enough to set the flag.
                            foreach (Dimension dimension in this.Dimensions)
                            {
                                if (dimension.Name.Equals("CL"))
                                {
                                    hasClDimension = true;
                                }
                            }
                            if (hasClDimension)
                            {
                                if (this.IsLodOnly)
                                {
                                    base.HandleExcludeApplication("MCE182,MRV201");
                                    return;
                                }
                                base.HandleExcludeApplication("MCE141,MRV201");
                                return;
                            }
                            else
                            {
                                if (this.IsLodOnly)
                                {
                                    base.HandleExcludeApplication("MCE182,MRV182");
                                    return;
                                }
                                base.HandleExcludeApplication("MCE141,MRV131");
                                return;
                            }
                        }
                        else
                        {
                            if (this.IsLodOnly)
                            {
                                base.HandleExcludeApplication("MCE182,MRV182");
                                return;
                            }
                            base.HandleExcludeApplication("MCE141,MRV131");
                            return;
                        }
                    // These classes break out of the switch and use the shared strings after it:
                    // MCE182,MRV182 when IsLodOnly is set, otherwise MCE141,MRV131.
                    case cid.CELECTRICAL:
                    case cid.CISOLATING_SWITCH:
                    case cid.CELECTRICAL_3159089:
                    case cid.CSTAND_ALONE:
                    case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_4_20_KW:
                    case cid.CVARIABLE_SPEED_DRIVE:
                        break;
                    // Uses the same LOD-only string as the shared path, but the full string ends
                    // in MRV141 instead of MRV131.
                    case cid.CELECTRIC_HEATER:
                    case cid.CELECTRICAL_3158835:
                    case cid.CPOWER_FACTOR_CORRECTION:
                    case cid.CSTAND_ALONE_CONNECTION_MANUAL_COUNTER:
                    case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_UNDER_4_KW:
                    case cid.CTHREE_PHASE_SWITCH_STAR_DELTA_MOTORS_UNDER_160_KW:
                    case cid.CVARIABLE_SPEED_DRIVE_DISCONNECTOR_SWITCH:
                    case cid.CSTAND_ALONE_SIMPLE:
                    case cid.CTHERMAL_FUSE:
                    case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_20_45_KW:
                    case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_45_75_KW:
                    case cid.CCOOLING_CEILING:
                    case cid.CSERIES_CONNECTION_INDUCTORS:
                    case cid.CRIGID_CAPACITORS:
                        if (this.IsLodOnly)
                        {
                            base.HandleExcludeApplication("MCE182,MRV182");
                            return;
                        }
                        base.HandleExcludeApplication("MCE141,MRV141");
                        return;
                    // This class uses its own codes, with two codes in LOD-only mode and three
                    // otherwise.
                    case cid.CTHREE_PHASE_SWITCH_SOFT_MOTORS_UNDER_160_KW:
                        if (this.IsLodOnly)
                        {
                            base.HandleExcludeApplication("MCE,MRV182");
                            return;
                        }
                        base.HandleExcludeApplication("MCE,MC,MRV162");
                        return;
                    // IsLodOnly is not checked here, so the string is the same in both modes.
                    case cid.CFILTER_CONNECTION_CONTROL:
                        base.HandleExcludeApplication("MCE192,MRV192");
                        return;
                    // Unlisted classes return without calling the base, so no exclude string is
                    // applied to them.
                    default:
                        return;
                }
                // Reached only from the break group above, since every other case returns inside
                // the switch.
                if (this.IsLodOnly)
                {
                    base.HandleExcludeApplication("MCE182,MRV182");
                    return;
                }
                base.HandleExcludeApplication("MCE141,MRV131");
            }
        }

        /// <summary>
        /// Each listed attribute moves only when both this product and the variant have it. If
        /// either lookup fails, that attribute is skipped and the others still move. The value is
        /// read with the type it is stored as (string, short, float or List&lt;float&gt;) and then
        /// emptied on the product, so after the call it lives on the variant.
        /// </summary>
        public override void MoveValuesToVariant(Variant variant)
        {
            ProductAttribute productAttribute = null;
            ProductAttribute productAttribute2 = null;
            // The article number is copied to the variant but, unlike the attributes after it,
            // left in place on the product.
            if (this.TryGetAttribute(CommonUtils.GetName<MIGD_ArtNumber_db>(MIGD_ArtNumber_db.Key), out productAttribute) && variant.TryGetAttribute(CommonUtils.GetName<MIGD_ArtNumber_db>(MIGD_ArtNumber_db.Key), out productAttribute2))
            {
                productAttribute2.SetValue<string>(productAttribute.GetValue<string>());
            }
            productAttribute = null;
            productAttribute2 = null;
            // From here on, each scalar value is copied and then emptied on the product with
            // Clear.
            if (this.TryGetAttribute(CommonUtils.GetName<MIGD_SupplierArtNoColour_db>(MIGD_SupplierArtNoColour_db.Key), out productAttribute) && variant.TryGetAttribute(CommonUtils.GetName<MIGD_SupplierArtNoColour_db>(MIGD_SupplierArtNoColour_db.Key), out productAttribute2))
            {
                productAttribute2.SetValue<short>(productAttribute.GetValue<short>());
                productAttribute.Clear();
            }
            productAttribute = null;
            productAttribute2 = null;
            if (this.TryGetAttribute(CommonUtils.GetName<MIGD_ProductName_db>(MIGD_ProductName_db.Key), out productAttribute) && variant.TryGetAttribute(CommonUtils.GetName<MIGD_ProductName_db>(MIGD_ProductName_db.Key), out productAttribute2))
            {
                productAttribute2.SetValue<short>(productAttribute.GetValue<short>());
                productAttribute.Clear();
            }
            productAttribute = null;
            productAttribute2 = null;
            if (this.TryGetAttribute(CommonUtils.GetName<MIGD_ProductNameExt_db>(MIGD_ProductNameExt_db.Key), out productAttribute) && variant.TryGetAttribute(CommonUtils.GetName<MIGD_ProductNameExt_db>(MIGD_ProductNameExt_db.Key), out productAttribute2))
            {
                productAttribute2.SetValue<short>(productAttribute.GetValue<short>());
                productAttribute.Clear();
            }
            productAttribute = null;
            productAttribute2 = null;
            if (this.TryGetAttribute(CommonUtils.GetName<Mcm_ConstructionWidth_db>(Mcm_ConstructionWidth_db.Key), out productAttribute) && variant.TryGetAttribute(CommonUtils.GetName<Mcm_ConstructionWidth_db>(Mcm_ConstructionWidth_db.Key), out productAttribute2))
            {
                productAttribute2.SetValue<float>(productAttribute.GetValue<float>());
                productAttribute.Clear();
            }
            productAttribute = null;
            productAttribute2 = null;
            if (this.TryGetAttribute(CommonUtils.GetName<MIGD_BodyMaterial_db>(MIGD_BodyMaterial_db.Key), out productAttribute) && variant.TryGetAttribute(CommonUtils.GetName<MIGD_BodyMaterial_db>(MIGD_BodyMaterial_db.Key), out productAttribute2))
            {
                productAttribute2.SetValue<short>(productAttribute.GetValue<short>());
                productAttribute.Clear();
            }
            productAttribute = null;
            productAttribute2 = null;
            if (this.TryGetAttribute(CommonUtils.GetName<MCM_ProductFinishForList_db>(MCM_ProductFinishForList_db.Key), out productAttribute) && variant.TryGetAttribute(CommonUtils.GetName<MCM_ProductFinishForList_db>(MCM_ProductFinishForList_db.Key), out productAttribute2))
            {
                productAttribute2.SetValue<short>(productAttribute.GetValue<short>());
                productAttribute.Clear();
            }
            productAttribute = null;
            productAttribute2 = null;
            if (this.TryGetAttribute(CommonUtils.GetName<Mcm_ConstructionHeight_db>(Mcm_ConstructionHeight_db.Key), out productAttribute) && variant.TryGetAttribute(CommonUtils.GetName<Mcm_ConstructionHeight_db>(Mcm_ConstructionHeight_db.Key), out productAttribute2))
            {
                productAttribute2.SetValue<float>(productAttribute.GetValue<float>());
                productAttribute.Clear();
            }
            productAttribute = null;
            productAttribute2 = null;
            if (this.TryGetAttribute(CommonUtils.GetName<MIGD_Finish_db>(MIGD_Finish_db.Key), out productAttribute) && variant.TryGetAttribute(CommonUtils.GetName<MIGD_Finish_db>(MIGD_Finish_db.Key), out productAttribute2))
            {
                productAttribute2.SetValue<short>(productAttribute.GetValue<short>());
                productAttribute.Clear();
            }
            productAttribute = null;
            productAttribute2 = null;
            // The list and string attributes are emptied by setting null instead of calling Clear.
            if (this.TryGetAttribute(CommonUtils.GetName<MCM_ConstructionCableTrayLengthNoRadius_db>(MCM_ConstructionCableTrayLengthNoRadius_db.Key), out productAttribute) && variant.TryGetAttribute(CommonUtils.GetName<MCM_ConstructionCableTrayLengthNoRadius_db>(MCM_ConstructionCableTrayLengthNoRadius_db.Key), out productAttribute2))
            {
                productAttribute2.SetValue<List<float>>(productAttribute.GetValue<List<float>>());
                productAttribute.SetValue<List<float>>(null);
            }
            productAttribute = null;
            productAttribute2 = null;
            if (this.TryGetAttribute(CommonUtils.GetName<MCM_ConstructionCableTrayRadiusNoLength_db>(MCM_ConstructionCableTrayRadiusNoLength_db.Key), out productAttribute) && variant.TryGetAttribute(CommonUtils.GetName<MCM_ConstructionCableTrayRadiusNoLength_db>(MCM_ConstructionCableTrayRadiusNoLength_db.Key), out productAttribute2))
            {
                productAttribute2.SetValue<List<float>>(productAttribute.GetValue<List<float>>());
                productAttribute.SetValue<List<float>>(null);
            }
            productAttribute = null;
            productAttribute2 = null;
            if (this.TryGetAttribute(CommonUtils.GetName<MCM_ConstructionCableWidthRange_db>(MCM_ConstructionCableWidthRange_db.Key), out productAttribute) && variant.TryGetAttribute(CommonUtils.GetName<MCM_ConstructionCableWidthRange_db>(MCM_ConstructionCableWidthRange_db.Key), out productAttribute2))
            {
                productAttribute2.SetValue<string>(productAttribute.GetValue<string>());
                productAttribute.SetValue<string>(null);
                return;
            }
        }

        /// <summary>
        /// Builds a new dictionary on every read, so a caller may change it without affecting later
        /// reads. Keys are MIGD_RevitCategoryType_Values cast to short, and values are display
        /// labels. For each class listed here, the default from SetDefaultRevitCategory is one of
        /// the offered keys; for example, CELECTRIC_HEATER defaults to RevitDataDevices, the first
        /// of its three entries. Unlisted classes get an empty dictionary.
        /// </summary>
        public Dictionary<short, String> RevitCategoryTypes
        {
            get
            {
                switch (base.ClassID)
                {
                    case cid.CCABLE_FACILITY:
                        return new Dictionary<short, String> { 
                        {(short)MIGD_RevitCategoryType_Values.RevitLightingFixtures , "Lighting fixtures"}
                        };
                    case cid.CELECTRICAL:
                    case cid.CELECTRICAL_3159089:
                    case cid.CSTAND_ALONE:
                    case cid.CTHREE_PHASE_SWITCH_SOFT_MOTORS_UNDER_160_KW:
                    case cid.CFILTER_CONNECTION_CONTROL:
                        return new Dictionary<short, String> { 
                        {(short)MIGD_RevitCategoryType_Values.RevitElectricalFixtures , "Electrical fixtures"}
                        };
                    case cid.CELECTRIC_HEATER:
                        return new Dictionary<short, String> { 
                        { (short)MIGD_RevitCategoryType_Values.RevitDataDevices , "Data devices"},
                        {(short)MIGD_RevitCategoryType_Values.RevitCommunicationDevices , "Communication devices" },
                        {(short)MIGD_RevitCategoryType_Values.RevitTelephoneDevices , "Telephone devices"},
                        };
                    case cid.CISOLATING_SWITCH:
                        return new Dictionary<short, String> { 
                        { (short)MIGD_RevitCategoryType_Values.RevitLightingDevices , "Lighting devices"},
                        {(short)MIGD_RevitCategoryType_Values.RevitElectricalEquipment , "Electrical equipment" },
                        {(short)MIGD_RevitCategoryType_Values.RevitElectricalFixtures , "Electrical fixtures"}
                        };
                    case cid.CELECTRICAL_3158835:
                    case cid.CSERIES_CONNECTION_INDUCTORS:
                        return new Dictionary<short, String> { 
                        {(short)MIGD_RevitCategoryType_Values.RevitCommunicationDevices , "Communication devices" },
                        };
                    case cid.CPOWER_FACTOR_CORRECTION:
                        return new Dictionary<short, String> { 
                        {(short)MIGD_RevitCategoryType_Values.RevitElectricalFixtures , "Electrical fixtures" },
                        {(short)MIGD_RevitCategoryType_Values.RevitCommunicationDevices , "Communication devices" },
                        {(short)MIGD_RevitCategoryType_Values.RevitDataDevices , "Data devices"},
                        {(short)MIGD_RevitCategoryType_Values.RevitFireAlarmDevices , "Fire alarm devices"},
                        {(short)MIGD_RevitCategoryType_Values.RevitSecurityDevices , "Security devices"},
                        {(short)MIGD_RevitCategoryType_Values.RevitTelephoneDevices , "Telephone devices"},
                        };
                    case cid.CSTAND_ALONE_CONNECTION_MANUAL_COUNTER:
                        return new Dictionary<short, String> { 
                        {(short)MIGD_RevitCategoryType_Values.RevitSecurityDevices , "Security devices"},
                        };
                    case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_4_20_KW:
                        return new Dictionary<short, String> { 
                        {(short)MIGD_RevitCategoryType_Values.RevitElectricalEquipment , "Electrical equipment" },
                        {(short)MIGD_RevitCategoryType_Values.RevitElectricalFixtures , "Electrical fixtures"}
                        };
                    case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_UNDER_4_KW:
                    case cid.CVARIABLE_SPEED_DRIVE_DISCONNECTOR_SWITCH:
                        return new Dictionary<short, String> { 
                        { (short)MIGD_RevitCategoryType_Values.RevitDataDevices , "Data devices"},
                        {(short)MIGD_RevitCategoryType_Values.RevitCommunicationDevices , "Communication devices" },
                        {(short)MIGD_RevitCategoryType_Values.RevitFireAlarmDevices , "Fire alarm devices"},
                        {(short)MIGD_RevitCategoryType_Values.RevitSecurityDevices , "Security devices"},
                        {(short)MIGD_RevitCategoryType_Values.RevitTelephoneDevices , "Telephone devices"},
                        };
                    case cid.CTHREE_PHASE_SWITCH_STAR_DELTA_MOTORS_UNDER_160_KW:
                    case cid.CTHERMAL_FUSE:
                        return new Dictionary<short, String> { 
                        {(short)MIGD_RevitCategoryType_Values.RevitDataDevices , "Data devices" },
                        {(short)MIGD_RevitCategoryType_Values.RevitElectricalEquipment , "Electrical equipment"},
                        { (short)MIGD_RevitCategoryType_Values.RevitLightingDevices , "Lighting devices"}
                        };
                    case cid.CVARIABLE_SPEED_DRIVE:
                        return new Dictionary<short, String> { 
                        {(short)MIGD_RevitCategoryType_Values.RevitElectricalFixtures , "Electrical fixtures"},
                        {(short)MIGD_RevitCategoryType_Values.RevitElectricalEquipment , "Electrical equipment"},
                        { (short)MIGD_RevitCategoryType_Values.RevitLightingDevices , "Lighting devices"}
                        };
                    case cid.CSTAND_ALONE_SIMPLE:
                        return new Dictionary<short, String> { 
                        {(short)MIGD_RevitCategoryType_Values.RevitDataDevices , "Data devices" },
                        {(short)MIGD_RevitCategoryType_Values.RevitElectricalEquipment , "Electrical equipment"}
                        };
                    case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_20_45_KW:
                    case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_45_75_KW:
                        return new Dictionary<short, String> { 
                        {(short)MIGD_RevitCategoryType_Values.RevitDataDevices , "Data devices" },
                        { (short)MIGD_RevitCategoryType_Values.RevitLightingDevices , "Lighting devices"}
                        };
                    case cid.CCOOLING_CEILING:
                        return new Dictionary<short, String> { 
                        {(short)MIGD_RevitCategoryType_Values.RevitElectricalEquipment , "Electrical equipment" }
                        };
                    case cid.CRIGID_CAPACITORS:
                        return new Dictionary<short, String> { 
                        {(short)MIGD_RevitCategoryType_Values.RevitFireAlarmDevices , "Fire alarm devices"}
                        };
                    default:
                        return new Dictionary<short, String>();
                }
            }
        }

        /// <summary>
        /// Passes ElectricalProduct rather than T as the type argument to the base clone.
        /// </summary>
        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            return base.Clone<ElectricalProduct>(selectedAttributes, cloneClassID, selectedDatasets);
        }

        /// <summary>
        /// Maps each class ID to one category value through the RevitCategoryType setter, so
        /// nothing is stored when the attribute is missing. Class IDs not listed here fall through
        /// to RevitElectricalEquipment.
        /// </summary>
        private void SetDefaultRevitCategory()
        {
            switch (base.ClassID)
            {
                case cid.CCABLE_FACILITY:
                    this.RevitCategoryType = (short)MIGD_RevitCategoryType_Values.RevitLightingFixtures;
                    break;
                case cid.CELECTRICAL:
                case cid.CELECTRICAL_3159089:
                // CPOWER_FACTOR_CORRECTION and CVARIABLE_SPEED_DRIVE both offer several
                // categories, and this default is the first key in each of their lists.
                case cid.CPOWER_FACTOR_CORRECTION:
                case cid.CSTAND_ALONE:
                case cid.CTHREE_PHASE_SWITCH_SOFT_MOTORS_UNDER_160_KW:
                case cid.CVARIABLE_SPEED_DRIVE:
                case cid.CFILTER_CONNECTION_CONTROL:
                    this.RevitCategoryType = (short)MIGD_RevitCategoryType_Values.RevitElectricalFixtures;
                    break;
                case cid.CELECTRIC_HEATER:
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_UNDER_4_KW:
                case cid.CTHREE_PHASE_SWITCH_STAR_DELTA_MOTORS_UNDER_160_KW:
                case cid.CVARIABLE_SPEED_DRIVE_DISCONNECTOR_SWITCH:
                case cid.CSTAND_ALONE_SIMPLE:
                case cid.CTHERMAL_FUSE:
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_20_45_KW:
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_45_75_KW:
                    this.RevitCategoryType = (short)MIGD_RevitCategoryType_Values.RevitDataDevices;
                    break;
                case cid.CISOLATING_SWITCH:
                    this.RevitCategoryType = (short)MIGD_RevitCategoryType_Values.RevitLightingDevices;
                    break;
                case cid.CELECTRICAL_3158835:
                case cid.CSERIES_CONNECTION_INDUCTORS:
                    this.RevitCategoryType = (short)MIGD_RevitCategoryType_Values.RevitCommunicationDevices;
                    break;
                case cid.CSTAND_ALONE_CONNECTION_MANUAL_COUNTER:
                    this.RevitCategoryType = (short)MIGD_RevitCategoryType_Values.RevitSecurityDevices;
                    break;
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_4_20_KW:
                case cid.CCOOLING_CEILING:
                    this.RevitCategoryType = (short)MIGD_RevitCategoryType_Values.RevitElectricalEquipment;
                    break;
                case cid.CRIGID_CAPACITORS:
                    this.RevitCategoryType = (short)MIGD_RevitCategoryType_Values.RevitFireAlarmDevices;
                    break;
                default:
                    this.RevitCategoryType = (short)MIGD_RevitCategoryType_Values.RevitElectricalEquipment;
                    break;
            }
        }
    }
}
