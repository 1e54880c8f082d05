// The attribute id table of the product database: the short ids of the attributes, each also known by its MC name.
using System;
using System.Collections.Generic;
using System.Reflection;
using RenroTo.Models.OverridedMagiQpd;

namespace RenroTo.Models
{
    public static partial class eaid
    {
        public const short product_function = 3000;
        public const short installation_definition = 3001;
        public const short speed_of_rotation = 3002;
        public const short eaidQmElbowDrawingModelString_ST_ = 3003;
        public const short eaidQmDrawingModelString_ST_ = 3004;
        public const short eaidDefaultMagiQAttributeSet_RE_ = 3005;
        public const short eaidFamilyId_ST_ = 3006;
        public const short eaidSizingMode_LOV_ = 3007;
        public const short eaidQmModelString_ST_ = 3008;
        public const short eaidQmElbowModelString_ST_ = 3009;
        public const short qmd_geometry_file = 3010;
        public const short default_3d_model = 3011;
        public const short device_type = 3012;
        public const short air_device_dimension_data = 3013;
        public const short function = 3014;
        public const short custom_attributes = 3015;
        public const short system_width = 3016;
        public const short system_height = 3017;
        public const short eaidBehaviour_LOV_ = 3018;
        public const short CTL_NAME = 3019;
        public const short CTL_IDENTIFIER = 3020;
        public const short CTL_OBJECT_ID = 1505;
        public const short CTL_REMARKS = 3021;
        public const short CTL_DIM_TEXT = 3022;
        public const short CTL_PROD_CODE = 3023;
        public const short CMDQMODEL_PARAMETERS = 3024;
        public const short MATERIAL = 1512;
        public const short CMDQMODEL_PROPERTIES = 3025;
        public const short CTL_ART_NUMBER = 1562;
        public const short CTL_LAST_MOD_TIME = 3026;
        public enum AttributeID : short
        {
            Name = 3027,
            ManufacturerProductId = 3028,
            PreviewPictureName = 3029,
            QmodelParams = 3900,
            Weight = 3030,
            HeatingWaterDimensionData = 3031,
            CoolingWaterDimensionData = 3032,
            ChConnectionPortSizes = 3033,
            Diameters = 3034,
            QmodelId_2013 = 3035,
            BelongToGroup = 3036,
            ID = 3037,
            ClassID = 3038,
            ClassName = 3039,
            Version = 1549,
            ProductCodes = 3040,
            ProductCode_en_GB = 3041,
            Descriptions = 3042,
            ThicknessElectric = 3043,
            DBHandler = 3044,
            MarketAreaWebpages = 3045,
            MarketAreas = 3046,
            Weblink_en_GB = 3047,
            Description_en_GB = 3048,
            Weblink_Common = 3049,
            Description_Common = 3050,
            QmodelId_2006 = 3051,
            QmodelRequirement = 3052,
            ElectConnDimData = 3053,
            Phases = 3054,
            Voltage = 1158,
            Power = 3055,
            Current = 3056,
            CosPhi = 3057,
            CustomAttribute = 3058,
            DescLargeText = 3059,
            SupplyAirDimensionData = 3060,
            FunctionSdd = 3061,
            SDDDiameter = 3062,
            SDDHeight = 3063,
            FlowRangeSdd = 3064,
            qvMinSdd = 3065,
            qvMaxSdd = 3066,
            PressureRangeSdd = 3067,
            DpMinSdd = 3068,
            DpMaxSdd = 3069,
            FunctionCwdd = 3070,
            DiametercwddMm = 3071,
            FlowRangecWdd = 3072,
            QvMincWdd = 3073,
            QvMaxcWdd = 3074,
            PressureRangeCwdd = 3075,
            DpMincWdd = 3076,
            DpMaxcWdd = 3077,
            FunctionHwdd = 3078,
            DiameterhwddMm = 3079,
            FlowRangehWdd = 3080,
            QvMinhWdd = 3081,
            QvMaxhWdd = 3082,
            PressureRangeHwdd = 3083,
            DpMinhWdd = 3084,
            DpMaxhWdd = 3085,
            ConnectionPortSize = 3086,
            PortWidth = 3087,
            PortHeigth = 3088,
            ADPCurve = 3089,
            DpCurve = 1651,
            ActualPressureCurvePoint = 3090,
            CAdjustment = 3091,
            PressureDp = 3092,
            FlowQv = 3093,
            QpdAirDpExponent = 3094,
            CnCurve = 3095,
            HnCurve = 3096,
            WnCurve = 3097,
            SoundDamping = 3098,
            SupplyAirADLWs = 3099,
            DeltaLw63 = 3100,
            DeltaLw125 = 3101,
            DeltaLw250 = 3102,
            DeltaLw500 = 3103,
            DeltaLw1000 = 3104,
            DeltaLw2000 = 3105,
            DeltaLw4000 = 3106,
            DeltaLw8000 = 3107,
            DeltaLw_a = 3108,
            ADLWs = 3109,
            QpdAdjustment = 3110,
            PointFlowQv = 3111,
            AttributeUnit = 3112,
            PointPressureDp = 3113,
            FanSpeed = 3114,
            AirVolumeAdjustment = 3115,
            VENTILATION_CATEGORY = 3116,
            QPDAIREXPONENT = 3117,
            ADPCURVES = 1652,
        }
        public enum AirDeviceDimensionDataFunctionType : int
        {
            BO = 31,
            BI = 30,
            UNELCO_ADP = 22,
            TRIANG_ADP = 23,
            NFGL_ADP = 20,
            FR_ADP = 21,
            NFGL = 10,
            UNELCO_TRIANGLE = 14,
            UNELCO = 11,
            FR = 12,
            TRIANG = 13,
            NFGL_TD = 15,
        }
        public enum HnDeviceDimensionDataFunctionType : int
        {
            ELS = 10,
        }
        public enum CnDeviceDimensionDataFunctionType : int
        {
        }
        public enum CustomOperation : int
        {
            Unknown = 0,
            FixSoundDataWithoutNewMinAndMax = 1,
            FixSoundData = 2,
        }
        public enum QmodelVersionRequirement : int
        {
            V201306 = 201306,
        }
        public enum VENTCATID : int
        {
            VENTILATION_CATEGORY_NON_ACTIVE_DEVICES = 0,
        }
    }

