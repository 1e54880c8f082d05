/*
 * Extension helpers over product data, browsing session info, proxy settings and count
 * dictionaries. The cloud-data helpers work by reflection. ProductData properties marked with
 * CloudDataAttribute name a source property on GetProductDataProduct and say whether they belong
 * to the product or to the variant. FillCloudData copies those values from a cloud record.
 * IsMissingProductCloudData and IsMissingVariantCloudData report whether any marked property of
 * that kind is still unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RenriRix.Attributes;
using RenriRix.Data;
using RenriRix.Data.PartnerApi;

namespace RenriRix.Extensions
{
    public static class DataExtensions
    {
        public static string ToShortProductInfoString(this ProductData data)
        {
            // The literal "null" lets the result go straight into a log line instead of throwing
            // on a missing product.
            if (data == null)
                return "null";
            return $"ProductID='{data.ProductID}', VariantID='{data.VariantID}', ProductCode='{data.ProductCode}', ProductRef='{data.ProductReference}'";
        }

        /// <summary>The user runs BelviLix (the application id is one of BelviLix's).</summary>
        public static bool IsBelviLixUser(this ZenbeRixionInfo info)
        {
            // Matches by prefix and ignores case, so "BelviLixRevit" counts. A null info or a null
            // Application gives false.
            return info?.Application != null && info.Application.StartsWith("belvilix", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The browsing session is the product selection tool's.</summary>
        public static bool IsSelectionTool(this ZenbeRixionInfo info)
        {
            // Needs an exact match, ignoring case. A null info gives false, because string.Equals
            // with a null argument is false.
            return string.Equals(info?.Application, "selectiontool", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsMissingProductCloudData(this ProductData data) => IsMissingCloudData(data, CloudDataType.Product);

        public static bool IsMissingVariantCloudData(this ProductData data) => IsMissingCloudData(data, CloudDataType.Variant);

        /// <summary>
        /// Copies the cloud record's values into the properties marked with CloudData: those of
        /// the product when the record is the product's, those of the variant when it is the
        /// variant's.
        /// </summary>
        public static void FillCloudData(this ProductData data, GetProductDataProduct cloudProduct)
        {
            if (data == null || cloudProduct == null)
                return;

            var types = new List<CloudDataType>();
            // Both checks can match when the product and variant references are equal, and then
            // both property sets are copied. If neither matches, nothing is copied.
            if (cloudProduct.ReferenceGuid == data.ProductReference)
                types.Add(CloudDataType.Product);
            if (!string.IsNullOrEmpty(data.VariantReference) && cloudProduct.ReferenceGuid == data.VariantReference)
                types.Add(CloudDataType.Variant);

            foreach (var (property, attribute) in GetCloudDataProperties(data).Where(p => types.Contains(p.Item2.Type)))
            {
                // The source is found by name, and a name missing on GetProductDataProduct is
                // skipped without notice. The value is assigned as it is, so the source and target
                // types must match or SetValue throws.
                PropertyInfo source = typeof(GetProductDataProduct).GetProperty(attribute.SourceName);
                if (source != null)
                    property.SetValue(data, source.GetValue(cloudProduct));
            }
        }

        private static bool IsMissingCloudData(ProductData data, CloudDataType type)
        {
            // One marked property that is null or an empty string makes the data count as missing.
            // A non-string value such as 0 counts as present. With no marked properties of the
            // type, the result is false.
            return GetCloudDataProperties(data)
                .Where(p => p.Item2.Type == type)
                .Any(p => p.Item1.GetValue(data) is null || (p.Item1.GetValue(data) is string s && s.Length == 0));
        }

        /// <summary>
        /// The lookup includes inherited attributes and yields one pair per attribute, so a
        /// property with several CloudData attributes appears several times.
        /// </summary>
        private static IEnumerable<(PropertyInfo, CloudDataAttribute)> GetCloudDataProperties(ProductData data)
        {
            foreach (var property in data.GetType().GetProperties())
                foreach (CloudDataAttribute attribute in property.GetCustomAttributes(typeof(CloudDataAttribute), true))
                    yield return (property, attribute);
        }

        /// <summary>The proxy's address with its port, when an address is set.</summary>
        public static bool TryGetFullAddress(this ConfigManager.ProxyInfo proxy, out string address)
        {
            // For example, Address "host" with Port 8080 gives "host:8080". A null proxy or an
            // empty address gives null and false.
            address = string.IsNullOrEmpty(proxy?.Address) ? null : $"{proxy.Address}:{proxy.Port}";
            return address != null;
        }

        public static void IncreaseValue<TKey>(this Dictionary<TKey, int> counts, TKey key)
        {
            // A missing key leaves count at 0, so the first call stores 1.
            counts.TryGetValue(key, out int count);
            counts[key] = count + 1;
        }
    }
}
