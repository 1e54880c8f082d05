/*
 * Holds one provision's data: object handle, comment, identifier, name, series, optional distance,
 * thickness, code and pipes. Id, Name and Series start empty and Pipes starts as an empty list,
 * while Series is written to JSON under the name "Serie".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalneNex.Connect.AutoCAD.Brinebex.Model
{
    public class Provision
    {
        public Provision(string handle, string comment)
        {
            Handle = handle;
            Comment = comment;
            Pipes = new List<Pipe>();
        }

        public string Id { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string Handle { get; set; }

        [JsonProperty("Serie")]
        public string Series { get; set; } = string.Empty;

        public int? Distance { get; set; }

        public int Thickness { get; set; }

        public List<Pipe> Pipes { get; set; }

        public string Comment { get; set; }

        public string Code { get; set; }
    }
}
