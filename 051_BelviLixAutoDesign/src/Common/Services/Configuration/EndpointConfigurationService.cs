/*
 * Keeps a map from endpoint names to URLs that starts with a single help entry keyed by the enum
 * name Endpoint.MADHelp. Lookups accept an enum value or a string and ignore case unless asked not
 * to. The stored URLs also give a set of hosts used to test connectivity. When an online update
 * brings a different map, the whole map is replaced.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Models.Configuration;
using BelviLix.AutoDesign.Common.Models.Configuration.Args;
using BelviLix.AutoDesign.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;


namespace BelviLix.AutoDesign.Common.Services.Configuration
{
    public class EndpointConfigurationService : IEndpointConfigurationService, IConfigWithOnlineUpdateSupport
    {
        #region --- Properties ---
        private Dictionary<string, string> Endpoints { get; set; } = new Dictionary<string, string>() {
            { Common.Enums.Endpoint.MADHelp.ToString(), "http://help.example/" }
        };
        #endregion

        #region --- Methods ---

        public EndpointConfigurationService(IMADEqualityComparer comparer)
        {
            Comparer = comparer;
        }
        private IMADEqualityComparer Comparer { get; }

        public Uri GetDefaultHelpUri()
        {
            string url = GetUrl(Common.Enums.Endpoint.MADHelp);
            // Null when no help URL is configured; new Uri throws for a value that is not an
            // absolute URI.
            if (string.IsNullOrEmpty(url))
                return null;
            return new Uri(url);
        }

        public string GetDefaultHelpUrl()
        {
            return GetUrl(Common.Enums.Endpoint.MADHelp);
        }

        public string GetUrl(Common.Enums.Endpoint key)
        {
            return GetUrl(key.ToString());
        }

        public string GetUrl(string key)
        {
            return GetUrl(key, false);
        }

        // At the moment this implementation is not cost effective for searching
        public string GetUrl(string key, bool caseSensitive)
        {
            // A null or empty key, a null map or an empty map gives null rather than an exception.
            if (string.IsNullOrEmpty(key) || Endpoints == null ||
                Endpoints.Count == 0)
            {
                return null;
            }
            // Scans every key comparing upper-cased forms and swaps in the stored spelling, so
            // "madhelp" becomes "MADHelp"; when nothing matches, key becomes null and the check
            // below returns null.
            if (!caseSensitive)
                key = Endpoints.Keys.FirstOrDefault(fk => fk?.ToUpper() == key.ToUpper());
            if (key == null || !Endpoints.ContainsKey(key))
            {
                return null;
            }
            return Endpoints[key];
        }

        public void AddUrl(string key, string url)
        {
            // Dictionary.Add throws ArgumentException for a key that is already present; it does
            // not overwrite.
            Endpoints.Add(key, url);
        }

        internal bool RemoveUrl(string key)
        {
            return Endpoints.Remove(key);
        }

        public HashSet<string> GetValidUrlHostSet()
        {
            // Each URL is reduced to its host, so two endpoints on the same host give one entry.
            return new HashSet<string>(
                new List<string>(Endpoints.Values).ConvertAll(ep => ep = InternetUtils.GetHost(ep)));
        }

        public bool CanConnectToAValidHost()
        {
            foreach (string host in GetValidUrlHostSet())
            {
                // Stops at the first host that answers; the HashSet's order decides which host is
                // tried first.
                if (InternetUtils.CanConnectToHost(host)) return true;
            }
            return false;
        }

        public void OnOnlineConfigurationUpdated(object sender, ConfigurationUpdatedArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            // If the comparer finds the maps equal, the current map is kept. Otherwise the new
            // configuration's dictionary object becomes the map, so any entry it lacks, the
            // default help URL included, is no longer found.
            if (Comparer.Equals(Endpoints, args.NewConfiguration.Endpoints))
            {
                return;
            }

            Endpoints = args.NewConfiguration.Endpoints;
        }
        #endregion
    }
}
