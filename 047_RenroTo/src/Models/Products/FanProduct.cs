using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

using RenroTo.Utils;
using RenroTo.QbaseHandlers;
using RenroTo.ProductBase;
using RenroTo.Models.OverridedMagiQpd;
using Qdraw;
using MagiQpdSrv;
using static RenroTo.Utils.CommonUtils;

namespace RenroTo.Models.Products
{
    public class FanProduct : Product
    {
        public enum UserDeviceType
        {
            ROOFFAN = 1,
            DUCTFAN = 2,
            AHU = 3,

            UNKNOWN_DEVICE_TYPE = 99
        };

        public UserDeviceType FanUserDeviceType { get; set; }

        public enum DeviceType
        {
            Undefined = 0,
            ROOFFAN = 1,
            DUCTFAN = 2,
            AHU_SUP = 3,
            AHU_EXH = 4,
            AHU_SUP_EXH = 5,
            AHU_ANY2 = 6,
            FAN_ONE_SYSTEM = 7,
            FAN_SUP = 8,
            FAN_EXH = 9,
            UNKNOWN_DEVICE_TYPE = 99
        };
        public DeviceType FanDeviceType { get; set; }

        public const string STROOFFAN = "ROOFFAN";
        public const string STDUCTFAN = "DUCTFAN";
        public const string STAHUSUP = "AHU_SUP";
        public const string STAHUEXH = "AHU_EXH";
        public const string STAHUSUPEXH = "AHU_SUP_EXH";
        public const string STAHUANY2 = "AHU_ANY2";

        public const string FANONESYSTEM = "FAN_ONE_SYSTEM";
        public const string FANSUP = "FAN_SUP";
        public const string FANEXH = "FAN_EXH";

        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
            if(!isCreatedByTemplate && FanDeviceType == DeviceType.AHU_SUP)
            {
                AirDeviceDimData dimData = new AirDeviceDimData();
                ProductAttribute attribute;
                this.TryGetAttribute(GetName(new { aDimensionData = (short)MagiQDIM.FACTORY_ID.DDIMDATA }), out attribute);

                
                if(attribute != null)
                {
                    attribute.SetValue<object>(dimData);
                }

                dimData.Fnc = 40; // Fan group is set as default
                List<CConnectionPortSizes> connectionPorts = GetConnectionPortSizeList();
                if(connectionPorts.FirstOrDefault(cs => cs.connectionpointID >= 200 && cs.connectionpointID < 300) != null)
                {
                    if(connectionPorts[0].shape == (short)MagiQDIM.DIM_CONNECTION_TYPE.PORT_SHAPE_CIRCULAR)//0
                    {
                        dimData.d1 = (short)connectionPorts[0].b;
                    }
                    else//1 and 2 are square
                    {
                        dimData.d1 = (short)connectionPorts[0].b;
                        dimData.d2 = (short)connectionPorts[0].h;
                    }
                }
            }
        }

