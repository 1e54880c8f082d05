/*
 * Fills a BaseElement with a standard set of attributes and supporting data. Both templates set
 * the class id, look up a class name by reflecting over the public static fields of cid, and
 * register attributes. Only the full template also attaches localized descriptions and market-area
 * web links. The static helpers build new lists on every call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using RenroTo.Models;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Utils;

namespace RenroTo.QbaseHandlers
{
    public class BaseElementFactory
    {
        public enum AttributeType
        {
            BYTE,
            DOUBLE,
            FLOAT,
            LONG_INT,
            RECORD,
            RECORD_ARRAY,
            SHORT_INT,
            STRING,
            STRING_ARRAY
        }

        /// <summary>
        /// Changes and returns the same instance it is given. A null element is logged as a fatal
        /// error through a new ErrorHandler and null is returned, so callers that use the result
        /// must check it.
        /// </summary>
        public BaseElement AddBaseElementTemplate(uint classId, BaseElement baseElement)
        {
            if (baseElement == null)
            {
                var logger = new ErrorHandler();
                logger.AddFatalError(new PException("baseElement is missing"));
                return null;
            }

            baseElement.ClassID = classId;
            // ClassName becomes null when no uint field of cid holds classId.
            baseElement.ClassName = FindConstantName<uint>(typeof(cid), classId);

            baseElement.AddAttribute(eaid.CTL_NAME, typeof(string), CommonUtils.GetName(new { eaid.CTL_NAME }), String.Empty);
            baseElement.AddAttribute(eaid.CTL_IDENTIFIER, typeof(string), CommonUtils.GetName(new { eaid.CTL_IDENTIFIER }), String.Empty);
            baseElement.AddAttribute(eaid.CTL_OBJECT_ID, typeof(string), CommonUtils.GetName(new { eaid.CTL_OBJECT_ID }), String.Empty);
            baseElement.AddAttribute(eaid.CTL_REMARKS, typeof(string), CommonUtils.GetName(new { eaid.CTL_REMARKS }), String.Empty);
            baseElement.AddAttribute(eaid.CTL_DIM_TEXT, typeof(string), CommonUtils.GetName(new { eaid.CTL_DIM_TEXT }), String.Empty);
            baseElement.AddAttribute(eaid.CTL_PROD_CODE, typeof(string), CommonUtils.GetName(new { eaid.CTL_PROD_CODE }), String.Empty);

            baseElement.AddAttribute(eaid.CMDQMODEL_PARAMETERS, typeof(string), CommonUtils.GetName(new { eaid.CMDQMODEL_PARAMETERS }), String.Empty);
            baseElement.AddAttribute(eaid.MATERIAL, typeof(byte), CommonUtils.GetName(new { eaid.MATERIAL }), String.Empty);

            // Unlike the others, this attribute is declared as object[] and passes the
            // CqmdMaterialProperties type name as its last argument instead of an empty string.
            baseElement.AddAttribute(eaid.CMDQMODEL_PROPERTIES, typeof(object[]), CommonUtils.GetName(new { eaid.CMDQMODEL_PROPERTIES }), typeof(CqmdMaterialProperties).Name);
            // This id is an enum member cast to short, and its name comes from nameof rather than
            // CommonUtils.GetName.
            baseElement.AddAttribute((short)e.ProductAttributeName.ProductHierarchy, typeof(string), nameof(e.ProductAttributeName.ProductHierarchy), String.Empty);
            // The getter builds a fresh list on each read, so every element gets its own
            // descriptions list.
            baseElement.LocalizedDescriptions = LocalizedDescriptions;
            var marketAreaWebLinks = GetMarketAreaWebLinks();
            baseElement.MarketAreaWebLinks = marketAreaWebLinks;
            return baseElement;
        }

        /// <summary>
        /// Uses the same null handling and class setup as AddBaseElementTemplate. CTL_ART_NUMBER
        /// takes the place of CTL_REMARKS, CTL_DIM_TEXT and CTL_PROD_CODE. There is no
        /// ProductHierarchy attribute, and no descriptions or web links are attached.
        /// </summary>
        public BaseElement AddBaseElementLightTemplate(uint classId, BaseElement baseElement)
        {
            if (baseElement == null)
            {
                var logger = new ErrorHandler();
                logger.AddFatalError(new PException("baseElement is missing"));
                return null;
            }

            baseElement.ClassID = classId;
            baseElement.ClassName = FindConstantName<uint>(typeof(cid), classId);

            baseElement.AddAttribute(eaid.CTL_NAME, typeof(string), CommonUtils.GetName(new { eaid.CTL_NAME }), string.Empty);
            baseElement.AddAttribute(eaid.CTL_IDENTIFIER, typeof(string), CommonUtils.GetName(new { eaid.CTL_IDENTIFIER }), string.Empty);
            baseElement.AddAttribute(eaid.CTL_OBJECT_ID, typeof(string), CommonUtils.GetName(new { eaid.CTL_OBJECT_ID }), string.Empty);
            baseElement.AddAttribute(eaid.CTL_ART_NUMBER, typeof(string), CommonUtils.GetName(new { eaid.CTL_ART_NUMBER }), string.Empty);

            baseElement.AddAttribute(eaid.CMDQMODEL_PARAMETERS, typeof(string), CommonUtils.GetName(new { eaid.CMDQMODEL_PARAMETERS }), String.Empty);
            baseElement.AddAttribute(eaid.CMDQMODEL_PROPERTIES, typeof(object[]), CommonUtils.GetName(new { eaid.CMDQMODEL_PROPERTIES }), typeof(CqmdMaterialProperties).Name);

            baseElement.AddAttribute(eaid.MATERIAL, typeof(byte), CommonUtils.GetName(new { eaid.MATERIAL }), String.Empty);

            return baseElement;
        }

        /// <summary>
        /// Adds one entry per pair in CommonUtils.LanguagesAndCodes, with the key as the short
        /// language code and the value as the language name.
        /// </summary>
        public static List<LocalizedDescription> LocalizedDescriptions
        {
            get
            {
                var localizedDescriptions = new List<LocalizedDescription>();
                CommonUtils.ForEach(CommonUtils.LanguagesAndCodes, (langAndCode) =>
                {
                    AddLocalizedDescription(langAndCode.Key, langAndCode.Value, localizedDescriptions);
                });
                return localizedDescriptions;
            }
        }

        /// <summary>
        /// Pairs the i-th item of each CommonUtils list by index, one link per country. Lists
        /// shorter than the country list yield 0 or an empty string for the missing items. Both
        /// string fields take the same country code.
        /// </summary>
        public static List<MarketAreaWebLink> GetMarketAreaWebLinks()
        {
            var marketAreaWebLinks = new List<MarketAreaWebLink>();
            List<string> countries = CommonUtils.Countries();
            List<string> countryCodes = CommonUtils.CountryCodeStrings();
            List<short> productCodes = CommonUtils.ProductCodes();
            List<short> weblinkCodes = CommonUtils.WeblinkCodes();
            for (int i = 0; i < countries.Count; i++)
            {
                marketAreaWebLinks.Add(new MarketAreaWebLink
                {
                    MarketAreaWeblinkShort = weblinkCodes.Count > i ? weblinkCodes[i] : (short)0,
                    MarketAreaWeblinkString = countryCodes.Count > i ? countryCodes[i] : string.Empty,
                    Country = countries.Count > i ? countries[i] : string.Empty,
                    MarketAreaCodeShort = productCodes.Count > i ? productCodes[i] : (short)0,
                    MarketAreaCodeString = countryCodes.Count > i ? countryCodes[i] : string.Empty
                });
            }
            // Links with weblink code 0 sort first, and each group is ordered by country using an
            // ordinal comparison. For countries B, A, C with weblink codes 3, 0, C is padded with
            // 0, so the order becomes A, C, B.
            marketAreaWebLinks.Sort((x, y) =>
            {
                if (x.MarketAreaWeblinkShort == 0 && y.MarketAreaWeblinkShort != 0)
                {
                    return -1;
                }

                if (x.MarketAreaWeblinkShort != 0 && y.MarketAreaWeblinkShort == 0)
                {
                    return 1;
                }

                return string.Compare(x.Country, y.Country, StringComparison.Ordinal);
            });
            return marketAreaWebLinks;
        }

        public static void AddLocalizedDescription(short languageCodeShort, string languageName, List<LocalizedDescription> localizedDescriptions)
        {
            var localizedDescription = new LocalizedDescription
            {
                LanguageCodeShort = languageCodeShort,
                Language = languageName
            };

            localizedDescriptions.Add(localizedDescription);
        }

        /// <summary>
        /// Returns the name of the first public static field, constants included, whose declared
        /// type is exactly T and whose value equals value. Null is returned when no field matches.
        /// </summary>
        private static string FindConstantName<T>(Type containingType, T value)
        {
            var comparer = EqualityComparer<T>.Default;
            foreach (FieldInfo field in containingType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.FieldType == typeof(T) && comparer.Equals(value, (T)field.GetValue(null)))
                {
                    return field.Name;
                }
            }
            return null;
        }
    }
}
