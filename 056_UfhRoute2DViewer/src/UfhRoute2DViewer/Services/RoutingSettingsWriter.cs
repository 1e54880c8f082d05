/*
 * Saves routing settings as JSON text and replaces any file already at that path.
 */
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using UfhRoute2DViewer.Interfaces;
using UnderfloorHeating.UI.ViewModels;

namespace UfhRoute2DViewer.Services
{
    public class RoutingSettingsWriter : IRoutingSettingsWriter
    {
        public void WriteSettings(RoutingSettingsVm settings, string file_name)
        {
            // A null name falls back to settings.json in the folder of the executing assembly.
            file_name = file_name ?? Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "settings.json");
            // Ignore skips properties that would loop back to an object already being written,
            // where Json.NET would otherwise throw.
            var json = JsonConvert.SerializeObject(settings, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });

            using (StreamWriter file = new StreamWriter(file_name, false))
            {
                file.Write(json);
                file.Flush();
                file.Close();
            }
        }
    }
}