        public override void HandleExcludeApplication(string exclude = "")
        {
            if (IsLodOnly)
            {
                base.HandleExcludeApplication("MC182,MRV182");
            }
            else
            {
                switch (FanDeviceType)
                {
                    case DeviceType.DUCTFAN:
                        base.HandleExcludeApplication("MC151,MRV142");
                        break;
                    case DeviceType.ROOFFAN:
                        base.HandleExcludeApplication("MC142,MRV142");
                        break;
                    case DeviceType.FAN_ONE_SYSTEM:
                    case DeviceType.FAN_SUP:
                    case DeviceType.FAN_EXH:
                        base.HandleExcludeApplication("MC151,MRV151");
                        break;
                    case DeviceType.AHU_SUP:
                    case DeviceType.AHU_EXH:
                    case DeviceType.AHU_SUP_EXH:
                    case DeviceType.AHU_ANY2:
                        base.HandleExcludeApplication("MC142,MRV142");
                        break;
                    default:
                        break;
                }
            }

        }

        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);
            UpdateAirDeviceDimData();
            if (Attributes.ContainsKey("deviceType") && Attributes["deviceType"].IsValueSet)
            {
                FanDeviceType = DefineDeviceType(this);
            }
            
            if (FanUserDeviceType == 0)
            {
                DefineUserDeviceType();
            }
                
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
        }

        public string GetDeviceTypeString(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.AHU_EXH:
                    return STAHUEXH;
                case DeviceType.AHU_SUP:
                    return STAHUSUP;
                case DeviceType.AHU_SUP_EXH:
                    return STAHUSUPEXH;
                case DeviceType.AHU_ANY2:
                    return STAHUANY2;
                case DeviceType.ROOFFAN:
                    return STROOFFAN;
                case DeviceType.DUCTFAN:
                    return STDUCTFAN;
                case DeviceType.FAN_ONE_SYSTEM:
                    return FANONESYSTEM;
                case DeviceType.FAN_SUP:
                    return FANSUP;
                case DeviceType.FAN_EXH:
                    return FANEXH;
                default:
                    return string.Empty;
            }
        }

        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            //1.Hold set version -> sync version
            if (IsNotSModeTwo() && Variants.Count > 0)
            {
                //when HOLD SET, mc is double -> variant
                Attributes[GetName(new { product_version = (short)1507 })] = Variants[0].Attributes[GetName(new { product_version = (short)1507 })];
            }
            UpdateAirDeviceDimData();
            ProductAttribute attribute;
            TryGetAttribute(GetName(new { deviceType = (short)MagiQDIM.FACTORY_ID.DADDRESS }), out attribute);
            if (attribute != null)
            {
                DeviceType localDeviceType = FanDeviceType;
                if (localDeviceType == DeviceType.AHU_SUP)
                {
                    localDeviceType = GetAhuDeviceTypeFromModel();
                }
                attribute.SetValue(GetDeviceTypeString(localDeviceType));

            }

            base.ProductUpdateBeforeSave(updateVersion);
        }

        public void UpdateAirDeviceDimData()
        {
            if (Variants.Count > 0)
            {
                ProductAttribute dimOfVariant;
                Variants[0].TryGetAttribute(GetName(new { aDimensionData = (short)MagiQDIM.FACTORY_ID.DDIMDATA }), out dimOfVariant);

                ProductAttribute dimOfProduct;
                this.TryGetAttribute(GetName(new { aDimensionData = (short)MagiQDIM.FACTORY_ID.DDIMDATA }), out dimOfProduct);
                if (dimOfProduct == null)
                {
                    AddAttribute((short)MagiQDIM.FACTORY_ID.DDIMDATA, typeof(object), GetName(new { aDimensionData = (short)MagiQDIM.FACTORY_ID.DDIMDATA }), typeof(AirDeviceDimData).Name);
                    this.TryGetAttribute(GetName(new { aDimensionData = (short)MagiQDIM.FACTORY_ID.DDIMDATA }), out dimOfProduct);
                }
                if (dimOfVariant != null && dimOfProduct != null)
                {
                    AirDeviceDimData dimData = (AirDeviceDimData)dimOfVariant.GetValue<object>();
                    if (dimData == null)
                    {
                        dimData = new AirDeviceDimData();
                        dimOfVariant.SetValue<object>(dimData);
                    }
                    dimData = CommonUtils.CloneObject<AirDeviceDimData>(dimData);
                    if (!IsNotSModeTwo())
                    {
                        dimData.d1 = 0; dimData.d2 = 0;
                    }
                    dimOfProduct.SetValue<object>(dimData);
                }
            }
        }

        public DeviceType GetAhuDeviceTypeFromModel()
        {
            ProductAttribute attribute;
            TryGetAttribute(GetName(new { a3DSymbol = (short)1549 }), out attribute);
            
            C3dGeometry geometry = new C3dGeometry();
            CQmdConnectionPort[] ports = null;
            string location = attribute.GetValue<string>();
            if (!string.IsNullOrEmpty(location))
            {
                QbaseController qbaseController = QbaseController.Current;
                if (qbaseController == null)
                {
                    ErrorHandler errorHandler = new ErrorHandler();
                    errorHandler.AddFatalError(new PException("Database is not open."));
                }
                MemoryStream model = null;
                if (qbaseController != null)
                {
                    qbaseController.Get3DGeometry(location, ref model);
                }
                if(!geometry.setQModel(ref model))
                {
                    ErrorHandler errorHandler = new ErrorHandler();
                    errorHandler.AddFatalError(new PException("Setting Qmodel did not succeed"));
                }
                if (!geometry.getConnectionPorts(ref ports))
                {
                    ErrorHandler errorHandler = new ErrorHandler();
                    errorHandler.AddWarning("Connection ports are not available");
                }
            }

            bool supplyAirIn = false;
            bool supplyAirDeliver = false;
            bool exhaustAirIn = false;
            bool exhaustAirDeliver = false;
            bool otherBottomPort = false;
            bool otherTopPort = false;

            if(ports!=null && ports.Length >0)
            {
                foreach(CQmdConnectionPort port in ports)
                {
                    switch(port.connectionId())
                    {
                        case (int)MagiQDIM.CONNECTION_POINT_ID.CUSTOM_POS_BOTTOM_SUPPLYAIR: //221
                            supplyAirIn = true;
                            break;
                        case (int)MagiQDIM.CONNECTION_POINT_ID.CUSTOM_POS_BOTTOM_SUPPLYAIR_DELIVER: //231
                            supplyAirDeliver = true;
                            break;
                        case (int)MagiQDIM.CONNECTION_POINT_ID.CUSTOM_POS_BOTTOM_EXHAUST: //241
                            exhaustAirIn = true;
                            break;
                        case (int)MagiQDIM.CONNECTION_POINT_ID.CUSTOM_POS_BOTTOM_EXHAUST_DELIVER: //251
                            exhaustAirDeliver = true;
                            break;
                        case (int)MagiQDIM.CONNECTION_POINT_ID.CUSTOM_POS_BOTTOM_AIR: //201
                            otherBottomPort = true;
                            break;
                        case (int)MagiQDIM.CONNECTION_POINT_ID.CUSTOM_POS_TOP_AIR: //202
                            otherTopPort = true;
                            break;
                        default:
                            break;
                    }
                }
            }

            if (supplyAirIn && supplyAirDeliver && exhaustAirIn && exhaustAirDeliver)
            {
                return DeviceType.AHU_SUP_EXH;
            }
            else if (supplyAirIn && supplyAirDeliver)
            {
                return DeviceType.AHU_SUP;
            }
            else if (exhaustAirIn && exhaustAirDeliver)
            {
                return DeviceType.AHU_EXH;
            }
            else if (otherBottomPort && otherTopPort)
            {
                return DeviceType.AHU_ANY2;
            }
            else
            {
                return DeviceType.UNKNOWN_DEVICE_TYPE;
            }
        }

        public void DefineUserDeviceType()
        {
            FanUserDeviceType = UserDeviceType.UNKNOWN_DEVICE_TYPE;

            switch (FanDeviceType)
            {
                case DeviceType.AHU_SUP:
                case DeviceType.AHU_EXH:
                case DeviceType.AHU_SUP_EXH:
                case DeviceType.AHU_ANY2:
                    FanUserDeviceType = UserDeviceType.AHU;
                    break;
                case DeviceType.ROOFFAN:
                    FanUserDeviceType = UserDeviceType.ROOFFAN;
                    break;
                case DeviceType.DUCTFAN:
                case DeviceType.FAN_ONE_SYSTEM:
                case DeviceType.FAN_SUP:
                case DeviceType.FAN_EXH:
                    FanUserDeviceType = UserDeviceType.DUCTFAN;
                    break;
                default:
                    break;

            }
        }

        public static DeviceType DefineDeviceType(BaseElement baseElement)
        {
            ProductAttribute device_type;
            baseElement.TryGetAttribute(GetName(new { deviceType = (short)MagiQDIM.FACTORY_ID.DADDRESS }), out device_type);
            if (device_type != null && device_type.GetValue<string>() != null)
            {
                string device = device_type.GetValue<string>();
                if (device.Equals(STROOFFAN))
                {
                    return DeviceType.ROOFFAN;
                }
                else if (device.Equals(STDUCTFAN))
                {
                    return DeviceType.DUCTFAN;
                }
                else if (device.Equals(STAHUSUP))
                {
                    return DeviceType.AHU_SUP;
                }
                else if (device.Equals(STAHUEXH))
                {
                    return DeviceType.AHU_EXH;
                }
                else if (device.Equals(STAHUSUPEXH))
                {
                    return DeviceType.AHU_SUP_EXH;
                }
                else if (device.Equals(STAHUANY2))
                {
                    return DeviceType.AHU_ANY2;
                }
                else if (device.Equals(FANONESYSTEM))
                {
                    return DeviceType.FAN_ONE_SYSTEM;
                }
                else if (device.Equals(FANEXH))
                {
                    return DeviceType.FAN_EXH;
                }
                else if (device.Equals(FANSUP))
                {
                    return DeviceType.FAN_SUP;
                }
            }
            return DeviceType.UNKNOWN_DEVICE_TYPE;
        }

        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            return base.Clone<FanProduct>(selectedAttributes, cloneClassID, selectedDatasets);
        }


        #region Mandatory attributes definition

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
                        mandatoryAttributesForTheType = new List<short>(base.MandatoryAttributes);

                        mandatoryAttributesForTheType.AddRange(new short[] {
                            (short)MagiQDIM.FACTORY_ID.DADDRESS
                        });

