/*
 * Keeps a fan-coil variant's heating and cooling data in line with the connection ports it
 * actually has. IsHeating and IsCooling check for complete hot-water or cold-water supply/return
 * pairs. Those results decide which curve and device-dimension attributes are created at
 * initialization, filled with DN values, or set to null. VariantUpdateAfterRead and
 * VariantUpdateBeforeSave both rerun UpdateConnectionPortSizesAndDN, so stored DN values follow
 * the current port sizes. Before saving, placeholder curves and curves for modes the variant lacks
 * are cleared, and electrical connection data is ensured.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenroTo.Models.Variants
{
    public class FanCoilVariant : Variant
    {
        public override void VariantUpdateAfterRead()
        {
            // Base processing runs first, then port sizes and DN values are refreshed from the
            // data just read.
            base.VariantUpdateAfterRead();
            UpdateConnectionPortSizesAndDN();
        }

        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                // The base datasets are copied and extended; Dictionary.Add throws
                // ArgumentException if the base set already holds any of these three keys.
                var datasets = new Dictionary<Dataset, List<string>>(base.AvailableDatasets);
                datasets.Add(Dataset.DiagramLimits, DiagramLimitAttributes);
                datasets.Add(Dataset.Pressure, PressureAttributes);
                datasets.Add(Dataset.Power, PowerAttributes);
                return datasets;
            }
        }
        public override List<string> DiagramLimitAttributes
        {
            get
            {
                // A new list is built on each access, so callers can change it without affecting
                // the base list.
                var keys = new List<string>();
                base.DiagramLimitAttributes.ForEach(x => { keys.Add(x); });
                // The nameof results are the same strings used as Attributes keys elsewhere in
                // this class, e.g. "HnDeviceDimData".
                keys.Add(nameof(MagiQpd.QmdQpd_Lib.QmdDimData.HnDeviceDimData));
                keys.Add(nameof(MagiQpd.QmdQpd_Lib.QmdDimData.CnDeviceDimData));
                return keys;
            }
        }
        public override List<string> PressureAttributes
        {
            get
            {
                var keys = new List<string>();
                base.PressureAttributes.ForEach(x => { keys.Add(x); });
                keys.Add(nameof(MagiQpd.QmdQpd_Lib.QmdDimData.HnDpCurve));
                keys.Add(nameof(MagiQpd.QmdQpd_Lib.QmdDimData.CnDpCurve));
                return keys;
            }
        }

        public override void VariantUpdateBeforeSave()
        {
            base.VariantUpdateBeforeSave();
            // Port sizes are refreshed before the clean-up below, so DN values are written before
            // any attribute is nulled.
            UpdateConnectionPortSizesAndDN(); 
            var cnDpCurve = Attributes["CnDpCurve"].GetValue<object>() as RenroTo.Models.OverridedMagiQpd.CnDpCurve;
            // A curve is cleared only when both Dp and Qv equal -999f; a curve with just one of
            // them at -999f is kept.
            if (cnDpCurve != null && cnDpCurve.Dp == -999f && cnDpCurve.Qv == -999f)
            {
                Attributes["CnDpCurve"].SetValue<object>(null);
            }
            var hnDpCurve = Attributes["HnDpCurve"].GetValue<object>() as RenroTo.Models.OverridedMagiQpd.HnDpCurve;
            if (hnDpCurve != null && hnDpCurve.Dp == -999f && hnDpCurve.Qv == -999f)
            {
                Attributes["HnDpCurve"].SetValue<object>(null);
            }
            // This runs even when the curve passed the check above, so a variant without a full
            // cold-water port pair never saves a cooling curve.
            if (!IsCooling()) {
                Attributes["CnDpCurve"].SetValue<object>(null);
            }
            if(!IsHeating())
            {
                Attributes["HnDpCurve"].SetValue<object>(null);
            }
            var qpdElectDimData = Attributes["qpdElectConnDimData"].GetValue<object>() as OverridedMagiQpd.QpdElectConnDimData;
            // Missing electrical connection data is created and stored in the attribute before the
            // connection-port lookup is called.
            if (qpdElectDimData == null)
            {
                qpdElectDimData = new OverridedMagiQpd.QpdElectConnDimData();
                Attributes["qpdElectConnDimData"].SetValue<object>(qpdElectDimData);
                GetConnectionPortIdFromModelForQpdElectConnDimData();
            }
            // If connId is still 0, the lookup runs again; when the object was just created above,
            // this makes a second call in the same save.
            if (qpdElectDimData.connId == 0)
            {
                GetConnectionPortIdFromModelForQpdElectConnDimData();
            }
        }

        public override void ClassSpecificInitializationOfVariant()
        {
            // Dimensions are updated from the model parameters before the port-based mode checks
            // below.
            UpdateDimensionsFromQmodelParams(true);
            if (IsHeating())
            {
                ProductAttribute attribute; ;
                TryGetAttribute(nameof(MagiQpd.QmdQpd_Lib.QmdDimData.HnDpCurve), out attribute);
                // Only attributes that exist and are still null are filled, so existing curves and
                // dimension data are kept.
                if (attribute != null && attribute.GetValue<object>() == null)
                    attribute.SetValue<object>(new OverridedMagiQpd.HnDpCurve());
                TryGetAttribute(nameof(MagiQpd.QmdQpd_Lib.QmdDimData.HnDeviceDimData), out attribute);
                if (attribute != null && attribute.GetValue<object>() == null)
                    attribute.SetValue<object>(new OverridedMagiQpd.HnDeviceDimData() { DpMin = 1f });
            }
            if (IsCooling())
            {
                ProductAttribute attribute; ;
                TryGetAttribute(nameof(MagiQpd.QmdQpd_Lib.QmdDimData.CnDpCurve), out attribute);
                if (attribute != null && attribute.GetValue<object>() == null)
                    attribute.SetValue<object>(new OverridedMagiQpd.CnDpCurve());
                TryGetAttribute(nameof(MagiQpd.QmdQpd_Lib.QmdDimData.CnDeviceDimData), out attribute);
                if (attribute != null && attribute.GetValue<object>() == null)
                    attribute.SetValue<object>(new OverridedMagiQpd.CnDeviceDimData() { DpMin = 1f });

            }
        }

        /// <summary>
        /// Returns true only when both the HOT_WATER_SUPPLY and HOT_WATER_RETURN ids appear among
        /// the ports. For example, ports {HOT_WATER_SUPPLY} alone give false.
        /// </summary>
        public bool IsHeating()
        {
            var isHeatingPipingPortsAvailable = false;
            var isHeatingAirPortsAvailable = false;
            var connectionPorts = GetConnectionPortsWithCurrentDimensions();
            if (connectionPorts != null)
            {
                foreach (var cconnID in connectionPorts)
                {
                    if (cconnID.connectionId() == (int)ConnectionPointPosition.HOT_WATER_SUPPLY) isHeatingPipingPortsAvailable = true;
                    if (cconnID.connectionId() == (int)ConnectionPointPosition.HOT_WATER_RETURN) isHeatingAirPortsAvailable = true;
                }
                if (isHeatingPipingPortsAvailable && isHeatingAirPortsAvailable)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // When no port list is available, a fatal error is recorded through a fresh
                // ErrorHandler and the variant is treated as non-heating.
                var fatalErrorHandler = new Utils.ErrorHandler();
                fatalErrorHandler.AddFatalError(new Utils.PException("Connection ports not found"));

                return false;
            }
        }

        /// <summary>
        /// Same check as IsHeating, but for the COLD_WATER_SUPPLY and COLD_WATER_RETURN ids; a null
        /// port list also records a fatal error and returns false.
        /// </summary>
        public bool IsCooling()
        {
            var isHeatingPipingPortsAvailable = false;
            var isHeatingAirPortsAvailable = false;
            var connectionPorts = GetConnectionPortsWithCurrentDimensions();
            if (connectionPorts != null)
            {
                foreach (var cconnID in connectionPorts)
                {
                    if (cconnID.connectionId() == (int)ConnectionPointPosition.COLD_WATER_SUPPLY) isHeatingPipingPortsAvailable = true;
                    if (cconnID.connectionId() == (int)ConnectionPointPosition.COLD_WATER_RETURN) isHeatingAirPortsAvailable = true;
                }
                if (isHeatingPipingPortsAvailable && isHeatingAirPortsAvailable)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                var fatalErrorHandler = new Utils.ErrorHandler();
                fatalErrorHandler.AddFatalError(new Utils.PException("Connection ports not found"));
                return false;
            }
        }

        /// <summary>
        /// Returns true when neither the full hot-water pair nor the full cold-water pair is
        /// present. For example, with the hot pair complete and no cold ports the result is false,
        /// and with a null port list the result is true.
        /// </summary>
        public bool PipingPortsMissing()
        {
            bool HeatingPipingPortsMissing =false;
            bool CoolingPipingPortsMissing = false;
            var connectionPorts = GetConnectionPortsWithCurrentDimensions();
            if (connectionPorts != null)
            {
                // Each flag is true only when both the supply and return ports of its circuit are
                // found.
                HeatingPipingPortsMissing = (connectionPorts.FirstOrDefault(cport => cport.connectionId() == (int)ConnectionPointPosition.HOT_WATER_SUPPLY) != null && connectionPorts.FirstOrDefault(cport => cport.connectionId() == (int)ConnectionPointPosition.HOT_WATER_RETURN) != null);
                CoolingPipingPortsMissing = (connectionPorts.FirstOrDefault(cport => cport.connectionId() == (int)ConnectionPointPosition.COLD_WATER_SUPPLY) != null && connectionPorts.FirstOrDefault(cport => cport.connectionId() == (int)ConnectionPointPosition.COLD_WATER_RETURN) != null);
            }
            else
            {
                // A non-null Parent that is not a Product makes this cast throw
                // InvalidCastException.
                var parentProduct = (Product)this.Parent;
                
                // The fatal error is recorded only when the parent product allows editing;
                // otherwise a missing port list fails silently.
                if (parentProduct != null && parentProduct.IsEditEnabled)
                {
                var fatalErrorHandler = new Utils.ErrorHandler();
                fatalErrorHandler.AddFatalError(new Utils.PException("Connection ports not found"));
                }
            }
            return !HeatingPipingPortsMissing && !CoolingPipingPortsMissing;
        }

        public void UpdateConnectionPortSizesAndDN()
        {
            UpdateConnectionPortSizes();
            // Sizes are refreshed first so that the list read here reflects them.
            var CConnectionPortSizesList = GetConnectionPortSizeList(false);
            ProductAttribute hotCoilAttribute; ;
            TryGetAttribute(nameof(MagiQpd.QmdQpd_Lib.QmdDimData.HnDeviceDimData), out hotCoilAttribute);
            ProductAttribute coldCoilAttribute;
            TryGetAttribute(nameof(MagiQpd.QmdQpd_Lib.QmdDimData.CnDeviceDimData), out coldCoilAttribute);
            foreach (var CConnectionPortSizes in CConnectionPortSizesList)
            {
                short diameter;
                if (CConnectionPortSizes.connectionpointID == (int)ConnectionPointPosition.HOT_WATER_SUPPLY)
                {
                    // Only the supply port's b value becomes the DN; return ports are not read
                    // here. For example, b = 25 on HOT_WATER_SUPPLY sets HnDeviceDimData.DN to 25.
                    diameter = (short)CConnectionPortSizes.b;
                    // Existing dimension data is updated in place, or a new object is created when
                    // the attribute value is null.
                    var hotCoilDimData = ((RenroTo.Models.OverridedMagiQpd.HnDeviceDimData)hotCoilAttribute.GetValue<object>()) ?? new OverridedMagiQpd.HnDeviceDimData();
                    hotCoilDimData.DN = diameter;
                    // Func is set to 10 whenever a DN is written.
                    hotCoilDimData.Func = 10;
                    hotCoilAttribute.SetValue<object>(hotCoilDimData);


                    SetAttribute<object>(nameof(MagiQpd.QmdQpd_Lib.QmdDimData.HnDeviceDimData), hotCoilAttribute);
                }
                if (CConnectionPortSizes.connectionpointID == (int)ConnectionPointPosition.COLD_WATER_SUPPLY)
                {
                    diameter = (short)CConnectionPortSizes.b;
                    var CoolingCoilDimData = ((RenroTo.Models.OverridedMagiQpd.CnDeviceDimData)coldCoilAttribute.GetValue<object>()) ?? new OverridedMagiQpd.CnDeviceDimData();
                    CoolingCoilDimData.DN = diameter;
                    CoolingCoilDimData.Func = 10;
                    coldCoilAttribute.SetValue<object>(CoolingCoilDimData);
                    SetAttribute<object>(nameof(MagiQpd.QmdQpd_Lib.QmdDimData.CnDeviceDimData), coldCoilAttribute);
                }
            }
            // This runs after the loop, so a DN written for a supply port is discarded again when
            // its return port is missing.
            if (!IsCooling())
            {
                Attributes["CnDeviceDimData"].SetValue<object>(null);
            }
            if (!IsHeating())
            {
                Attributes["HnDeviceDimData"].SetValue<object>(null);
            }
        }

        public override Variant Clone<T>(
          Dictionary<string, ProductAttribute> selectedAttributes = null,
          uint? cloneClassID = null,
          List<Dataset> selectedDatasets = null,
          bool updateAfterRead = true)
        {
            // The base clone is always made as FanCoilVariant, whatever T the caller passes.
            return base.Clone<FanCoilVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
        }
    }
}
