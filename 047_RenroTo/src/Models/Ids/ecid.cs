// The element class ids of the database records that are not products (groups, Q-models, streams), and the class-name look-ups.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RenroTo.Models
{
    public static class ecid
    {
        public const uint FileHeader = 3158064;
        public const uint Group = 4673584;
        public const uint Qmodel = 4476241;
        public const uint Stream = 5395539;

        /// <summary>The class id of a class name as it stands in cid; 0 when the name is unknown.</summary>
        public static uint GetClassID(string className)
        {
            if (string.IsNullOrEmpty(className))
                return 0;
            FieldInfo field = typeof(cid).GetField(className, BindingFlags.Public | BindingFlags.Static);
            return field != null && field.FieldType == typeof(uint) ? (uint)field.GetValue(null) : 0;
        }

        /// <summary>Every class id of cid.</summary>
        public static List<uint> GetClassIDs()
        {
            return typeof(cid).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(uint))
                .Select(f => (uint)f.GetValue(null))
                .Distinct()
                .ToList();
        }
    }
}
