// The attribute id table of the product database: the short ids of the attributes, each also known by its MC name.

namespace RenroTo.Models
{
    public static partial class eaid
    {
        /// <summary>
        /// BuildNames never registers this constant's name for id 1150, because
        /// e.ProductAttributeName (SizingMode, productType) is scanned first and only the first
        /// name registered for an id is kept. So GetMCName(1150) does not return
        /// "eaidSizingMode_LOV_", but GetMCKey("eaidSizingMode_LOV_") still returns 1150.
        /// </summary>
        public const short eaidSizingMode_LOV_ = 1150;
        public const short product_function = 3000;
        public const short installation_definition = 3001;
        public const short speed_of_rotation = 3002;
        public const short eaidQmElbowDrawingModelString_ST_ = 3003;
        public const short eaidQmDrawingModelString_ST_ = 3004;
        public const short eaidDefaultMagiQAttributeSet_RE_ = 3005;
        public const short eaidFamilyId_ST_ = 3006;
        public const short eaidQmModelString_ST_ = 3007;
        public const short eaidQmElbowModelString_ST_ = 3008;
        public const short qmd_geometry_file = 3009;
        public const short default_3d_model = 3010;
        public const short device_type = 3011;
        public const short air_device_dimension_data = 3012;
        public const short function = 3013;
        public const short custom_attributes = 3014;
        public const short system_width = 3015;
        public const short system_height = 3016;
        public const short eaidBehaviour_LOV_ = 3017;
        public const short CTL_NAME = 3018;
        public const short CTL_IDENTIFIER = 3019;
        /// <summary>
        /// This constant, like MATERIAL and CTL_ART_NUMBER, lies outside the 3000-range run of this
        /// class. BuildNames reads these constants by reflection (literal short fields only), so
        /// moving one into an enum or changing its type would drop it from the name look-up.
        /// </summary>
        public const short CTL_OBJECT_ID = 1505;
        public const short CTL_REMARKS = 3020;
        public const short CTL_DIM_TEXT = 3021;
        public const short CTL_PROD_CODE = 3022;
        public const short CMDQMODEL_PARAMETERS = 3023;
        public const short MATERIAL = 1512;
        public const short CMDQMODEL_PROPERTIES = 3024;
        public const short CTL_ART_NUMBER = 1562;
        public const short CTL_LAST_MOD_TIME = 3025;
        /// <summary>
        /// BuildNames scans this enum after the constants and most other tables, so where an id is
        /// already named its own name only works as a key. For example, QmodelParams = 3900 also
        /// appears as e.ProductAttributeName.QModelParams. GetMCName(3900) returns "QModelParams",
        /// while GetMCKey("QmodelParams") still returns 3900, because the key dictionary compares
        /// names case-sensitively.
        /// </summary>
        public enum AttributeID : short
        {
            Name = 3026,
            ManufacturerProductId = 3027,
            PreviewPictureName = 3028,
            QmodelParams = 3900,
            Weight = 3029,
            HeatingWaterDimensionData = 3030,
            CoolingWaterDimensionData = 3031,
            ChConnectionPortSizes = 3032,
            Diameters = 3033,
            QmodelId_2013 = 3034,
            BelongToGroup = 3035,
            ID = 3036,
            ClassID = 3037,
            ClassName = 3038,
            /// <summary>
            /// The value 1549 is shared with e.ProductAttributeName.version, QdrawGeometry and
            /// a3DSymbol, so GetMCName returns one of those names for it and not "Version".
            /// </summary>
            Version = 1549,
            ProductCodes = 3039,
            ProductCode_en_GB = 3040,
            Descriptions = 3041,
            ThicknessElectric = 3042,
            DBHandler = 3043,
            MarketAreaWebpages = 3044,
            MarketAreas = 3045,
            Weblink_en_GB = 3046,
            /// <summary>
            /// This is the only member of the enum outside the 1000 to 3999 range. Its id is looked
            /// up like any other, so only a localized attribute registered earlier under 9552 would
            /// take its name.
            /// </summary>
            Description_en_GB = 9552,
            Weblink_Common = 3047,
            Description_Common = 3048,
            QmodelId_2006 = 3049,
            QmodelRequirement = 3050,
            ElectConnDimData = 3051,
            Phases = 3052,
            Voltage = 1158,
            Power = 3053,
            Current = 3054,
            CosPhi = 3055,
            CustomAttribute = 3056,
            DescLargeText = 3057,
            SupplyAirDimensionData = 3058,
            FunctionSdd = 3059,
            SDDDiameter = 3060,
            SDDHeight = 3061,
            FlowRangeSdd = 3062,
            qvMinSdd = 3063,
            qvMaxSdd = 3064,
            PressureRangeSdd = 3065,
            DpMinSdd = 3066,
            DpMaxSdd = 3067,
            FunctionCwdd = 3068,
            DiametercwddMm = 3069,
            FlowRangecWdd = 3070,
            QvMincWdd = 3071,
            QvMaxcWdd = 3072,
            PressureRangeCwdd = 3073,
            DpMincWdd = 3074,
            DpMaxcWdd = 3075,
            FunctionHwdd = 3076,
            DiameterhwddMm = 3077,
            FlowRangehWdd = 3078,
            QvMinhWdd = 3079,
            QvMaxhWdd = 3080,
            PressureRangeHwdd = 3081,
            DpMinhWdd = 3082,
            DpMaxhWdd = 3083,
            ConnectionPortSize = 3084,
            PortWidth = 3085,
            PortHeigth = 3086,
            ADPCurve = 3087,
            /// <summary>
            /// The value 1651 duplicates e.ProductAttributeName.DpCurve, and ADPCURVES below
            /// duplicates aDpCurves (1652). Both ids resolve to the e.ProductAttributeName names.
            /// </summary>
            DpCurve = 1651,
            ActualPressureCurvePoint = 3088,
            CAdjustment = 3089,
            PressureDp = 3090,
            FlowQv = 3091,
            QpdAirDpExponent = 3092,
            CnCurve = 3093,
            HnCurve = 3094,
            WnCurve = 3095,
            SoundDamping = 3096,
            SupplyAirADLWs = 3097,
            DeltaLw63 = 3098,
            DeltaLw125 = 3099,
            DeltaLw250 = 3100,
            DeltaLw500 = 3101,
            DeltaLw1000 = 3102,
            DeltaLw2000 = 3103,
            DeltaLw4000 = 3104,
            DeltaLw8000 = 3105,
            DeltaLw_a = 3106,
            ADLWs = 3107,
            QpdAdjustment = 3108,
            PointFlowQv = 3109,
            AttributeUnit = 3110,
            PointPressureDp = 3111,
            FanSpeed = 3112,
            AirVolumeAdjustment = 3113,
            VENTILATION_CATEGORY = 3114,
            QPDAIREXPONENT = 3115,
            ADPCURVES = 1652,
        }
        /// <summary>
        /// BuildNames does not scan this enum or the ones after it in this class, so these values
        /// are codes stored in records and not attribute ids. Both GetMCName and GetMCKey ignore
        /// them. None of these values is one of the codes that IsTotal accepts (110, 111, 112, 120,
        /// 122, 130), so IsTotal returns false for every member.
        /// </summary>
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
        /// <summary>
        /// This enum has no members, so a value cast to it never matches a named member and
        /// Enum.IsDefined returns false for it.
        /// </summary>
        public enum CnDeviceDimensionDataFunctionType : int
        {
        }
        /// <summary>
        /// Unknown = 0 is also the default value of a field of this type that is never set.
        /// </summary>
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

