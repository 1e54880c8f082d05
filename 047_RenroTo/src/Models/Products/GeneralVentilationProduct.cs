/*
 * Base class for ventilation products that decides whether a product is active by loading its 3D
 * geometry through QbaseController and looking for a connection port with an id from 200 to 299.
 * The after-read hook first updates dimensions from the model parameters. Third-party products are
 * then marked active and skip the rest, while others get IsActive from the model before the base
 * hook runs. Fill parses the XML through the base class, then sets IsActive and fills air device
 * dimension data. FinishFillDimDatasUsingQmodel uses that flag to compute dimensions only for
 * active products, and static per-type caches extend the base mandatory lists and id-to-element
 * map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RenroTo.ConstConfigHandlers;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;

namespace RenroTo.Models.Products
{
    public class GeneralVentilationProduct : CodeStructProduct
    {
        public bool IsAngle90BetweenConnectionPoints { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// AirTerminalDevicesProduct chooses its exclusion codes from this counter and
        /// ExtraDuctConnectionCount, and copies both in its Clone.
        /// </summary>
        public int NofDuctConnections { get; set; }

        public int ExtraDuctConnectionCount { get; set; }

        public short CurrentFnc { get; set; }

        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            // Dimensions are updated from the Qmodel parameters for every product, third-party
            // ones included, before the early return below.
            UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);
            // Third-party products are treated as active without reading the model, and the base
            // after-read hook is skipped for them.
            if (IsThirdPartyProduct())
            {
                IsActive = true;
                return;
            }
            IsActive = GetActiveInfoFromModel();
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
        }

        /// <summary>
        /// Evaluates from model parameters if product is active on the basis of connection ports id.
        /// </summary>
        /// <returns>Returns true if is active otherwise false.</returns>
        public bool GetActiveInfoFromModel()
        {
            bool isActive = false;
            ProductAttribute headerDrawingAttribute;
            // Without a qmd_geometry_file attribute no model is read and the product stays
            // inactive.
            if (TryGetAttribute(CommonUtils.GetName(new { eaid.qmd_geometry_file }), out headerDrawingAttribute))
            {
                Qdraw.C3dGeometry qcomp = new Qdraw.C3dGeometry();
                Qdraw.CQmdConnectionPort[] connPorts = null;
                string strQSupName = headerDrawingAttribute.GetValue<string>();
                // An empty qmd_geometry_file falls back to default_3d_model. If the fallback
                // attribute is missing, the name stays empty.
                if (strQSupName == string.Empty)
                {
                    if (TryGetAttribute(CommonUtils.GetName(new { eaid.default_3d_model }), out headerDrawingAttribute))
                    {
                        strQSupName = headerDrawingAttribute.GetValue<string>();
                    }
                }
                if (!string.IsNullOrEmpty(strQSupName))
                {
                    // A missing current database controller is reported as a fatal error, and the
                    // null-conditional call below then leaves ms null.
                    QbaseController qbaseCtrl = QbaseController.Current;
                    if (qbaseCtrl == null)
                    {
                        ErrorHandler errorHandler =
                            new ErrorHandler();
                        errorHandler.AddFatalError(
                            new PException("Database is not open."));
                    }

                    MemoryStream ms = null;
                    qbaseCtrl?.Get3DGeometry(strQSupName, ref ms);

                    // Each failed step is reported through a fresh ErrorHandler; a missing port
                    // list only yields a warning and leaves the product inactive.
                    if (!qcomp.setQModel(ref ms))
                    {
                        ErrorHandler errorHandler =
                            new ErrorHandler();
                        errorHandler.AddFatalError(
                            new PException("Setting Qmodel did not succeed"));
                    }

                    if (!qcomp.getConnectionPorts(ref connPorts))
                    {
                        ErrorHandler errorHandler =
                            new ErrorHandler();
                        errorHandler.AddWarning("Connection ports are not available");
                    }
                }
                if (connPorts != null && connPorts.Length > 0)
                {
                    // The first port in range ends the search; for ports 101 and 205 the product
                    // becomes active at 205.
                    foreach (Qdraw.CQmdConnectionPort connectionPort in connPorts)
                    {
                        short portId = connectionPort.connectionId();
                        // All active products have connection ports starting from 200-300
                        if (portId >= 200 && portId < 300)
                        {
                            isActive = true;
                            break;
                        }
                    }
                }
            }
            return isActive;
        }

        #region Fill method helpers

        private static readonly object MandatoryAttributesLock = new object();
        private static List<short> mandatoryAttributesForTheType = null;
        /// <summary>
        /// Built once per process under the lock from the code-struct base list. Building it adds
        /// device_type, throws if any id appears twice, and removes speed_of_rotation.
        /// AirTerminalDevicesProduct builds its own list on top of this one.
        /// </summary>
        protected override List<short> MandatoryAttributes
        {
            get
            {
                lock (MandatoryAttributesLock)
                {
                    if (mandatoryAttributesForTheType == null)
                    {
                        mandatoryAttributesForTheType = new List<short>(base.MandatoryAttributes)
                        {
                            // Change static attribute to mandatory
                            eaid.device_type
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
        /// <summary>
        /// Adds device_type to the base special-validation list, so device_type is both mandatory
        /// and specially validated; any id that now appears twice makes the getter throw.
        /// </summary>
        protected override List<short> MandatoryAttributesWithSpecialValidation
        {
            get
            {
                lock (MandatoryAttributesWithSpecialValidationLock)
                {
                    if (mandatoryAttributesWithSpecialValidationForTheType == null)
                    {
                        mandatoryAttributesWithSpecialValidationForTheType = new List<short>(
                            base.MandatoryAttributesWithSpecialValidation)
                        {
                            // Add new attributes to list:
                             eaid.device_type
                        };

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

        private static readonly object AIDToElemNamesLock = new object();
        private static Dictionary<short, string> aidToElemNamesForTheType = null;
        /// <summary>
        /// Static id-to-element-name map shared by all instances of this type, filled by
        /// InitAIDToElemNames under the lock on first access.
        /// </summary>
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
        /// Copies the base entries and adds the ventilation ones. Keys must be unique, because
        /// Dictionary.Add throws on an id already present. Names may repeat: min and max each serve
        /// two ids.
        /// </summary>
        private void InitAIDToElemNames()
        {
            foreach (var kvp in base.AIDToElemNames)
            {
                aidToElemNamesForTheType.Add(kvp.Key, kvp.Value);
            }
            aidToElemNamesForTheType.Add(eaid.device_type, "device_type");
            aidToElemNamesForTheType.Add(eaid.air_device_dimension_data, "air_device_dimension_data");
            aidToElemNamesForTheType.Add(eaid.function, "function");
            // Child from another index
            aidToElemNamesForTheType.Add(20113, "dim1");
            aidToElemNamesForTheType.Add(20114, "dim2");
            aidToElemNamesForTheType.Add(20105, "qv");
            aidToElemNamesForTheType.Add(20106, "min");
            aidToElemNamesForTheType.Add(20107, "max");
            aidToElemNamesForTheType.Add(1658, "dp");
            aidToElemNamesForTheType.Add(20108, "min");
            aidToElemNamesForTheType.Add(20109, "max");
            aidToElemNamesForTheType.Add(20011, "unit");
            aidToElemNamesForTheType.Add(eaid.custom_attributes, "custom_attributes");
            aidToElemNamesForTheType.Add(20302, "attribute");
        }
        #endregion

        #region Union methods

        public override bool Fill(XElement productInfo)
        {
            if (productInfo == null)
            {
                return false; // Faster fill without parsing the xml
            }
            // The base fill runs first so that DefineIsActive and the dimension fill below see the
            // attributes it set.
            bool success = base.Fill(productInfo);
            SetValueForAttributeIfKeyExist(eaid.speed_of_rotation.GetMCName(), 2);

            // Check also those mandatory parameters that are in xml and not constant
            var attrIdsThatMustAlsoBeInTheXML = new List<short>
                                                {
                                                };

            foreach (short attrID in attrIdsThatMustAlsoBeInTheXML)
            {
                success &= !MandatoryAttributes.Contains(attrID) | SetAttribute(productInfo, typeof(XElement), attrID);
            }

            // IsActive is set here, after the base fill, and FinishFillDimDatasUsingQmodel reads
            // it to decide whether dimensions are calculated.
            DefineIsActive();

            // Fill air_device_dimension_data
            success &= !MandatoryAttributes.Contains(eaid.air_device_dimension_data) | FillAirDeviceDimensionData(productInfo);

            // Success is false if the base fill failed, or if the dimension fill failed while
            // air_device_dimension_data is mandatory; FillAirDeviceDimensionData runs in either
            // case because | does not short-circuit.
            return success;
        }

        private void DefineIsActive()
        {
            // Without a supported Qmodel, IsActive keeps the value it already had.
            if (HasSupportedQmodel())
            {
                IsActive = GetActiveInfoFromModel();
            }
        }

        protected override bool FinishFillDimDatasUsingQmodel()
        {
            bool success = true;
            // Returns true when there is no supported model, when the product is inactive, or when
            // the update succeeds; only an exception from UpdateDNForDeviceDimData can make it
            // false.
            if (HasSupportedQmodel())
            {
                // A caught exception skips the calculation. The result is then false if
                // system_width or system_height is mandatory; for example, a mandatory
                // system_width gives !true && ... = false.
                try
                {
                    if (IsActive)
                    {
                        // Calculate dimensions for only active products
                        UpdateDNForDeviceDimData();
                    }
                }
                catch (Exception)
                {
                    // Fill system size mandatory for passive product only if system size done and give validation error, otherwise system size is already completed
                    success &= !MandatoryAttributes.Contains(eaid.system_width) &&
                               !MandatoryAttributes.Contains(eaid.system_height);
                    // In case of error skip calculation
                }
            }
            return success;
        }

        public override bool Validate()
        {
            // No extra checks are added; the base validation decides the result.
            if (!base.Validate())
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
