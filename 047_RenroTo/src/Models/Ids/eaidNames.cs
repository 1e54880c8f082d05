// The look-ups between attribute ids and MC names: the names of the eaid constants and of the name tables (e.ProductAttributeName etc.).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RenroTo.Models.OverridedMagiQpd;

namespace RenroTo.Models
{
    public static partial class eaid
    {
        private static readonly object NamesLock = new object();
        private static Dictionary<short, string> mcNames;
        private static Dictionary<string, short> mcKeys;

        private static void BuildNames()
        {
            lock (NamesLock)
            {
                if (mcNames != null)
                    return;
                var names = new Dictionary<short, string>();
                var keys = new Dictionary<string, short>();
                void Add(string name, short id)
                {
                    if (!names.ContainsKey(id))
                        names.Add(id, name);
                    if (!keys.ContainsKey(name))
                        keys.Add(name, id);
                }
                // The localized attributes: a description, a web link and a local product code for each language and market area.
                foreach (Localization localization in RenroTo.Utils.CommonUtils.GetAllLocalizations())
                {
                    string suffix = "_" + localization.LanguageCode + "_" + localization.CountryCode;
                    Add("Description" + suffix, localization.DescriptionAttributeId);
                    Add("qpdWeblink" + suffix, localization.WebLinkAttributeId);
                    Add("ProductCodeALL" + suffix, localization.ProductCodeAttributeId);
                }
                foreach (FieldInfo field in typeof(e.ProductAttributeName).GetFields(BindingFlags.Public | BindingFlags.Static))
                    Add(field.Name, Convert.ToInt16(field.GetValue(null)));
                foreach (FieldInfo field in typeof(eaid).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(short)))
                    Add(field.Name, (short)field.GetValue(null));
                foreach (Type table in new[] { typeof(ICEcatAttributes.ADName), typeof(ManufacturerDefinedAttributes.ADName),
                                               typeof(PDSCAttributes.ADName), typeof(ADpCurvesPiping.DpCurvesPipingAttributes), typeof(e.UtilityAttributes), typeof(EParameterNames), typeof(global::RenroTo.Models.AttributeID), typeof(AttributeID) })
                {
                    foreach (FieldInfo field in table.GetFields(BindingFlags.Public | BindingFlags.Static))
                        Add(field.Name, Convert.ToInt16(field.GetValue(null)));
                }
                mcKeys = keys;
                mcNames = names;
            }
        }

        /// <summary>The MC name of an attribute id; the id itself as text when it has no name.</summary>
        public static string GetMCName(this short attributeId)
        {
            BuildNames();
            return mcNames.TryGetValue(attributeId, out string name) ? name : attributeId.ToString();
        }

        public static string GetMCName(AttributeID attributeId)
        {
            return GetMCName((short)attributeId);
        }

        /// <summary>The attribute id of an MC name; 0 when the name is unknown.</summary>
        public static short GetMCKey(string name)
        {
            BuildNames();
            if (name == null)
                return 0;
            if (mcKeys.TryGetValue(name, out short key))
                return key;
            return short.TryParse(name, out key) ? key : (short)0;
        }

        /// <summary>
        /// The record type (in RenroTo.Models.OverridedMagiQpd, named C + MC name) that a complex attribute holds;
        /// null, or an exception when throwIfMissing is set, when there is none.
        /// </summary>
        public static Type TryGetComplexTypeForAttribute(short attributeId, bool throwIfMissing)
        {
            string name = GetMCName(attributeId);
            string ns = typeof(CConnectionPortSizes).Namespace + ".";
            Assembly assembly = typeof(CConnectionPortSizes).Assembly;
            Type type = assembly.GetType(ns + "C" + name, false, true) ?? assembly.GetType(ns + name, false, true);
            if (type == null && throwIfMissing)
                throw new ArgumentException("No record type for attribute " + attributeId);
            return type;
        }

        /// <summary>The air-device function codes whose pressure drop is a total pressure.</summary>
        public static bool IsTotal(int fnc)
        {
            return fnc == 110 || fnc == 111 || fnc == 112 || fnc == 120 || fnc == 122 || fnc == 130;
        }
    }
}
