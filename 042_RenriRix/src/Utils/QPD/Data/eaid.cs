using System;
using System.Collections.Generic;
using System.Globalization;

namespace RenriRix.Utils.QPD.Data
{
    /// <summary>
    /// Attribute ids of the product database: the name an attribute is shown under, and the
    /// .NET type a structure attribute is read into. The controller knows no attribute by name
    /// nor any structure type: attributes are named by their id and structures are read
    /// without a type.
    /// </summary>
    public static class eaid
    {
        public static string GetMCName(short attributeId) => attributeId.ToString(CultureInfo.InvariantCulture);

        /// <summary>The structure type of the attribute (its array type when asked), or null when none is known.</summary>
        public static Type TryGetComplexTypeForAttribute(short attributeId, bool isArray) => null;
    }

    /// <summary>Class ids of the product database.</summary>
    public static class ecid
    {
        /// <summary>The class of group records.</summary>
        public const uint Group = 4673584u;

        /// <summary>Every class a record can be in: the product classes of MagiQpdSrv, then groups.</summary>
        public static IEnumerable<uint> GetClassIDs()
        {
            var ids = new List<uint>();
            foreach (MagiQpdSrv.partClassId pcId in Enum.GetValues(typeof(MagiQpdSrv.partClassId)))
            {
                if (pcId == MagiQpdSrv.partClassId.noneId)
                    continue;
                uint classId = MagiQpdSrv.QpdSrv.pcIdToQpdClassId(pcId);
                if (classId != 0 && !ids.Contains(classId))
                    ids.Add(classId);
            }
            if (!ids.Contains(Group))
                ids.Add(Group);
            return ids;
        }
    }
}
