/*
 * Duct stub defaults: series id -1, which CreateDuctStubs treats as disabled, and an empty size
 * list.
 */
using System.Collections.Generic;

namespace DalneNex.Connect.AutoCAD
{
    public class AutoCADDuctSettings
    {
        public AutoCADDuctSettings()
        {
            DuctSeriesId = -1;
            DuctSizeList = new List<uint>();
        }

        public int DuctSeriesId { get; set; }

        public List<uint> DuctSizeList { get; set; }
    }
}
