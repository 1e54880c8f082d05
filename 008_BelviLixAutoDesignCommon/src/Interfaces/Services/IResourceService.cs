/*
 * Text resources by key. Getters are registered per key, and lookups can fill in values, choose
 * localized text or not, or use a given culture.
 */
using System;
using System.Globalization;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface IResourceService
    {
        string DefaultTextResource { get; set; }

        void Register(string resKey, Func<string> getter);

        string GetTextResource(string resKey, object[] values, bool localized = true);
        string GetTextResource(string resKey, bool localized = true);
        string GetTextResource(string resKey, CultureInfo culture);
    }
}
