// Helpers shared by the models and the database layer: attribute names, record comparison and copying, the language and market-area tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Force.DeepCloner;
using RenroTo.Models;
using RenroTo.Models.OverridedMagiQpd;

namespace RenroTo.Utils
{
    public static partial class CommonUtils
    {
        /// <summary>
        /// The languages and market areas of the database: language, language code, country, country code and the
        /// attribute ids of the language name, the description, the web link and the local product code.
        /// </summary>
        private static readonly Localization[] LocalizationTable =
        {
            new Localization("English", "en", "United Kingdom", "GB", 7001, (short)eaid.AttributeID.Description_en_GB, (short)eaid.AttributeID.Weblink_en_GB, (short)eaid.AttributeID.ProductCode_en_GB),
            new Localization("Finnish", "fi", "Finland", "FI", 7002, 7102, 7202, 7302),
            new Localization("Swedish", "sv", "Sweden", "SE", 7003, 9551, 7203, 7303),
            new Localization("Norwegian", "nb", "Norway", "NO", 7004, 7104, 7204, 7304),
            new Localization("Danish", "da", "Denmark", "DK", 7005, 7105, 7205, 7305),
            new Localization("German", "de", "Germany", "DE", 7006, 7106, 7206, 7306),
            new Localization("French", "fr", "France", "FR", 7007, 7107, 7207, 7307),
            new Localization("Estonian", "et", "Estonia", "EE", 7008, 7108, 7208, 7308),
            new Localization("Polish", "pl", "Poland", "PL", 7009, 7109, 7209, 7309),
            new Localization("Russian", "ru", "Russia", "RU", 7010, 7110, 7210, 7310),
        };

        /// <summary>Description attribute id of each language, with the language name.</summary>
        public static Dictionary<short, string> LanguagesAndCodes
        {
            get { return LocalizationTable.ToDictionary(l => l.DescriptionAttributeId, l => l.Language); }
        }

        public static List<Localization> GetAllLocalizations()
        {
            return LocalizationTable.ToList();
        }

        public static List<string> Countries()
        {
            return LocalizationTable.Select(l => l.Country).ToList();
        }

        public static List<string> CountryCodeStrings()
        {
            return LocalizationTable.Select(l => l.CountryCode).ToList();
        }

        public static List<short> ProductCodes()
        {
            return LocalizationTable.Select(l => l.ProductCodeAttributeId).ToList();
        }

        public static List<short> WeblinkCodes()
        {
            return LocalizationTable.Select(l => l.WebLinkAttributeId).ToList();
        }

        /// <summary>Classes whose products keep their variants as records of their own.</summary>
        public static readonly HashSet<uint> ClassesWithVariants = new HashSet<uint>
        {
            cid.CFANCOIL, cid.CFAN, cid.CDIFFUSERS, cid.CGRILLES, cid.COUTLETS, cid.CSLOT_DIFFUSERS, cid.CCOOLINGCOILS, cid.CHEATINGCOILS, cid.CHUMIDIFIERS, cid.CHEAT_PUMPS, cid.CCLIMATEBEAMS, cid.CACCESSPANEL,
            cid.CCIRCULAR_DUCT_ELBOWS, cid.CCIRCULAR_DUCT_TEES_TAPS_JOINTS, cid.CDUCT_BENDS_NON_CIRCULAR, cid.CDUCT_BRANCHES, cid.CDUCT_DAMPERS, cid.CDUCT_NECK_RINGS, cid.CDUCT_TRANSITIONS, cid.CDUCTS, cid.CSLOTTED_DUCTS, cid.CTAKEOFF_FITTINGS,
            cid.CEXTERNAL_WELL, cid.CPUMP, cid.COTHER_PIPE_COMPONENT, cid.COTHERVALVE, cid.CTHREEPORTVALVE, cid.CMIXINGVALVE, cid.CSEWERCOMPONENT, cid.CSTOPVALVE, cid.CVENTURIVALVE, cid.CHANDLING_VALVE, cid.CRADIATOR_VALVE, cid.CBALANCE_VALVE, cid.CGAS_VALVE
        };

        /// <summary>
        /// The MC name of the attribute id that the single member of an anonymous object holds:
        /// GetName(new { productName = (short)1503 }) is the MC name of 1503. A member that holds no id gives its own name.
        /// </summary>
        public static string GetName<T>(T item) where T : class
        {
            PropertyInfo[] properties = typeof(T).GetProperties();
            if (properties.Length == 0)
                return null;
            object value = properties[0].GetValue(item);
            if (value is short || value is int || value is Enum)
                return eaid.GetMCName(Convert.ToInt16(value));
            return properties[0].Name;
        }

        /// <summary>The MC name of an attribute id.</summary>
        public static string GetName(short attributeId)
        {
            return eaid.GetMCName(attributeId);
        }




        /// <summary>The name that a getter returns, as GetName(() => Holder.Key).</summary>
        public static string GetName<T>(Func<T> getter) where T : class
        {
            return GetName<T>(getter());
        }

