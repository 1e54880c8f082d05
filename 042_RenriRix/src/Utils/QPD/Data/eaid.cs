using System;
using System.Collections.Generic;
using System.Globalization;

namespace RenriRix.Utils.QPD.Data
{
    /// <summary>
    /// Attribute ids of the product database: the name an attribute is shown under, and the
    /// .NET type a structure attribute is read into. Attributes without a registered name are
    /// named by their id.
    /// </summary>
    public static class eaid
    {
        private static readonly Dictionary<short, string> names = new Dictionary<short, string>();
        private static readonly Dictionary<short, Type> complexTypes = new Dictionary<short, Type>();

        public static void RegisterName(short attributeId, string name) => names[attributeId] = name;

        public static void RegisterComplexType(short attributeId, Type elementType) => complexTypes[attributeId] = elementType;

        public static string GetMCName(short attributeId)
        {
            return names.TryGetValue(attributeId, out string name) ? name : attributeId.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The structure type of the attribute (its array type when asked), or null when none is registered.</summary>
        public static Type TryGetComplexTypeForAttribute(short attributeId, bool isArray)
        {
            if (!complexTypes.TryGetValue(attributeId, out Type type))
                return null;
            return isArray ? type.MakeArrayType() : type;
        }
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
