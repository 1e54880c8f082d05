/*
 * Wraps a list of RoutingParameters and adds no further logic.
 */
using System.Collections.Generic;
using SyveRia.Models;

namespace UnderfloorHeating.BL.Models
{
    public class RoutingSettings
    {
        public List<RoutingParameters> RoutingParameters { get; set; }
    }
}