    public static class e
    {
        public enum ProductAttributeName : short
        {
            productName = 1503,
            productInternalName = 8529,
            productType = 1150,
            productPaths = 1604,
            filterKey = 2503,
            distinguish = 1550,
            convertValue = 1336,
            entryDate = 1200,
            version = 1549,
            QdrawGeometry = 1549,
            a3DSymbol = 1549,
            state = 1525,
            GeometrySymbol = 1525,
            CnDeviceDimData = 1648,
            cnDimData = 1648,
            HnDeviceDimData = 1649,
            hnDimData = 1649,
            hnDpCurve = 1631,
            cnDpCurve = 1632,
            connectionPortSizes = 1647,
            attachment = 1647,
            connectionPortInfo = 1647,
            ConnectionPortSizes = 1647,
            productPurpose = 1517,
            airDeviceDimData = 1650,
            airFlow = 1513,
            libraryType = 1511,
            MarkingCode = 1511,
            subCategoryName = 1569,
            McrCatSeries = 1569,
            subCategoryInternalName = 6500,
            rectangles = 1611,
            SizesRectangles = 1611,
            mcrRectangles = 6611,
            McrDistinctSizesRectangles = 6611,
            flowRange = 1102,
            SizesCircleDiameters = 1102,
            mcrRectangleWV = 6612,
            mcrRectangleRange = 6610,
            McrSizesRectRanges = 6610,
            rectangleRange = 1610,
            SizesRectRanges = 1610,
            entryCategoryInternalNames = 1110,
            DN = 1110,
            mcrQMDParamMapping = 6614,
            connectLeftX = 1111,
            connectLeftY = 1113,
            connectRightX = 1114,
            dimensionLW = 1654,
            consHeight = 1563,
            attributes = 1161,
            line = 1153,
            advVanesGraphics = 1704,
            cirDuctSubType = 1162,
            eqLenCoefData = 1106,
            minimumLength = 1380,
            versatility = 1381,
            minFlow = 1107,
            maxFlow = 1108,
            DpCurve = 1651,
            dpInter = 1651,
            aDpCurves = 1652,
            mainPipeElectConnDimData = 1694,
            attachments = 1694,
            subLanguageKeys = 1221,
            PipeAngle = 1221,
            ecpdPoints = 1657,
            cProdConnectionPoints = 1657,
            fUseProdData = 1657,
            wetArea = 1522,
            approvedArea = 1309,
            minInTemp = 1304,
            maxInTemp = 1305,
            partialLoadTemp = 1306,
            conduitSize = 1184,
            minFlowRate = 1345,
            maxFlowRate = 1385,
            maximumPressure = 1366,
            wnDimData = 1688,
            wnDpCurve = 1689,
            lineData = 1301,
            arrowData = 1307,
            availabilityMask = 6001,
            effectiveArea = 1710,
            pipeConnectionInfo = 1695,
            tubeSeries = 1605,
            flexiblePipe = 1643,
            seriesType = 1578,
            dimensionData = 1303,
            diameter = 1332,
            maxLength = 1340,
            shapeType = 1151,
            equivalentLength = 1696,
            resistanceCoefficients = 1701,
            engNameElec = 1523,
            qpdElectSubTypeCode = 1160,
            engNameGroup = 1524,
            EnFixedUf = 1524,
            productPowerEta = 1310,
            PrimaryVoltage = 1310,
            vsdVoltage = 1158,
            Voltage = 1158,
            vsdPower = 1159,
            Q = 1159,
            vsdPowerLossZero = 1333,
            PowerFactor = 1333,
            vsdCurrent = 1163,
            PhaseE = 1163,
            vsdFn = 1361,
            FlSpd = 1361,
            vsdPv = 1362,
            Io = 1362,
            vsdDegreeUpgrading = 1376,
            Eff = 1376,
            productCategory = 1100,
            product_version = 1507,
            SMode = 3118,
            QModelObjID = 3119,
            x_LiftingAccessoryObjID = 3120,
            Manufacturer = 3121,
            ManufacturerABBR = 3122,
            Weblink = 3123,
            ProductVersion = 1507,
            ProductInformation = 3124,
            QModelGroupNumber = 3125,
            QModelFlow = 3126,
            QPDOwnerGroupID = 3127,
            VariantProductIds = 3128,
            MarketAreasInUse = 3129,
            ProductHierarchy = 3130,
            x_VariantCartridgeValue = 3131,
            x_VariantFlapValve = 3132,
            x_VariantSilencers = 3133,
            MarketArea = 3134,
            qpdOwnerGroupID = 3127,
            InstallationDef = 3135,
            McrQMDParamsMapping = 3136,
            qpdSubTypeCode = 3137,
            connectionTypeId = 3138,
            shapeNumber = 3139,
            CodeStructALL = 3140,
            deviceType = 3012,
            TubeSerieSize = 3141,
            EquivalentLength = 1696,
            FlexiblePipe = 1643,
            Zeta_Value = 3142,
            kRoughness = 3143,
            kHazenWilliams = 3144,
            QvDpPointsPump = 1708,
            QvDpPoints = 3145,
            Params = 3146,
            McrIsVolumeForHeights = 3147,
            volumeParams = 3148,
            EffectiveArea = 1710,
            qpdPipeConnectionInfo = 3149,
            McrUpdateQParams = 3150,
            qpdElectConnDimData = 3151,
            qpdVendorParams = 3152,
            HnDpCurve = 1631,
            CnDpCurve = 1632,
            operAreaTypeId = 3153,
            countOfPhases = 3154,
            QvDpPointsExtract = 3155,
            QvDpPointsSupply = 3156,
            qpdAirDpExponent = 3094,
            AirDeviceDimData = 1650,
            Diameters = 3034,
            QModelParams = 3900,
            qpdWeblink = 3157,
            Shape = 3158,
            a = 3159,
            Qv_Air = 3160,
            Qv = 3161,
            qvmin = 3162,
            qvmax = 3163,
            SizingMode = 3164,
            Rectangles = 1611,
            McrRectangles = 6611,
            McrRectangleRange = 6610,
            operAreaAngle = 3165,
            operAreaRadius = 3166,
        }
        public enum UtilityAttributes : short
        {
            FunctionID = 3167,
        }
    }

    public static class ICEcatAttributes
    {
        public enum ADName : short
        {
            qmdQModel = 3168,
            qmdAttrDepPath = 3169,
            productCode = 3170,
            supplier_id = 3171,
            supplier_name = 3172,
            supplier_aid = 3173,
        }
    }

    public static class ManufacturerDefinedAttributes
    {
        public enum ADName : short
        {
            variant_electrical_cords = 3174,
            variant_USP_type = 3175,
            qpdElecConnPorts = 3176,
            qpdElectConnDimData = 3151,
        }
    }

    public static class PDSCAttributes
    {
        public enum ADName : short
        {
            ProductType = 1150,
        }
    }
}