        /// <summary>The MC name of the attribute that holds records of type T (GetName&lt;AirDeviceDimData&gt;(x => x.Fnc)).</summary>
        public static string GetName<T>(System.Linq.Expressions.Expression<Func<T, object>> member)
        {
            string name = typeof(T).Name;
            short key = eaid.GetMCKey(name);
            if (key == 0)
            {
                key = eaid.GetMCKey(char.ToLowerInvariant(name[0]) + name.Substring(1));
            }
            return key != 0 ? eaid.GetMCName(key) : name;
        }

        /// <summary>The MC name of an attribute id of the name table T (GetName&lt;AttributeNameMessages&gt;(id)).</summary>
        public static string GetName<T>(short attributeId) where T : struct
        {
            return eaid.GetMCName(attributeId);
        }

        /// <summary>The MC name of the attribute id that an id-table member stands for, such as EParameterNames.SW.</summary>
        public static string GetName(this Enum attributeId)
        {
            return eaid.GetMCName(Convert.ToInt16(attributeId));
        }

        /// <summary>The sound attenuations of an ADLW attribute as editable rows (fan speed in FanSpeed).</summary>
        public static List<QvDpLwPointsGeneral> AdLwArrayToList(ProductAttribute attribute)
        {
            var list = new List<QvDpLwPointsGeneral>();
            object[] values = attribute?.GetValue<object[]>();
            if (values != null)
            {
                foreach (CadLw item in values.OfType<CadLw>())
                {
                    list.Add(new QvDpLwPointsGeneral(item.a, Shape.EmptyValue, Shape.EmptyValue, Shape.EmptyValue,
                        item.dLw63, item.dLw125, item.dLw250, item.dLw500, item.dLw1000, item.dLw2000, item.dLw4000, item.dLw8000));
                }
            }
            return list;
        }

        /// <summary>The sound attenuation of a DLW attribute as one editable row.</summary>
        public static List<QvDpLwPointsGeneral> DLwArrayToList(this ProductAttribute attribute)
        {
            var list = new List<QvDpLwPointsGeneral>();
            if (attribute?.GetValue<object>() is CdLw item)
            {
                list.Add(new QvDpLwPointsGeneral(Shape.EmptyValue, Shape.EmptyValue, Shape.EmptyValue, Shape.EmptyValue,
                    item.dLw63, item.dLw125, item.dLw250, item.dLw500, item.dLw1000, item.dLw2000, item.dLw4000, item.dLw8000));
            }
            return list;
        }

        /// <summary>How two connection points of a model stand to each other, from their directions and positions.</summary>
        public static ConnectionPortOrientation GetPortOrientation(Qdraw.CQmdConnectionPoint first, Qdraw.CQmdConnectionPoint second)
        {
            if (first == null || second == null)
                return ConnectionPortOrientation.Unknown;
            var d1 = new Qdraw.C3dVector();
            var d2 = new Qdraw.C3dVector();
            var p1 = new Qdraw.C3dPoint();
            var p2 = new Qdraw.C3dPoint();
            first.getDirection(ref d1);
            second.getDirection(ref d2);
            first.getPosition(ref p1);
            second.getPosition(ref p2);
            double l1 = Math.Sqrt(d1.dx * d1.dx + d1.dy * d1.dy + d1.dz * d1.dz);
            double l2 = Math.Sqrt(d2.dx * d2.dx + d2.dy * d2.dy + d2.dz * d2.dz);
            if (l1 == 0 || l2 == 0)
                return ConnectionPortOrientation.Unknown;
            double cos = (d1.dx * d2.dx + d1.dy * d2.dy + d1.dz * d2.dz) / (l1 * l2);
            const double tolerance = 1e-6;
            if (Math.Abs(cos) < tolerance)
                return ConnectionPortOrientation.RightAngle;
            if (Math.Abs(cos + 1) < tolerance)
            {
                // Opposite directions: on one line when the offset between the points runs along the direction.
                double ox = p2.x - p1.x, oy = p2.y - p1.y, oz = p2.z - p1.z;
                double cx = oy * d1.dz - oz * d1.dy, cy = oz * d1.dx - ox * d1.dz, cz = ox * d1.dy - oy * d1.dx;
                bool sameLine = Math.Sqrt(cx * cx + cy * cy + cz * cz) / l1 < 1e-3;
                return sameLine ? ConnectionPortOrientation.SameLine : ConnectionPortOrientation.OppositeNotSameLine;
            }
            return ConnectionPortOrientation.Unknown;
        }

        /// <summary>Rounds a value to the precision that the database keeps.</summary>
        public static float RoundForQpd(float value)
        {
            return (float)Math.Round(value, 4);
        }

        /// <summary>Fills a list with zeros up to the given length.</summary>
        public static void PadToLength(this List<float> list, int length)
        {
            while (list != null && list.Count < length)
                list.Add(0f);
        }

