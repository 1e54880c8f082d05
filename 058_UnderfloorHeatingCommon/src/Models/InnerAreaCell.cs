/*
 * Pairs one main grid cell with a list of further cells.
 */
using SyveRia.Models.Geometry;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UnderfloorHeating.Common.Models
{
    public class InnerAreaCell
    {
        public Int2 MainCell { get; set; }

        public List<Int2> OtherCells { get; set; }
    }
}
