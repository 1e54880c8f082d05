/*
 * Turns JSON text, given directly or read from a file, into Ufh2DEnvParameters. A file path goes
 * through ReadParametersFromContent to the static ReadEnvironmentParameters, which parses the text
 * and then numbers the obstacles. Blank input, a missing file or any read or parse error gives
 * null instead of an exception.
 */
using System;
using System.IO;
using System.Linq;
using SyveRia.Enums;
using SyveRia.Models.Geometry;
using Newtonsoft.Json;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Helpers;
using Ufh2DEnvParameters = UnderfloorHeating.Common.Models.Ufh2DEnvParameters;

namespace UnderfloorHeating.BL.Services
{
    public class ViewerParameterReader : IViewerParameterReader
    {
        public ViewerParameterReader() { }

        public Ufh2DEnvParameters ReadParametersFromFile(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath)) { return null; }
            Ufh2DEnvParameters parameters = null;
            if (File.Exists(filePath))
            {
                // Read failures and exceptions from parsing are swallowed here, leaving parameters
                // null.
                try
                {
                    String fileContents = File.ReadAllText(filePath);
                    parameters = ReadParametersFromContent(fileContents);
                }
                catch (Exception)
                {
                }

            }
            return parameters;
        }

        public Ufh2DEnvParameters ReadParametersFromContent(string _content)
        {
            if (string.IsNullOrWhiteSpace(_content)) { return null; }

            return ReadEnvironmentParameters(_content);
        }

        public static Ufh2DEnvParameters ReadEnvironmentParameters(string env_contents, bool flag_debug_show = false)
        {
            Ufh2DEnvParameters environmentParams = null;
            try
            {
                if (flag_debug_show)
                {
                    // Prints at most the first 100 characters, so a long input shows only its
                    // start.
                    Console.WriteLine("Recieved: " + env_contents.Substring(0, Math.Min(100, env_contents.Length)) + "...");
                }
                // Convert JSON string to object
                environmentParams = JsonConvert.DeserializeObject<Ufh2DEnvParameters>(env_contents, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, Converters = { new Polygon2DJsonConverter() } });

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error converting params from provided contents, error " + ex.Message);
            }
     

            // Sets each obstacle's ArrayID to its list index, replacing any value from the JSON,
            // e.g. the third obstacle gets 2; skipped when parsing failed or Obstacles is absent.
            if (environmentParams?.Obstacles != null)
            {
                for (int i = 0; i < environmentParams.Obstacles.Count; i++)
                {
                    environmentParams.Obstacles[i].ArrayID = i;
                }
            }

            return environmentParams;
        }

        
    }
}