    /// <summary>
    /// Many members below share a value, as in productType and SizingMode. Casting an id to this
    /// enum and calling ToString() then returns just one of the names sharing that value, and two
    /// such members cannot both be case labels in one switch. BuildNames scans this enum before the
    /// eaid constants and the other tables, so for a shared id GetMCName returns a name from here.
    /// </summary>
    public static class e
    {
        public enum ProductAttributeName : short
        {
            /// <summary>
            /// SizingMode == productType holds, since both are 1150, and
            /// PDSCAttributes.ADName.ProductType carries the same id.
            /// </summary>
            SizingMode = 1150,
            VariantProductIds = 1604,
            productName = 1503,
            productInternalName = 8529,
            productType = 1150,
            productPaths = 1604,
            filterKey = 2503,
            distinguish = 1550,
            convertValue = 1336,
            entryDate = 1200,
            version = 1549,
            /// <summary>
            /// QdrawGeometry, a3DSymbol and version all equal 1549, so a test for any one of them
            /// also matches the other two.
            /// </summary>
            QdrawGeometry = 1549,
            a3DSymbol = 1549,
            state = 1525,
            GeometrySymbol = 1525,
            CnDeviceDimData = 1648,
            cnDimData = 1648,
            HnDeviceDimData = 1649,
            hnDimData = 1649,
            HnDpCurve = 1631,
            hnDpCurve = 1631,
            CnDpCurve = 1632,
            cnDpCurve = 1632,
            ConnectionPortSizes = 1647,
            connectionPortSizes = 1647,
            attachment = 1647,
            connectionPortInfo = 1647,
            productPurpose = 1517,
            AirDeviceDimData = 1650,
            airDeviceDimData = 1650,
            airFlow = 1513,
            libraryType = 1511,
            MarkingCode = 1511,
            subCategoryName = 1569,
            McrCatSeries = 1569,
            subCategoryInternalName = 6500,
            Rectangles = 1611,
            rectangles = 1611,
            SizesRectangles = 1611,
            McrRectangles = 6611,
            mcrRectangles = 6611,
            McrDistinctSizesRectangles = 6611,
            flowRange = 1102,
            SizesCircleDiameters = 1102,
            mcrRectangleWV = 6612,
            McrRectangleRange = 6610,
            mcrRectangleRange = 6610,
            McrSizesRectRanges = 6610,
            rectangleRange = 1610,
            SizesRectRanges = 1610,
            dn = 1110,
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
            EffectiveArea = 1710,
            effectiveArea = 1710,
            pipeConnectionInfo = 1695,
            tubeSeries = 1605,
            FlexiblePipe = 1643,
            flexiblePipe = 1643,
            seriesType = 1578,
            dimensionData = 1303,
            Diameter = 1332,
            diameter = 1332,
            maxLength = 1340,
            shapeType = 1151,
            EquivalentLength = 1696,
            equivalentLength = 1696,
            resistanceCoefficients = 1701,
            engNameElec = 1523,
            qpdElectSubTypeCode = 1160,
            engNameGroup = 1524,
            EnFixedUf = 1524,
            productPowerEta = 1310,
            PrimaryVoltage = 1310,
            voltage = 1158,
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
            /// <summary>
            /// From here on the ids fall in the 3000 range shared with eaid. Some of them repeat
            /// eaid values with a different spelling, as deviceType = 3011 does with device_type
            /// and qpdOwnerGroupID does with QPDOwnerGroupID (3126). The later spelling then only
            /// serves as a key in GetMCKey.
            /// </summary>
            SMode = 3116,
            Manufacturer = 3117,
            ProductVersion = 1507,
            ProductHierarchy = 3118,
            QModelObjID = 3119,
            x_LiftingAccessoryObjID = 3120,
            ManufacturerABBR = 3121,
            Weblink = 3122,
            ProductInformation = 3123,
            QModelGroupNumber = 3124,
            QModelFlow = 3125,
            QPDOwnerGroupID = 3126,
            MarketAreasInUse = 3127,
            x_VariantCartridgeValue = 3128,
            x_VariantFlapValve = 3129,
            x_VariantSilencers = 3130,
            MarketArea = 3131,
            qpdOwnerGroupID = 3126,
            InstallationDef = 3132,
            McrQMDParamsMapping = 3133,
            qpdSubTypeCode = 3134,
            connectionTypeId = 3135,
            shapeNumber = 3136,
            CodeStructALL = 3137,
            deviceType = 3011,
            TubeSerieSize = 3138,
            Zeta_Value = 3139,
            kRoughness = 3140,
            kHazenWilliams = 3141,
            QvDpPointsPump = 1708,
            QvDpPoints = 3142,
            Params = 3143,
            McrIsVolumeForHeights = 3144,
            volumeParams = 3145,
            qpdPipeConnectionInfo = 3146,
            McrUpdateQParams = 3147,
            qpdElectConnDimData = 3148,
            qpdVendorParams = 3149,
            operAreaTypeId = 3150,
            countOfPhases = 3151,
            QvDpPointsExtract = 3152,
            QvDpPointsSupply = 3153,
            /// <summary>
            /// This member repeats eaid.AttributeID.QpdAirDpExponent (3092), and Diameters and
            /// QModelParams below likewise repeat 3033 and 3900. Because this enum is registered
            /// first, these spellings are the names GetMCName returns.
            /// </summary>
            qpdAirDpExponent = 3092,
            Diameters = 3033,
            QModelParams = 3900,
            qpdWeblink = 3154,
            Shape = 3155,
            a = 3156,
            Qv_Air = 3157,
            Qv = 3158,
            qvmin = 3159,
            qvmax = 3160,
            operAreaAngle = 3161,
            operAreaRadius = 3162,
        }
        /// <summary>
        /// BuildNames scans this enum by name, so FunctionID resolves both ways through GetMCName
        /// and GetMCKey.
        /// </summary>
        public enum UtilityAttributes : short
        {
            FunctionID = 3163,
        }
    }

    /// <summary>
    /// BuildNames scans this enum after the eaid constants, so its ids 3164 to 3169 get names only
    /// if no earlier table used them.
    /// </summary>
    public static class ICEcatAttributes
    {
        public enum ADName : short
        {
            qmdQModel = 3164,
            qmdAttrDepPath = 3165,
            productCode = 3166,
            supplier_id = 3167,
            supplier_name = 3168,
            supplier_aid = 3169,
        }
    }

    public static class ManufacturerDefinedAttributes
    {
        public enum ADName : short
        {
            variant_electrical_cords = 3170,
            variant_USP_type = 3171,
            qpdElecConnPorts = 3172,
            /// <summary>
            /// The same name and id also appear in e.ProductAttributeName, so registering both
            /// leaves the look-up tables unchanged.
            /// </summary>
            qpdElectConnDimData = 3148,
        }
    }

    /// <summary>
    /// GetMCKey("ProductType") returns 1150 as a separate key from "productType", because keys are
    /// case-sensitive. GetMCName(1150) still gives a name from e.ProductAttributeName.
    /// </summary>
    public static class PDSCAttributes
    {
        public enum ADName : short
        {
            ProductType = 1150,
        }
    }
}
