/*
 * Turns a Provision and its side vector into single-line JSON: the provision Id becomes Hull, each
 * vector component is rounded to two decimals, and each pipe becomes a material-and-size code.
 */
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using DalneNex.Connect.AutoCAD.Brinebex.Model;
using Newtonsoft.Json;

namespace DalneNex.Connect.AutoCAD.Brinebex.Serialization
{
    public class ProvisionSerializer
    {
        public const int ChunkSize = 61;

        public string Serialize(Provision provision, Vector3d sideVector)
        {
            // Rounding keeps the output short, for example 0.70710 becomes 0.71.
            double x = System.Math.Round(sideVector.X, 2);
            double y = System.Math.Round(sideVector.Y, 2);
            double z = System.Math.Round(sideVector.Z, 2);
            var data = new BrinebexJsonData
            {
                Hull = provision.Id,
                Direction = new SideVector(x, y, z),
                Parts = provision.Pipes.Select(p => $"{p.Material}{p.Size}").ToList(),
            };

            return JsonConvert.SerializeObject(data, Formatting.None);
        }
    }
}
