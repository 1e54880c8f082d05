/*
 * Serializes Ufh2DEnvParameters to JSON, ignoring reference loops, and can write that text to a
 * file, replacing any existing contents.
 */
using System.IO;
using SyveRia.Enums;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using Newtonsoft.Json;
using UnderfloorHeating.BL.Interfaces;
using Ufh2DEnvParameters = UnderfloorHeating.Common.Models.Ufh2DEnvParameters;

namespace UnderfloorHeating.BL.Services
{
    public class ViewerParameterWriter : IViewerParameterWriter
    {
        public string ToJson(Ufh2DEnvParameters parameters)
        {
            // Only the default converters are used here, while the reader registers
            // Polygon2DJsonConverter when parsing.
            return JsonConvert.SerializeObject(parameters, new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            });
        }

        public void SaveToFile(Ufh2DEnvParameters parameters, string fileName)
        {
            // The JSON is built before the file is opened, so a serialization error leaves an
            // existing file untouched.
            string jsonContents = ToJson(parameters);
            using (StreamWriter sw = new StreamWriter(fileName, false)) // false = overwrite
            {
                sw.Write(jsonContents);
            }
        }
    };
}
