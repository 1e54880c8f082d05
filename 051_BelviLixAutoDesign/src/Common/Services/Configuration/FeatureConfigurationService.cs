/*
 * Holds feature configurations in a dictionary keyed by each feature's Key and also exposes them
 * as a list built from the dictionary values. Lookups by key ignore case unless asked not to. The
 * generic overloads turn stored entries into a requested type through ToDerived, passing binding
 * flags for public and non-public instance members.
 */
using System;
using System.Reflection;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using System.Collections.Generic;
using System.Linq;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Extensions;

namespace BelviLix.AutoDesign.Common.Services.Configuration
{
    public class FeatureConfigurationService : IFeatureConfigurationService
    {
        /// <summary>
        /// An ordered list of features. Order drives the GUI feature list.
        /// </summary>
        public List<IFeatureConfiguration> FeaturesList {
            get
            {
                // The dictionary is read once into a local, so the null check and the list use the
                // same one. Each call builds a new list, but its items are the stored feature
                // objects.
                var features = Features;
                if(features == null)
                {
                    return null;
                }
                return features.Values.ToList();
            }
            set
            {
                // Duplicate keys are removed first because ToDictionary would throw on them; the
                // resulting dictionary replaces Features entirely.
                Features = value
                    .Distinct((IFeatureConfiguration f) => f.Key)
                    .ToList()
                    .ToDictionary((IFeatureConfiguration f) => f.Key, (IFeatureConfiguration f) => f);
            }
        }

        /// <summary>
        /// Internal data dictionary of features. Features values can be changed.
        /// </summary>
        public Dictionary<string, IFeatureConfiguration> Features { get; set; }

        public IFeatureConfiguration GetFeature(string key)
        {
            return GetFeature(key, false);
        }

        public IFeatureConfiguration GetFeature(string key, bool caseSensitive)
        {
            if (string.IsNullOrEmpty(key) || Features == null ||
                Features.Count == 0)
            {
                return null;
            }
            if (!caseSensitive)
            {
                // Matches by upper-casing every stored key and uses the stored spelling of the
                // first match, or null when no key matches.
                key = Features.Keys.FirstOrDefault(fk => fk?.ToUpper() == key.ToUpper());
            }
            if (key == null || !Features.ContainsKey(key))
            {
                return null;
            }
            return Features[key];
        }

        public T GetFeature<T>(string key) where T : IFeatureConfiguration, new()
        {
            IFeatureConfiguration feature = GetFeature(key);
            if (feature == null)
            {
                // A missing feature gives default(T), which is null when T is a reference type.
                return default;
            }
            return DeriveFeatureConfiguration<T>(feature);
        }


        public List<IFeatureConfiguration> GetFeatures()
        {
            return FeaturesList;
        }

        public List<T> GetFeatures<T>() where T : IFeatureConfiguration, new()
        {
            var features = FeaturesList;
            if (features == null)
            {
                return null;
            }
            // Every feature is converted, in the order FeaturesList returns them.
            return features.ConvertAll(feature => DeriveFeatureConfiguration<T>(feature)).ToList();
        }

        private T DeriveFeatureConfiguration<T>(IFeatureConfiguration featureConfiguration) where T : IFeatureConfiguration, new()
        {
            return featureConfiguration.ToDerived<IFeatureConfiguration, T>(
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }
    }
}
