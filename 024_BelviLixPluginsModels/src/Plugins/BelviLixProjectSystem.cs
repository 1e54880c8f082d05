// A system of the add-on's open project (ductwork, heating, water ...), as the plug-ins list them.
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Utils;

namespace BelviLix.Plugins
{
    public class BelviLixProjectSystem
    {
        public BelviLixProjectSystem(string id, string name, MagiDefines.EWA_SystemType systemType, string userCode, PipeSystemType pipeSystemType,
            double supplyTemp, double returnTemp, double transferMediaDensity, string transferMediaName, string index)
        {
            ID = id;
            Name = name;
            SystemType = systemType;
            UserCode = userCode;
            PipeSystemType = pipeSystemType;
            SupplyTemp = supplyTemp;
            ReturnTemp = returnTemp;
            TransferMediaDensity = transferMediaDensity;
            TransferMediaName = transferMediaName;
            Index = index;
        }

        public string ID { get; }
        public string Name { get; }
        public MagiDefines.EWA_SystemType SystemType { get; }
        public string UserCode { get; }
        public PipeSystemType PipeSystemType { get; }
        public double SupplyTemp { get; }
        public double ReturnTemp { get; }
        public double TransferMediaDensity { get; }
        public string TransferMediaName { get; }

        /// <summary>The system's position in the project's list of its kind.</summary>
        public string Index { get; }

        /// <summary>SystemType, SupplyTemp and ReturnTemp under the names the plug-in screens use.</summary>
        public MagiDefines.EWA_SystemType SystemTypeID => SystemType;
        public double Temp1 => SupplyTemp;
        public double Temp2 => ReturnTemp;

        /// <summary>The role the user chose for the system in a product's system selection.</summary>
        public PluginSystemTypes PluginSystemType { get; set; }

        /// <summary>A placeholder entry (no id) for system lists, e.g. "none selected".</summary>
        public static BelviLixProjectSystem DummySystem(string name, MagiDefines.EWA_SystemType systemType, PipeSystemType pipeSystemType)
        {
            return new BelviLixProjectSystem(string.Empty, name, systemType, string.Empty, pipeSystemType, 0, 0, 0, string.Empty, string.Empty);
        }
    }
}