#if DEBUG
                    if (mandatoryAttributesForTheType.Exists(item => mandatoryAttributesForTheType.FindIndex(pred => pred == item) != mandatoryAttributesForTheType.FindLastIndex(pred => pred == item)))
                        throw new Exception("There is a duplicate in mandatoryAttributesForTheType list!");
#endif
                        mandatoryAttributesForTheType.Remove((short)MagiQDIM.FACTORY_ID.SPELLING);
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
                        mandatoryAttributesWithSpecialValidationForTheType = new List<short>(base.MandatoryAttributesWithSpecialValidation);

                        mandatoryAttributesWithSpecialValidationForTheType.AddRange(new short[]
                        {
                        (short)MagiQDIM.FACTORY_ID.DADDRESS
                        });
#if DEBUG
                    if (mandatoryAttributesWithSpecialValidationForTheType.Exists(item => mandatoryAttributesWithSpecialValidationForTheType.FindIndex(pred => pred == item) != mandatoryAttributesWithSpecialValidationForTheType.FindLastIndex(pred => pred == item)))
                        throw new Exception("There is a duplicate in mandatoryAttributesWithSpecialValidationForTheType list!");
#endif
                    }
                }
                return mandatoryAttributesWithSpecialValidationForTheType;
            }
        }

        #endregion

        #region Attribute-Elements naming convention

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
                        InitAIDToElemNames();
                    }
                }
                return aidToElemNamesForTheType;
            }
        }

        private void InitAIDToElemNames()
        {
            foreach (KeyValuePair<short, string> pair in base.AIDToElemNames)
            {
                aidToElemNamesForTheType.Add(pair.Key, pair.Value);
            }

            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.DADDRESS, "device_type");
            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.DDIMDATA, "air_device_dimension_data");
            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.FUNCTION_SMODE, "function");
            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.SIZE_D1, "dim1");
            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.SIZE_D2, "dim2");
            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.VOLUME_FREE_COOLING, "qv");
            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.MINIMUM_AIR_VELOCITY, "min");
            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.MAXIMUM_AIR_VELOCITY, "max");
            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.DP, "dp");
            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.DP_MIN_COOLING, "min");
            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.DP_MAX_COOLING, "max");
            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.UNIT_NUMBER, "unit");
            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.CUSTOM_ATTRIBUTES, "custom_attributes");
            aidToElemNamesForTheType.Add((short)MagiQDIM.FACTORY_ID.ATTRIBUTE, "attribute");
        }

        #endregion

        #region Product info XML
        public override bool Fill(XElement productInfo)
        {
            if (productInfo == null)
            {
                return false;
            }

            bool res = base.Fill(productInfo);

            ProductAttribute attr = null;
            TryGetAttribute(eaid.GetMCName((short)MagiQDIM.FACTORY_ID.SPELLING), out attr);
            if (attr != null)
            {
                if(attr.GetValue<object>() == null)//Magi8 sets language to Other but does not provide any language attrs or text
                    attr.SetValue((short)MagiQDIM.SPELLING.default_other);
            }

            //fill simple set
            short[] namesToFill = new short[] { };
            foreach (short mandAttrId in namesToFill)
            {
                res &= !MandatoryAttributes.Contains(mandAttrId) | SetAttribute(productInfo, typeof(XElement), mandAttrId);
            }

            //fill attributes that need specific set method
            res &= !MandatoryAttributes.Contains((short)MagiQDIM.FACTORY_ID.DADDRESS) | FillDeviceType(productInfo);
            res &= !MandatoryAttributes.Contains((short)MagiQDIM.FACTORY_ID.DDIMDATA) | FillAirDeviceDimensionData(productInfo);

            return res;
        }

        protected bool FillDeviceType(XElement parentElem)
        {
            bool res = true;
            try
            {
                XElement xAttribute = GetXElement(parentElem, (short)MagiQDIM.FACTORY_ID.DADDRESS, true);
                if (xAttribute == null)
                {
                    res = false;
                    return res;
                }

                string toParse = xAttribute.Value.ToUpper();
                DeviceType value = (DeviceType)Enum.Parse(typeof(DeviceType), toParse);
                FanDeviceType = value;
                ProductAttribute deviceType;
                TryGetAttribute(GetName(new { deviceType = (short)MagiQDIM.FACTORY_ID.DADDRESS }), out deviceType);

                if (deviceType != null)
                {
                    DeviceType localDeviceType = FanDeviceType;
                    if (localDeviceType == DeviceType.AHU_SUP)
                    {
                        localDeviceType = GetAhuDeviceTypeFromModel();
                    }
                    deviceType.SetValue(GetDeviceTypeString(localDeviceType));

                }
                else
                {
                    res = false;
                }
                DefineUserDeviceType();
            }
            catch (Exception)
            {
                res = false;
            }
            return res;
        }
        #endregion

        #region Validate
        public override bool Validate()
        {
            bool result = true;
            result = base.Validate();
            if (!result) { return false; }
            
            return result;
        }
        #endregion
    }
}
