using RenroTo.Models.OverridedMagiQpd;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Qdraw;

namespace RenroTo.Models.Products
{
    /// <summary>
    /// A product class for pipe components that contain additional information about the dimensions or connections
    /// about different pipe components.
    /// </summary>
    public class OtherPipeComponentProduct : PipingProduct
    {
        #region Enums
        /// <summary>
        /// Each member except UNKNOWN has a shape code in deviceTypeDictionary; saving with UNKNOWN
        /// leaves the stored shape code as it is.
        /// </summary>
        public enum ComponentDeviceType
        {
            FlowMeter,
            ExpansionVessel,
            Accumulator,
            AirSeparator,
            Joint,
            Filter,
            Other,
            UNKNOWN
        }
        #endregion Enums

        #region Properties

        private ComponentDeviceType deviceType;
        public ComponentDeviceType DeviceType
        {
            get { return deviceType; }
            set { deviceType = value; }
        } //ak<short> 1110 Shape Attribute

        /// <summary>
        /// Gets the device type dictionary
        /// </summary>
        public Dictionary<ComponentDeviceType, short> DeviceTypeDictionary
        {
            get { return deviceTypeDictionary; }
        }
        #endregion Properties

        #region General

        /// <summary>
        /// Updates the product after read
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="qbaseController"></param>
        /// <param name="isCreateMissingQmodelParams"></param>
        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            ProductAttribute shapeAttribute;
            TryGetAttribute(CommonUtils.GetName(new ak<short>(1110)), out shapeAttribute);
            if (shapeAttribute != null && shapeAttribute.GetValue<List<short>>() != null && shapeAttribute.GetValue<List<short>>().Count > 0)
            {
                // An unmatched shape code gives UNKNOWN, so the save keeps that code.
                DeviceType = deviceTypeDictionary.Where(x => x.Value == shapeAttribute.GetValue<List<short>>()[0]).Select(x => x.Key).DefaultIfEmpty(ComponentDeviceType.UNKNOWN).First();
            }
            else
            {
                // A missing or empty shape attribute falls back to Other.
                DeviceType = ComponentDeviceType.Other;
            }
            
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
        }

        /// <summary>
        /// Prepares the product to be saved
        /// </summary>
        /// <param name="updateVersion">bool flag true if the version should be updated, that is when clicking save product or version
        /// Set it to false if the version should not be updated, that is when clicking clone as new version</param>
        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            // Qmodel params are refreshed from the dimensions first, so SetBehavior reads ports
            // with the current dimensions.
            UpdateQmodelParamsFromDimensions();

            ProductAttribute attribute;
            TryGetAttribute(CommonUtils.GetName(new ak<short>(1110)), out attribute);
            short shapeCode;
            // UNKNOWN has no shape code, so the stored one is left as it is.
            if (attribute != null && deviceTypeDictionary.TryGetValue(this.DeviceType, out shapeCode))
            {
                attribute.SetValue<List<short>>(new List<short>() { shapeCode });
            }

            SetBehavior();

