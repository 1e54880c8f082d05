// Attribute ids under the names of the tables that the products and variants look them up in; GetName gives the MC name of each id.
namespace RenroTo.Models
{
    public enum AttributeNameMessages : short
    {
        CAC_HNDEVICEDIMDATA = 1649,
        CAC_SHAPE_ID = 1110,
        CAC_USECASEPERCONNECTIONS = 7401
    }

    public enum CommonAttributeNameMessages : short
    {
        CAC_DEVICE_TYPE = 1517,
        CAC_SHAPE_ID = 1110,
        CAC_CONNECTION_DIAMETER = 1332
    }

    public enum QPDSrvAttributeNameMessages : short
    {
        CAC_CONNECTION_PORT_SIZES = 1647
    }

    public enum MCDbIds : short
    {
        ConnectionPortSizes = 1647,
        Dim_D = 7402,
        Dim_L = 7403,
        Dim_W = 7404,
        SerialGroup = 7405,
        WaterflowRange = 7406
    }

    public enum MIGD_RevitCategoryType_Values : short
    {
        RevitLightingFixtures = 1,
        RevitLightingDevices = 2,
        RevitElectricalFixtures = 3,
        RevitElectricalEquipment = 4,
        RevitDataDevices = 5,
        RevitCommunicationDevices = 6,
        RevitFireAlarmDevices = 7,
        RevitSecurityDevices = 8,
        RevitTelephoneDevices = 9
    }
}

namespace RenroTo.Models.Variants
{
    /// <summary>The attributes of the valve variants by their dictionary names; Attribute.X.GetName() gives the MC name.</summary>
    public enum Attribute : short
    {
        ATT_HN_DEVICE_DIM_DATA = 1649,
        ATT_A_DP_CURVES = 1652,
        ATT_DP_CURVE = 1651,
        ATT_QV_DP_LIMITS = 7407,
        ATT_QPD_VENDOR_PARAMS = 7408,
        ATT_CONNECTION_DISTANCE = 7409
    }
}

namespace RenroTo.Utils
{
    public enum CommonAttributesIDs : short
    {
        ConnectionPortSizes = 1647,
        HnDeviceDimData = 1649,
        QvDpPoints = 3145,
        ConnectionPoint = 20180,
        b = 20181,
        h = 20182,
        version = 7411,
        qvdp_point = 7412
    }
}
