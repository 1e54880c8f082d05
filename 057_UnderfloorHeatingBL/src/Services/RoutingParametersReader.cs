using System.Collections.Generic;
using System.IO;
using System;
using Newtonsoft.Json;
using SyveRia.Models;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;

namespace UnderfloorHeating.BL.Services
{
    /// <summary>
    /// Reads the locally stored routing parameter sets: RoutingSettings.json in the program folder.
    /// </summary>
    public class RoutingParametersReader : IRoutingParametersReader
    {
        public const string SettingsFileName = "RoutingSettings.json";

        /// <summary>
        /// An empty list when the file is missing.
        /// </summary>
        public List<RoutingParameters> ReadParameters()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName);
            if (!File.Exists(path)) return new List<RoutingParameters>();
            var settings = JsonConvert.DeserializeObject<RoutingSettings>(File.ReadAllText(path));
            return settings?.RoutingParameters ?? new List<RoutingParameters>();
        }
    }
}
