// Defines of the add-on's part and system model that the plug-ins write into and read from its parts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.Plugins
{
    public static class MagiDefines
    {
        /// <summary>
        /// System types. The ductwork sub-system types (none, supply, extract, outdoor, exhaust) are
        /// written under several names by the plug-ins; each name of one type has the same value.
        /// </summary>
        public enum EWA_SystemType
        {
            EWA_SUBSYSTEMTYPE_NONE = 0,
            EWA_SYSTEM_UNDEFINED = 0,
            SYST_NONE = 0,
            ST_UNDEFINED = 0,
            SystemType_None = 0,
            EWA_SUBSYSTEMTYPE_SUPPLY = 1,
            EWA_VENTILATIONAIR = 1,
            EWA_SYSTEM_DristrAir = 1,
            SYST_SUPPLY = 1,
            EWA_SUBSYSTEMTYPE_EXTRACT = 2,
            EWA_EXHAUSTAIR = 2,
            EWA_SYSTEM_ReturnAir = 2,
            SYST_RETURN = 2,
            EWA_SUBSYSTEMTYPE_OUTDOOR = 3,
            EWA_SYSTEM_OutdoorAir = 3,
            SYST_OUTDOOR = 3,
            Outdoor = 3,
            EWA_SUBSYSTEMTYPE_EXHAUST = 4,
            EWA_SYSTEM_ExhaustAir = 4,
            SYST_EXHAUST = 4,
            Exhaust = 4,
            EWA_SYSTEMTYPE_HEAT = 10,
            EWA_SYSTEM_PIPE_SystemSupplyDist = 10,
            ST_SUPPLY_PIPING = 10,
            EWA_SYSTEMTYPE_HEAT_RETURN = 11,
            EWA_SYSTEM_PIPE_SystemReturnDist = 11,
            ST_RETURN_PIPING = 11,
            SS_COOLINGBEAM_DC = 12,
            _PI_ANODEQUA = 13,
            _PI_CWSLIAN = 14,
            EWA_SYSTEMTYPE_SEWER = 20,
            SystemType_HeatingCooling = 100,
            SystemType_Water = 101,
            SystemType_Sewer = 102,
            SystemType_Sprinkler = 103,
            SystemType_Gas = 104
        }

        /// <summary>Part type define of each product database class that the plug-ins place.</summary>
        static readonly Dictionary<string, string> typeDefineByQpdClassName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "dSupplyType", "EWAPART_SUPPLYAIRDEVICE" },
            { "dExtractType", "EWAPART_EXTRACTAIRDEVICE" },
            { "dOutdoorType", "EWAPART_OUTDOORAIRDEVICE" },
            { "dExhaustType", "EWAPART_EXHAUSTAIRDEVICE" },
            { "dFlowDamperType", "EWAPART_FLOWDAMPER" },
            { "dFireDamperType", "EWAPART_FIREDAMPER" },
            { "dSilencerType", "EWAPART_SILENCER" },
            { "dFanType", "EWAPART_FAN" },
            { "dDuctType", "EWAPART_DUCT" },
            { "dOtherComponentType", "EWAPART_CUSTOM" },
            { "hShuntStationType", "EWAPART_SHUNT" },
            { "hRadiatorType", "EWAPART_RADIATOR" },
            { "CoolingBeamType", "EWAPART_COOLINGBEAM" },
            { "FanCoilType", "EWAPART_FANCOIL" }
        };

        /// <summary>Returns the part type define for a product database class name, or an empty string for an unknown class.</summary>
        public static string GetTypeDefineByQPDClassName(string qpdClassName)
        {
            return qpdClassName != null && typeDefineByQpdClassName.TryGetValue(qpdClassName, out string define) ? define : string.Empty;
        }

        /// <summary>
        /// Returns the product database class id of a part type define: the class's position in the
        /// class table counted from 1, so 0 means the define belongs to no product class.
        /// </summary>
        public static uint GetQpdClassIdByPartTypeDefine(string partTypeDefine)
        {
            int index = typeDefineByQpdClassName.Values.ToList().FindIndex(d => string.Equals(d, partTypeDefine, StringComparison.OrdinalIgnoreCase));
            return (uint)(index + 1);
        }
    }
}
