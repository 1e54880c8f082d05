/*
 * Carries a provision's start and end points, pipe handles, pipe IFC GUIDs and xref file in a form
 * Json.NET can write. The serializer ignores the Point3d properties, which instead read and write
 * the six coordinate doubles, so the points are stored as separate X, Y and Z values.
 */
using Autodesk.AutoCAD.Geometry;

using Newtonsoft.Json;

using System.Collections.Generic;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public class ProvisionData
    {
        #region Public

        [JsonIgnore]
        public Point3d StartPoint
        {
            // Each read builds a new Point3d from the stored coordinates, and each write splits
            // the given point into them.
            get { return new Point3d(StartPointX, StartPointY, StartPointZ); }
            set
            {
                StartPointX = value.X;
                StartPointY = value.Y;
                StartPointZ = value.Z;
            }
        }

        [JsonIgnore]
        public Point3d EndPoint
        {
            get { return new Point3d(EndPointX, EndPointY, EndPointZ); }
            set
            {
                EndPointX = value.X;
                EndPointY = value.Y;
                EndPointZ = value.Z;
            }
        }

        [JsonProperty]
        public double StartPointX { get; set; }

        [JsonProperty]
        public double StartPointY { get; set; }

        [JsonProperty]
        public double StartPointZ { get; set; }

        [JsonProperty]
        public double EndPointX { get; set; }

        [JsonProperty]
        public double EndPointY { get; set; }

        [JsonProperty]
        public double EndPointZ { get; set; }

        /// <summary>
        /// Both lists are null unless assigned or present in the JSON.
        /// </summary>
        [JsonProperty]
        public List<string> PipeHandles { get; set; }

        [JsonProperty]
        public List<string> PipeIfcGuids { get; set; }

        [JsonProperty]
        public string XrefFile { get; set; }

        #endregion Public
    }
}
