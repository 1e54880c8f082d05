// Stand-in for the MagiQpdSrv library's QpdSrv: service start-up and the part-class / database-class mapping.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Qbase;

namespace MagiQpdSrv
{
    public static class QpdSrv
    {
        /// <summary>Part class to database class id, as the callers pair them.</summary>
        static readonly Dictionary<partClassId, uint> ClassIds = new Dictionary<partClassId, uint>
        {
            { partClassId.supplyAirDeviceId, 4477761 },
            { partClassId.extractAirDeviceId, 4474177 },
            { partClassId.flowDamperId, 4474433 },
            { partClassId.fireDamperId, 4610113 },
            { partClassId.axsId, 5462081 },
            { partClassId.axwId, 5724225 },
            { partClassId.outdoorAirDeviceId, 4476737 },
            { partClassId.exhaustAirDeviceId, 5784897 },
            { partClassId.fanId, 4277825 },
            { partClassId.hpuId, 5591112 },
            { partClassId.hsuId, 5591880 },
            { partClassId.coolingBeamId, 4342595 },
            { partClassId.fanCoilId, 4408899 }
        };

        /// <summary>The dictionary found by init; databases opened without one use it.</summary>
        internal static QbDictionary Dictionary { get; private set; }

        /// <summary>
        /// Starts the service from the folder that holds MagiQpd.ddq. The two further arguments are
        /// accepted as given and not used by the stand-in. False when the dictionary cannot be read.
        /// </summary>
        public static bool init(string folder, string arg2, string arg3)
        {
            if (string.IsNullOrEmpty(folder))
                return false;
            Dictionary = QbDictionary.Load(Path.Combine(QbText.NormalizePath(folder), "MagiQpd.ddq"));
            return Dictionary != null;
        }

        /// <summary>Database class id of a part class; 0 for a part class without one.</summary>
        public static uint pcIdToQpdClassId(partClassId partClass)
        {
            return ClassIds.TryGetValue(partClass, out uint classId) ? classId : 0;
        }

        /// <summary>Part class of a database class id; noneId for a class without one.</summary>
        public static partClassId qpdClassIdToPcId(uint classId)
        {
            return ClassIds.Where(p => p.Value == classId).Select(p => p.Key).DefaultIfEmpty(partClassId.noneId).First();
        }
    }
}
