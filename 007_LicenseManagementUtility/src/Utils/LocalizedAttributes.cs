/*
 * Two attributes keep a resource key and type and look the text up only when Description or
 * ToolTip is read. Both use LookUp, which uses reflection to find a static ResourceManager
 * property on the given type, as Resources provides. When there is no such property, or no string
 * for the key, the key itself is returned.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace LicenseManagementUtility.Utils
{
    /// <summary>A description read from the resource class's ResourceManager under the given key.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceKey;
        private readonly Type _resourceType;

        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            _resourceKey = resourceKey;
            _resourceType = resourceType;
        }

        /// <summary>
        /// Looked up on every read, so the text follows the UI culture current at that moment.
        /// </summary>
        public override string Description => LookUp(_resourceType, _resourceKey);

        internal static string LookUp(Type resourceType, string key)
        {
            // NonPublic is included so a non-public property also works; GetValue(null) because
            // the property is static.
            var manager = resourceType.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null) as ResourceManager;
            return manager?.GetString(key) ?? key;
        }
    }

    /// <summary>A tool tip read from the resource class's ResourceManager under the given key.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedToolTipAttribute : Attribute
    {
        private readonly string _resourceKey;
        private readonly Type _resourceType;

        public LocalizedToolTipAttribute(string resourceKey, Type resourceType)
        {
            _resourceKey = resourceKey;
            _resourceType = resourceType;
        }

        public string ToolTip => LocalizedDescriptionAttribute.LookUp(_resourceType, _resourceKey);
    }
}
