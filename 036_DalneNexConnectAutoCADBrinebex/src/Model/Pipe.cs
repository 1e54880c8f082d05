/*
 * Describes one selected pipe: its drawing handle and IFC GUID for linking back to the part, plus
 * its size, material and end points, which Json.NET writes under lower-case names.
 */
using Autodesk.AutoCAD.Geometry;
using Newtonsoft.Json;

namespace DalneNex.Connect.AutoCAD.Brinebex.Model
{
    public class Pipe
    {
        /// <summary>
        /// Json.NET builds deserialized pipes through this constructor; because Handle and IfcGuid
        /// are ignored by JSON, they stay null after deserialization.
        /// </summary>
        [JsonConstructor]
        public Pipe(int size, string material)
        {
            Size = size;
            Material = material;
        }

        public Pipe(string handle, string ifcGuid)
        {
            Handle = handle;
            IfcGuid = ifcGuid;
        }

        public Pipe(string handle, string ifcGuid, int size, string material, Point3d startPoint, Point3d endPoint)
        {
            Handle = handle;
            IfcGuid = ifcGuid;
            Size = size;
            Material = material;
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        [JsonIgnore]
        public string Handle { get; set; }

        [JsonIgnore]
        public string IfcGuid { get; set; }

        [JsonProperty("size")]
        public int Size { get; set; }

        [JsonProperty("material")]
        public string Material { get; set; }

        [JsonProperty("startPoint")]
        public Point3d StartPoint { get; set; }

        [JsonProperty("endPoint")]
        public Point3d EndPoint { get; set; }
    }
}
