// Stand-in for the MagiQpdSrv library's MagiQDIM: dictionary ids of the air-device dimension data and related codes.
namespace MagiQpdSrv
{
    public static class MagiQDIM
    {
        /// <summary>
        /// Attribute ids (device type 1517, air-device dimension data 1650, heating-water dimension
        /// data 1649, as the product databases store them) and the ids of the dimension data's members.
        /// </summary>
        public enum FACTORY_ID : short
        {
            DADDRESS = 1517,
            SPELLING = 1518,
            DHNDATA = 1649,
            DDIMDATA = 1650,
            FUNCTION_SMODE = 31001,
            SIZE_D1 = 31002,
            SIZE_D2 = 31003,
            VOLUME_FREE_COOLING = 31004,
            MINIMUM_AIR_VELOCITY = 31005,
            MAXIMUM_AIR_VELOCITY = 31006,
            DP = 31007,
            DP_MIN_COOLING = 31008,
            DP_MAX_COOLING = 31009,
            UNIT_NUMBER = 31010,
            CUSTOM_ATTRIBUTES = 31011,
            ATTRIBUTE = 31012
        }

        /// <summary>Connection point ids of air handling units.</summary>
        public enum CONNECTION_POINT_ID
        {
            CUSTOM_POS_BOTTOM_AIR = 201,
            CUSTOM_POS_TOP_AIR = 202,
            CUSTOM_POS_BOTTOM_SUPPLYAIR = 221,
            CUSTOM_POS_BOTTOM_SUPPLYAIR_DELIVER = 231,
            CUSTOM_POS_BOTTOM_EXHAUST = 241,
            CUSTOM_POS_BOTTOM_EXHAUST_DELIVER = 251
        }

        /// <summary>Port shapes: 0 is circular, 1 and 2 are rectangular.</summary>
        public enum DIM_CONNECTION_TYPE
        {
            PORT_SHAPE_CIRCULAR = 0
        }

        public enum SPELLING
        {
            default_other = 0
        }
    }
}
