/*
 * A request describing a provision selection: distance, thickness, series, chosen id, comment,
 * side vector and the pipes. It is serialized with Json.NET.
 */
using DalneNex.Connect.AutoCAD.Brinebex.Model;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public class ProvisionRequest
    {
        public int Distance { get; set; }
        public int Thickness { get; set; }
        /// <summary>
        /// Written and read under the JSON name "Serie", not "Series".
        /// </summary>
        [JsonProperty("Serie")]
        public string Series { get; set; }
        public string SelectedProvisionId { get; set; }
        public string Comment { get; set; }
        public string SideVector { get; set; }
        public List<Pipe> Pipes { get; set; } = new List<Pipe>();
    }
}
