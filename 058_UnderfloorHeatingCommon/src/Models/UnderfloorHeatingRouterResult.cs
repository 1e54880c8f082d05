using System.Collections.Generic;
using System.Linq;
using SyveRia.Extensions;

namespace UnderfloorHeating.Common.Models
{
    /// <summary>
    /// The ranked solutions of one room routing and the one selected for display.
    /// </summary>
    public class UnderfloorHeatingRouterResult
    {
        private static readonly UnderfloorHeatingSolution NoSolution = new UnderfloorHeatingSolution(null);

        public List<UnderfloorHeatingSolution> Solutions { get; set; } = new List<UnderfloorHeatingSolution>();

        public TravelingSalesManGrid2D Grid { get; set; }

        public long TotalTimeMs { get; set; }

        public int SelectedSolutionIndex { get; set; }

        /// <summary>
        /// The selected solution; an empty one when there is none, so it is never null.
        /// </summary>
        public UnderfloorHeatingSolution ActiveSolution =>
            Solutions != null && SelectedSolutionIndex >= 0 && SelectedSolutionIndex < Solutions.Count
                ? Solutions[SelectedSolutionIndex]
                : NoSolution;

        public bool IsOk => Solutions?.Any() == true;
    }
}
