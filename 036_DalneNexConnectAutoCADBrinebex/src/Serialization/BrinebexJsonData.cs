/*
 * Compact payload built by ProvisionSerializer: hull identifier, rounded side vector and
 * material-plus-size part codes.
 */
using System.Collections.Generic;
using DalneNex.Connect.AutoCAD.Brinebex.Model;

namespace DalneNex.Connect.AutoCAD.Brinebex.Serialization
{
    public class BrinebexJsonData
    {
        public string Hull { get; set; }

        public SideVector Direction { get; set; }

        public List<string> Parts { get; set; }
    }
}
