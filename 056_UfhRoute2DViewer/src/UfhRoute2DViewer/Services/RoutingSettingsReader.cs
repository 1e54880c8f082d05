using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UfhRoute2DViewer.Interfaces;
using UnderfloorHeating.UI.ViewModels;

namespace UfhRoute2DViewer.Services
{
    public class RoutingSettingsReader : IRoutingSettingsReader
    {
        private string GetSettingsFileName()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "settings.json");
        }

        public RoutingSettingsVm ReadSettings(string file_address)
        {
            // A null path falls back to settings.json beside the executable.
            file_address = file_address ?? GetSettingsFileName();

            var result = new RoutingSettingsVm();
            // Any missing, unreadable or malformed file yields default settings instead of an
            // exception.
            if (File.Exists(file_address))
            {
                try
                {
                    var content = File.ReadAllText(file_address);
                    var obj = JsonConvert.DeserializeObject<RoutingSettingsVm>(content, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
                    result = obj;
                    // SetNames is rebuilt from the distinct parameter set names after loading, so
                    // it reflects the file's ParameterSets; with no sets it becomes an empty list.
                    obj.SetNames = obj.ParameterSets?.Select(s => s.SampledParams.Name).Distinct().ToList() ?? new System.Collections.Generic.List<string>();
                }
                catch (Exception)
                {

                }
            }

            return result;
        }
    }
}
