using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using Qdraw;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenroTo.Models.Products
{
    /// <summary>
    /// A product class for pipe components that contain additional information about the dimensions or connections
    /// about different valves.
    /// </summary>
    public class OtherValveProduct : PipingProduct
    {
        #region Enums
        /// <summary>
        /// Each member except UNKNOWN maps to a shape code in deviceTypeDictionary; UNKNOWN has no
        /// entry, so saving with it leaves the stored shape code as it is.
        /// </summary>
        public enum ValveDeviceType
        {
            PressureReducingValve,
            CheckValve,
            TwoWayValveManual,
            TwoWayValveWithMotor,
            ThreeWayValve,
            ThreeWayValveWithMotor,
            SafetyValve,
            MagneticValve,
            PneumaticValve,
            UNKNOWN
        }
        #endregion Enums

        #region General

        /// <summary>
        /// Gets or sets device type.
        /// </summary>
        public ValveDeviceType DeviceType { get; set; } //Shape Attribute

        /// <summary>
        /// Gets device type dictionary.
        /// </summary>
        public Dictionary<ValveDeviceType, short> DeviceTypeDictionary
        {
            get { return deviceTypeDictionary; }
        }

        /// <summary>
        /// Updates the product after read
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="qbaseController"></param>
        /// <param name="isCreateMissingQmodelParams"></param>
        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            // Defaults to CheckValve so a product without a usable shape attribute still gets a
            // device type.
            DeviceType = ValveDeviceType.CheckValve;

            ProductAttribute shapeAttribute;

            // Only the first entry of the shape list is used; a null or empty list keeps the
            // CheckValve default.
            if (TryGetAttribute(CommonUtils.GetName(new ak<short>(1110)), out shapeAttribute)
                && shapeAttribute.GetValue<List<short>>() != null && shapeAttribute.GetValue<List<short>>().Count > 0)
            {
                // A stored shape code with no entry gives UNKNOWN, so the save keeps that code.
                DeviceType = deviceTypeDictionary.Where(x => x.Value == shapeAttribute.GetValue<List<short>>()[0]).Select(x => x.Key).DefaultIfEmpty(ValveDeviceType.UNKNOWN).First();
            }

            // The device type is resolved before the base read so that base logic sees the current
            // type.
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
        }

        /// <summary>
        /// Prepares the product to be saved
        /// </summary>
        /// <param name="updateVersion">bool flag true if the version should be updated, that is when clicking save product or version
        /// Set it to false if the version should not be updated, that is when clicking clone as new version</param>
        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            ProductAttribute attribute;
            // The shape attribute may be absent; then no shape code is written.
            TryGetAttribute(CommonUtils.GetName(new ak<short>(1110)), out attribute);
            short shapeCode;
            // UNKNOWN has no shape code, so the stored one is left as it is.
            if (attribute != null && deviceTypeDictionary.TryGetValue(this.DeviceType, out shapeCode))
            {
                attribute.SetValue<List<short>>(new List<short>() { shapeCode });
            }

            // Behaviour is set before the base save so it is stored along with the other
            // attributes.
            SetBehaviour();

            base.ProductUpdateBeforeSave(updateVersion);
        }

        /// <summary>
        /// Handles the excludeApplication attribute
        /// </summary>
        /// <param name="exclude"></param>
        public override void HandleExcludeApplication(string exclude = "")
        {
            // An empty exclude string means the class default; any other value passes through
            // unchanged.
            if (exclude.Equals(string.Empty))
            {
                // LOD-only products use the 182 exclusion pair, others the 141 pair.
                if (IsLodOnly == true)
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
        /// Product initializations on product creation in HardCodeProduct.cs
        /// </summary>
        /// <param name="isCreatedByTemplate"></param>
        /// <param name="qbaseController"></param>
        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate,
            QbaseController qbaseController)
        {
            // New valves start as CheckValve, the same default used when reading.
            this.DeviceType = ValveDeviceType.CheckValve;
            SetBehaviour();
        }

        /// <summary>
        /// Writes the behaviour codes only for products whose pipes meet at 90 degrees; otherwise
        /// the existing value is left alone.
        /// </summary>
        private void SetBehaviour()
        {
            if (IsPipeAngle90Degrees() == true)
            {
                ProductAttribute behaviourAttribute;
                // The lookup result is not checked, so a missing Behaviour attribute gives a null
                // reference below.
                TryGetAttribute(eaid.eaidBehaviour_LOV_.GetMCName(), out behaviourAttribute);

                // A safety valve gets the same code list plus 104001.
                if (this.DeviceType == ValveDeviceType.SafetyValve)
                {
                    behaviourAttribute.SetValue<List<long>>(new List<long>() { 108004, 101301, 101302, 101201, 101202, 103006, 107001, 109001, 104001 });
                }
                else
                {
                    behaviourAttribute.SetValue<List<long>>(new List<long>() { 108004, 101301, 101302, 101201, 101202, 103006, 107001, 109001 });
                }
            }
        }

        #endregion General

        #region Cloning

        /// <summary>
        /// Clones the product based on the cloneClassID or if no clone class id is set the product will be cloned as the type
        /// specified when called by callers such as Product.Clone<OtherValveProduct>(...);
        /// </summary>
        /// <typeparam name="T">The product type calling this function</typeparam>
        /// <param name="selectedAttributes">List of attributes that will be cloned</param>
        /// <param name="cloneClassID">the classID from catalog</param>
        /// <returns></returns>
        public override Product Clone<T>(Dictionary<string,
            ProductAttribute> selectedAttributes = null, uint? cloneClassID = null,
            List<Dataset> selectedDatasets = null)
        {
            // A catalog class ID decides the resulting product type; without one the clone stays
            // an OtherValveProduct.
            if (cloneClassID != null)
            {
                switch (cloneClassID)
                {
                    case (uint)DeviceClassIDCatalog.PipeComponent:
                        return base.Clone<OtherPipeComponentProduct>(selectedAttributes, cloneClassID,
                            selectedDatasets);
                    case (uint)DeviceClassIDCatalog.Valves:
                        return base.Clone<OtherValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    // Radiator valves and radiator set valves both clone into
                    // RadiatorValveProduct.
                    case (uint)DeviceClassIDCatalog.RadiatorValves:
                        return base.Clone<RadiatorValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    case (uint)DeviceClassIDCatalog.RadiatorSetValves:
                        return base.Clone<RadiatorValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    case (uint)DeviceClassIDCatalog.StopValves:
                        return base.Clone<StopValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    case (uint)DeviceClassIDCatalog.BalancingValves:
                        return base.Clone<BalancingValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    case (uint)DeviceClassIDCatalog.ThreePortValves:
                        return base.Clone<ThreePortValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    case (uint)DeviceClassIDCatalog.MixingValves:
                        return base.Clone<MixingValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                }

                // Class IDs not listed fall back to this class, but still pass the ID through.
                return base.Clone<OtherValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
            }

            return base.Clone<OtherValveProduct>(selectedAttributes, null, selectedDatasets);
        }

        #endregion Cloning

        #region Dictionaries

        /// <summary>
        /// Shape codes stored in the Shape attribute; each value must be unique, because reading
        /// maps a code back to its type by value.
        /// </summary>
        private Dictionary<ValveDeviceType, short> deviceTypeDictionary = new Dictionary<ValveDeviceType, short>
        {
            { ValveDeviceType.PressureReducingValve , 350 },
            { ValveDeviceType.CheckValve , 380 },
            { ValveDeviceType.TwoWayValveManual , 390 },
            { ValveDeviceType.TwoWayValveWithMotor , 400 },
            { ValveDeviceType.ThreeWayValve , 410 },
            { ValveDeviceType.ThreeWayValveWithMotor , 420 },
            { ValveDeviceType.SafetyValve , 430 },
            { ValveDeviceType.MagneticValve , 440 },
            { ValveDeviceType.PneumaticValve , 450 },
        };

        #endregion Dictionaries
    }
}
