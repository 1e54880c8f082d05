// Stand-in for the Qbase library: the in-memory records, attribute values and struct conversion behind CQbaseFile.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Qbase
{
    /// <summary>
    /// One attribute value. Type is one of str, int, short, byte, float, double or struct, with "[]"
    /// appended for arrays. Scalars hold the CLR value, arrays a typed array, a struct a QbStruct and a
    /// struct array a QbStruct[].
    /// </summary>
    internal sealed class QbValue
    {
        public QbValue(string type, object value)
        {
            Type = type;
            Value = value;
        }

        public string Type { get; }

        public object Value { get; }

        public bool IsArray => Type.EndsWith("[]", StringComparison.Ordinal);

        public string ElementType => IsArray ? Type.Substring(0, Type.Length - 2) : Type;

        /// <summary>Scalar values as a one-element list, array values element by element.</summary>
        public IEnumerable<object> Elements => IsArray ? ((Array)Value).Cast<object>() : new[] { Value };

        public QbValue Clone()
        {
            if (Value is QbStruct s)
                return new QbValue(Type, s.Clone());
            if (Value is QbStruct[] sa)
                return new QbValue(Type, sa.Select(x => x.Clone()).ToArray());
            return new QbValue(Type, Value is Array a ? a.Clone() : Value);
        }
    }

    /// <summary>A stored struct: its members in declaration order, each a name with a typed value.</summary>
    internal sealed class QbStruct
    {
        public List<KeyValuePair<string, QbValue>> Members { get; } = new List<KeyValuePair<string, QbValue>>();

        public QbStruct Clone()
        {
            var copy = new QbStruct();
            foreach (var m in Members)
                copy.Members.Add(new KeyValuePair<string, QbValue>(m.Key, m.Value.Clone()));
            return copy;
        }

        /// <summary>
        /// Reads the public fields, then the public read/write properties, of a caller's struct or class.
        /// Members of unsupported types are left out.
        /// </summary>
        public static QbStruct FromObject(object source)
        {
            var result = new QbStruct();
            foreach (var member in DataMembers(source.GetType()))
            {
                object value = member is FieldInfo f ? f.GetValue(source) : ((PropertyInfo)member).GetValue(source, null);
                string type = TypeCode(MemberType(member));
                if (type == null || value == null)
                    continue;
                if (value is Enum)
                    value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                result.Members.Add(new KeyValuePair<string, QbValue>(member.Name, new QbValue(type, value is Array a ? a.Clone() : value)));
            }

            return result;
        }

        /// <summary>
        /// Builds an instance of the caller's type. Members are matched by name, ignoring case; when no
        /// name matches at all (a mirror type with its own names), they are filled by position.
        /// </summary>
        public object ToObject(Type target)
        {
            object result = Activator.CreateInstance(target);
            var members = DataMembers(target).Where(m => TypeCode(MemberType(m)) != null).ToList();
            bool anyName = members.Any(m => Members.Any(s => string.Equals(s.Key, m.Name, StringComparison.OrdinalIgnoreCase)));
            for (int i = 0; i < members.Count; i++)
            {
                QbValue stored = anyName
                    ? Members.FirstOrDefault(s => string.Equals(s.Key, members[i].Name, StringComparison.OrdinalIgnoreCase)).Value
                    : (i < Members.Count ? Members[i].Value : null);
                if (stored == null)
                    continue;
                object value = ConvertTo(stored.Value, MemberType(members[i]));
                if (value == null)
                    continue;
                if (members[i] is FieldInfo f)
                    f.SetValue(result, value);
                else
                    ((PropertyInfo)members[i]).SetValue(result, value, null);
            }

            return result;
        }

        static IEnumerable<MemberInfo> DataMembers(Type type)
        {
            foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                yield return f;
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null)
                    yield return p;
        }

        static Type MemberType(MemberInfo m) => m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;

        /// <summary>The text-format type name of a member type, or null when it cannot be stored.</summary>
        internal static string TypeCode(Type t)
        {
            if (t.IsArray)
            {
                string element = TypeCode(t.GetElementType());
                return element == null || element.EndsWith("[]", StringComparison.Ordinal) ? null : element + "[]";
            }

            if (t.IsEnum)
                return "int";
            if (t == typeof(string)) return "str";
            if (t == typeof(int)) return "int";
            if (t == typeof(short)) return "short";
            if (t == typeof(byte)) return "byte";
            if (t == typeof(float)) return "float";
            if (t == typeof(double)) return "double";
            if (t == typeof(bool)) return "bool";
            if (t == typeof(long)) return "long";
            if (t == typeof(uint)) return "uint";
            if (t == typeof(ushort)) return "ushort";
            if (t == typeof(sbyte)) return "sbyte";
            if (t == typeof(ulong)) return "ulong";
            if (t == typeof(char)) return "char";
            if (t == typeof(decimal)) return "decimal";
            return null;
        }

        internal static Type ClrType(string code)
        {
            switch (code)
            {
                case "str": return typeof(string);
                case "int": return typeof(int);
                case "short": return typeof(short);
                case "byte": return typeof(byte);
                case "float": return typeof(float);
                case "double": return typeof(double);
                case "bool": return typeof(bool);
                case "long": return typeof(long);
                case "uint": return typeof(uint);
                case "ushort": return typeof(ushort);
                case "sbyte": return typeof(sbyte);
                case "ulong": return typeof(ulong);
                case "char": return typeof(char);
                case "decimal": return typeof(decimal);
                default: return null;
            }
        }

        /// <summary>Converts a stored scalar or array to the wanted type; null when it does not fit.</summary>
        internal static object ConvertTo(object value, Type target)
        {
            try
            {
                if (target.IsArray)
                {
                    var source = value as Array ?? new[] { value };
                    var element = target.GetElementType();
                    var result = Array.CreateInstance(element, source.Length);
                    for (int i = 0; i < source.Length; i++)
                        result.SetValue(ConvertTo(source.GetValue(i), element), i);
                    return result;
                }

                if (value is Array array)
                    value = array.Length > 0 ? array.GetValue(0) : null;
                if (value == null)
                    return null;
                if (target.IsEnum)
                    return Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                if (target == typeof(string))
                    return value as string;
                if (value is string)
                    return null;
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is OverflowException || ex is InvalidCastException || ex is FormatException)
            {
                return null;
            }
        }
    }

    /// <summary>One database record: class id, object id, typed attributes and an optional attachment.</summary>
    internal sealed class QbRecord
    {
        public QbRecord(uint classId, string id)
        {
            ClassId = classId;
            Id = id;
        }

        public uint ClassId { get; set; }

        public string Id { get; set; }

        public SortedDictionary<short, QbValue> Attributes { get; } = new SortedDictionary<short, QbValue>();

        public byte[] Attachment { get; set; }

        public QbRecord Clone(bool withAttachment = true)
        {
            var copy = new QbRecord(ClassId, Id) { Attachment = withAttachment ? Attachment : null };
            foreach (var a in Attributes)
                copy.Attributes[a.Key] = a.Value.Clone();
            return copy;
        }

        /// <summary>Numeric object ids match whatever their padding ("00000042" is 42).</summary>
        public bool HasKey(uint classId, string id) => ClassId == classId && Id == id;

        public bool HasKey(uint classId, uint numericId) =>
            ClassId == classId && uint.TryParse(Id, NumberStyles.None, CultureInfo.InvariantCulture, out uint n) && n == numericId;
    }

    /// <summary>One search filter: attribute, operator and value, as set through setFilter.</summary>
    internal sealed class QbFilter
    {
        static readonly string[] Operators = { "", "!", "=", "==", "!=", "<>", "<", "<=", ">", ">=" };

        QbFilter(short attributeId, string op, object value)
        {
            AttributeId = attributeId;
            Operator = op;
            Value = value;
        }

        public short AttributeId { get; }

        public string Operator { get; }

        public object Value { get; }

        /// <summary>An empty operator asks for records that have the attribute, "!" for those that lack it.</summary>
        public static QbFilter Create(short attributeId, string op, object value)
        {
            op = (op ?? string.Empty).Trim();
            return Operators.Contains(op) ? new QbFilter(attributeId, op, value) : null;
        }

        public bool Matches(QbRecord record)
        {
            bool has = record.Attributes.TryGetValue(AttributeId, out QbValue stored);
            if (Operator.Length == 0)
                return has;
            if (Operator == "!")
                return !has;
            if (!has || stored.ElementType == "struct")
                return false;

            // An array attribute matches when any element does.
            return stored.Elements.Any(element => Test(Compare(element, Value)));
        }

        bool Test(int? comparison)
        {
            if (comparison == null)
                return false;
            int c = comparison.Value;
            switch (Operator)
            {
                case "=":
                case "==": return c == 0;
                case "!=":
                case "<>": return c != 0;
                case "<": return c < 0;
                case "<=": return c <= 0;
                case ">": return c > 0;
                default: return c >= 0;
            }
        }

        static int? Compare(object stored, object wanted)
        {
            if (stored == null || wanted == null)
                return null;
            if (IsNumber(stored) && (IsNumber(wanted) || double.TryParse(wanted as string, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
            {
                double a = Convert.ToDouble(stored, CultureInfo.InvariantCulture);
                double b = Convert.ToDouble(wanted, CultureInfo.InvariantCulture);
                return a.CompareTo(b);
            }

            return string.CompareOrdinal(Convert.ToString(stored, CultureInfo.InvariantCulture), Convert.ToString(wanted, CultureInfo.InvariantCulture));
        }

        static bool IsNumber(object v) => v is byte || v is short || v is int || v is float || v is double;
    }
}
