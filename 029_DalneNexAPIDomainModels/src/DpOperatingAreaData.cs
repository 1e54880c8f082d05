/*
 * Operating area of a process, given as (x, y) point pairs, with a nullable scale type for each
 * axis.
 */
using System;
using System.Collections.Generic;

namespace DalneNex.API.Domain.Models
{
    public class DpOperatingAreaData
    {
        public string ProcessId { get; set; }
        public List<Tuple<double, double>> AreaPoints { get; set; }
        public AxisType? XAxisType { get; set; }
        public AxisType? YAxisType { get; set; }
    }
}