        public static void ForEach<T>(IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }

        public static void ForEach<TKey, TValue>(this Dictionary<TKey, TValue> source, Action<KeyValuePair<TKey, TValue>> action)
        {
            ForEach<KeyValuePair<TKey, TValue>>(source, action);
        }

        public static void ForEach<T>(this T[] source, Action<T> action)
        {
            ForEach<T>((IEnumerable<T>)source, action);
        }

        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value) || value.Trim('\0', ' ').Length == 0;
        }

        public static bool Contains(string source, string value, StringComparison comparison)
        {
            return source != null && value != null && source.IndexOf(value, comparison) >= 0;
        }

        /// <summary>Generic and standard databases are the ones without a real manufacturer.</summary>
        public static bool IsGenericOrStandard(string manufacturer)
        {
            return string.IsNullOrEmpty(manufacturer)
                || manufacturer.IndexOf("generic", StringComparison.OrdinalIgnoreCase) >= 0
                || manufacturer.IndexOf("standard", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>A Q-model stream written before selection modes existed has no S-mode.</summary>
        public static bool IsOldQmodel(int smode)
        {
            return smode == 0;
        }

        /// <summary>The bytes of a zero-padded fixed-length text field without the padding.</summary>
        public static byte[] TrimEnd(this byte[] value)
        {
            if (value == null)
                return new byte[0];
            int length = value.Length;
            while (length > 0 && value[length - 1] == 0)
                length--;
            byte[] result = new byte[length];
            Array.Copy(value, result, length);
            return result;
        }

        public static bool IsListChanges<T>(List<T> currentValue, List<T> newValue)
        {
            if ((currentValue == null || currentValue.Count == 0) && (newValue == null || newValue.Count == 0))
                return false;
            if (currentValue == null || newValue == null)
                return true;
            return !currentValue.SequenceEqual(newValue);
        }

        /// <summary>Compares two records (struct mirrors) field by field.</summary>
        public static bool AreRecordsEqual(object one, object other)
        {
            return IsRecordsContainSameValues(one, other, null);
        }

        /// <summary>
        /// Compares the public fields and properties of two records; with a filter, only the members it names.
        /// </summary>
        public static bool IsRecordsContainSameValues(object one, object other, List<string> filterOnAttributeNames)
        {
            if (ReferenceEquals(one, other))
                return true;
            if (one == null || other == null)
                return false;
            Type type = one.GetType();
            if (type != other.GetType())
                return false;
            if (type.IsPrimitive || one is string || one is decimal || type.IsEnum)
                return one.Equals(other);
            if (one is IEnumerable oneList && other is IEnumerable otherList)
            {
                object[] a = oneList.Cast<object>().ToArray();
                object[] b = otherList.Cast<object>().ToArray();
                if (a.Length != b.Length)
                    return false;
                for (int i = 0; i < a.Length; i++)
                {
                    if (!AreRecordsEqual(a[i], b[i]))
                        return false;
                }
                return true;
            }
            foreach (MemberInfo member in RecordMembers(type))
            {
                if (filterOnAttributeNames != null && !filterOnAttributeNames.Contains(member.Name))
                    continue;
                if (!AreRecordsEqual(GetMemberValue(member, one), GetMemberValue(member, other)))
                    return false;
            }
            return true;
        }

        /// <summary>A deep copy of a record, a record array or an attribute.</summary>
        public static T CloneObject<T>(this T source)
        {
            return source.DeepClone();
        }

        /// <summary>Copies the members of source into the members of the same name of target.</summary>
        public static void CopyObject<T>(object source, ref T target)
        {
            if (source == null)
                return;
            if (target == null)
                target = Activator.CreateInstance<T>();
            object boxed = target;
            ILookup<string, MemberInfo> sourceMembers = RecordMembers(source.GetType()).ToLookup(m => m.Name);
            foreach (MemberInfo member in RecordMembers(typeof(T)))
            {
                MemberInfo sourceMember = sourceMembers[member.Name].FirstOrDefault();
                if (sourceMember == null)
                    continue;
                object value = GetMemberValue(sourceMember, source).DeepClone();
                Type memberType = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
                if (value != null && !memberType.IsInstanceOfType(value))
                    value = Convert.ChangeType(value, memberType);
                SetMemberValue(member, boxed, value);
            }
            target = (T)boxed;
        }

        public static IEnumerable<MemberInfo> RecordMembers(Type type)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                yield return field;
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                    yield return property;
            }
        }

        public static object GetMemberValue(MemberInfo member, object owner)
        {
            return member is FieldInfo field ? field.GetValue(owner) : ((PropertyInfo)member).GetValue(owner);
        }

        public static void SetMemberValue(MemberInfo member, object owner, object value)
        {
            if (member is FieldInfo field)
                field.SetValue(owner, value);
            else
                ((PropertyInfo)member).SetValue(owner, value);
        }
    }
}