            base.ProductUpdateBeforeSave(updateVersion);
        }

        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
            // New components start as Other, the same fallback used when reading.
            this.DeviceType = ComponentDeviceType.Other;
            base.ProductSpecificInitializationOnCreate(isCreatedByTemplate, qbaseController);
        }

        /// <summary>
        /// Handles the excludeApplication attribute
        /// </summary>
        /// <param name="exclude"></param>
        public override void HandleExcludeApplication(string exclude = "")
        {
            // The 90-degree case swaps the MC code to 142 and keeps the MRV code of the LOD
            // choice; the exclude argument is always ignored here.
            if (IsPipeAngle90Degrees() == true) 
            {
                if (IsLodOnly == true)
                {
                    base.HandleExcludeApplication("MC142,MRV182");
                }
                else
                {
                    base.HandleExcludeApplication("MC142,MRV141");
                }
            }
            else
            {
                if (IsLodOnly == true)
                {
                    base.HandleExcludeApplication("MC182,MRV182");
                }
                else
                {
                    base.HandleExcludeApplication("MC141,MRV141");
                }
            }
        }

        /// <summary>
        /// Returns 0 when the product has no qmodel params, so a 0 result does not tell a missing
        /// value from a zero diameter.
        /// </summary>
        public double GetDiameter()
        {
            ProductAttribute qmodelParams = RenroTo.Utils.QmodelParams.GetQmodelParams(this);
            if (qmodelParams == null)
            {
                return 0;
            }

            return RenroTo.Utils.QmodelParams.GetValue(qmodelParams, "D");
        }

        #endregion General

        #region Cloning

        /// <summary>
        /// Clones the product based on the cloneClassID or if no clone class id is set the product will be cloned as the type
        /// specified when called by callers such as Product.Clone<OtherPipeComponentProduct>(...);
        /// </summary>
        /// <typeparam name="T">The product type calling this function</typeparam>
        /// <param name="selectedAttributes">List of attributes that will be cloned</param>
        /// <param name="cloneClassID">the classID from catalog</param>
        /// <returns></returns>
        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, 
            uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            // A catalog class ID decides the resulting product type; without one the clone stays
            // an OtherPipeComponentProduct.
            if (cloneClassID != null)
            {
                switch (cloneClassID)
                {
                    case (uint)DeviceClassIDCatalog.PipeComponent:
                        return base.Clone<OtherPipeComponentProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    case (uint)DeviceClassIDCatalog.Valves:
                        return base.Clone<OtherValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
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

                // Class IDs not listed fall back to this class, keeping the given ID.
                return base.Clone<OtherPipeComponentProduct>(selectedAttributes, cloneClassID, selectedDatasets);
            }

            return base.Clone<OtherPipeComponentProduct>(selectedAttributes, null, selectedDatasets);
        }
        #endregion Cloning

        #region Behavior

        /// <summary>
        /// Picks the behaviour codes from the number and placement of ports whose connection IDs
        /// lie strictly between 300 and 400.
        /// </summary>
        private void SetBehavior()
        {
            ProductAttribute behaviorAttribute;

            // With no variants or no Behaviour attribute, nothing is changed.
            if (this.Variants.Count == 0 || TryGetAttribute(eaid.eaidBehaviour_LOV_.GetMCName(), out behaviorAttribute) == false)
            {
                return;
            }

            CQmdConnectionPort[] ports = GetConnectionPortsWithCurrentDimensions();
            CQmdConnectionPort[] nestedPorts = ports?.Where(port => port.connectionId() > 300 &&
            port.connectionId() < 400).ToArray();

            // No such ports, for example when ports cannot be read, gives the first code list.
            if (nestedPorts == null || nestedPorts.Count() == 0)
            {
                behaviorAttribute.SetValue<List<long>>(new List<long>() { 101001, 101002, 102201, 103009, 107001, 108001, 110001 });
                return;
            }

            // Exactly one such port gives its own code list.
            if (nestedPorts.Count() == 1)
            {
                behaviorAttribute.SetValue<List<long>>(new List<long>() { 101201, 101202, 101001, 101002, 103001, 110001, 104001, 108001, 109001, 111001 });
                return;
            }

            CQmdConnectionPoint[] pipePorts;
            // With two or more ports, the first two pipe connections decide: a right angle or an
            // offset opposite layout each has a code list.
            if (GetPipeConnections(out pipePorts) == true)
            {
                ConnectionPortOrientation orientation = CommonUtils.GetPortOrientation(pipePorts[0], pipePorts[1]);

                if (orientation == ConnectionPortOrientation.RightAngle)
                {
                    behaviorAttribute.SetValue<List<long>>(new List<long>() { 108004, 101001, 101002, 101201, 101202, 101301, 101302, 103006, 107001, 109001, 110001 });
                    return;
                }
                else if (orientation == ConnectionPortOrientation.OppositeNotSameLine)
                {
                    behaviorAttribute.SetValue<List<long>>(new List<long>() { 101001, 101002, 103008, 104001, 108001, 109001, 110001 });
                    return;
                }
            }

            // Any other layout, or pipe connections that cannot be read, leaves the behaviour
            // empty.
            behaviorAttribute.Clear();
        }

        #endregion Behavior
        #region Dictionaries

        private Dictionary<ComponentDeviceType, short> deviceTypeDictionary = new Dictionary<ComponentDeviceType, short>
        {
            { ComponentDeviceType.FlowMeter , 500 },
            { ComponentDeviceType.ExpansionVessel , 505 },
            { ComponentDeviceType.Accumulator , 506 },
            { ComponentDeviceType.AirSeparator , 510 },
            { ComponentDeviceType.Joint , 520 },
            { ComponentDeviceType.Filter , 530 },
            { ComponentDeviceType.Other , 590 },
        };

        #endregion Dictionaries
    }
}
