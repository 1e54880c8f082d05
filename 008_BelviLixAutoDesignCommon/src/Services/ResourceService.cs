/*
 * Maps resource keys to getter functions that produce text on each request. A lookup runs the
 * getter with the thread's UI culture temporarily set to the wanted culture, then restores it. A
 * missing key, or a getter returning null, gives DefaultTextResource. The values overload formats
 * the text with string.Format.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using BelviLix.AutoDesign.Common.Interfaces.Services;

namespace BelviLix.AutoDesign.Common.Services
{
    /// <summary>
    /// Text resources registered by key (module prefix and code name); a key without a registered
    /// text gives DefaultTextResource.
    /// </summary>
    public class ResourceService : IResourceService
    {
        /// <summary>
        /// Thread-safe map; registering a key again replaces its getter.
        /// </summary>
        private ConcurrentDictionary<string, Func<string>> Getters { get; } = new ConcurrentDictionary<string, Func<string>>();

        public string DefaultTextResource { get; set; } = "TEXT RESOURCE MISSING";

        public void Register(string resKey, Func<string> getter)
        {
            if (string.IsNullOrEmpty(resKey)) throw new ArgumentNullException(nameof(resKey));
            Getters[resKey] = getter ?? throw new ArgumentNullException(nameof(getter));
        }

        public string GetTextResource(string resKey, object[] values, bool localized = true)
        {
            var text = GetTextResource(resKey, localized);
            // Example: "{0} rooms" with values {3} gives "3 rooms"; a placeholder index beyond the
            // values makes string.Format throw.
            return values == null || values.Length == 0 ? text : string.Format(text, values);
        }

        public string GetTextResource(string resKey, bool localized = true) =>
            GetTextResource(resKey, localized ? Thread.CurrentThread.CurrentUICulture : CultureInfo.InvariantCulture);

        public string GetTextResource(string resKey, CultureInfo culture)
        {
            if (resKey == null || !Getters.TryGetValue(resKey, out var getter))
                return DefaultTextResource;

            // The getters read resources in the thread's UI culture, so it is swapped for the call.
            var previous = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // A null culture keeps the current one.
                Thread.CurrentThread.CurrentUICulture = culture ?? previous;
                return getter() ?? DefaultTextResource;
            }
            finally
            {
                // Restored in finally, so a throwing getter still leaves the thread's culture as
                // it was.
                Thread.CurrentThread.CurrentUICulture = previous;
            }
        }
    }
}
