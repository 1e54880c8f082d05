/*
 * Holds the outcome of a routing run as a bindable object: timings, candidate routes, the selected
 * route, and length and area figures. Setters raise PropertyChanged so a bound view can refresh.
 * Setting GridRoutes converts each grid path to a point path and assigns it through Routes, which
 * resets the selection and notifies ActiveRoute. SelectedRouteIndex ignores out-of-range values,
 * and ActiveRoute falls back to an empty list. TotalTimeMs, IsOk, PathFound and
 * FormattedPathLength are recomputed on each read.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using UnderfloorHeating.Common.Interfaces.Routing;
using UnderfloorHeating.Common.Models.Routing;

namespace UnderfloorHeating.BL.Models
{
    public class BranchAndBoundRouterResult : INotifyPropertyChanged
    {
        private List<IRoute2DPath> _routes = new List<IRoute2DPath>();
        
        private List<GridRoute2DPathWithCost> _gridRoutes = new List<GridRoute2DPathWithCost>();
        
        private long _initTimeMs;
        
        private long _routeTimeMs;
        
        private int _selectedRouteIndex;
        
        private double _pathLength;
        
        private double _coveredAreaM2;
        
        private double _uncoveredAreaPercentage;
        
        
        public long InitTimeMs 
        { 
            get => _initTimeMs;
            set 
            { 
                _initTimeMs = value; 
                // Each timing setter also notifies TotalTimeMs, because that sum has no setter to
                // raise its own change.
                OnPropertyChanged(nameof(InitTimeMs));
                OnPropertyChanged(nameof(TotalTimeMs));
            }
        }
        
        public long RouteTimeMs 
        { 
            get => _routeTimeMs;
            set 
            { 
                _routeTimeMs = value; 
                OnPropertyChanged(nameof(RouteTimeMs));
                OnPropertyChanged(nameof(TotalTimeMs));
            }
        }
        
        public double TotalTimeMs => InitTimeMs + RouteTimeMs;
        
        public List<IRoute2DPath> Routes 
        { 
            get => _routes;
            set 
            { 
                _routes = value; 
                // This reset goes through the range check against the new list, so an empty list
                // leaves the old index stored; ActiveRoute's own bounds check then yields an empty
                // path.
                SelectedRouteIndex = 0;
                OnPropertyChanged(nameof(Routes));
                OnPropertyChanged(nameof(ActiveRoute));
            }
        }
        
        public List<GridRoute2DPathWithCost> GridRoutes
        {
            get => _gridRoutes;
            set
            {
                _gridRoutes = value;
                // Each cell contributes its Point.Value in path order, and each route keeps its
                // grid cost. Assigning through Routes rather than _routes triggers the selection
                // reset and notifications, though no change is raised for GridRoutes itself.
                Routes = _gridRoutes
                    .Select(_r => (IRoute2DPath)new Route2DPath(
                        _r.Cost,
                        _r.GridPath.Select(_cell => _cell.Point.Value).ToList()))
                    .ToList();
            }
        }
        
        public Dictionary<Int2, int>? NeighborCells { get; set; }
        
        public int SelectedRouteIndex 
        { 
            get => _selectedRouteIndex;
            set 
            { 
                // Negative or too-large values are dropped silently with no notification; with two
                // routes, setting 2 keeps the current selection.
                if (value >= 0 && value < (Routes?.Count ?? 0))
                {
                    _selectedRouteIndex = value; 
                    OnPropertyChanged(nameof(SelectedRouteIndex));
                    OnPropertyChanged(nameof(ActiveRoute));
                }
            }
        }
        
        /// <summary>
        /// Returns a new empty list when there are no routes or the stored index is out of range.
        /// </summary>
        public List<Point2D> ActiveRoute => Routes != null && Routes.Any() && SelectedRouteIndex >= 0 && SelectedRouteIndex < Routes.Count 
            ? Routes.ElementAt(SelectedRouteIndex).Path 
            : new List<Point2D>();
        
        public TravelingSalesManGrid2D? Grid { get; set; }
        
        /// <summary>
        /// True only when at least one route has a non-empty path; null Routes, or routes whose
        /// paths are null or empty, give false.
        /// </summary>
        public bool IsOk => Routes?.Any(r => r.Path?.Any() == true) == true;

        public string PathFound => IsOk ? "Yes" : "No";
        
        public double PathLength 
        { 
            get => _pathLength;
            set 
            { 
                _pathLength = value; 
                OnPropertyChanged(nameof(PathLength));
            }
        }
        
        /// <summary>
        /// Below 1000 the value is shown whole in mm, otherwise divided by 1000 with one decimal:
        /// 2500 gives "2.5 m", while 999.6 rounds to "1,000 mm" under N0 in an English culture.
        /// </summary>
        public string FormattedPathLength => PathLength < 1000 
            ? $"{PathLength:N0} mm" 
            : $"{PathLength / 1000.0:N1} m";

        public double CoveredAreaM2
        {
            get => _coveredAreaM2;
            set
            {
                _coveredAreaM2 = value;
                OnPropertyChanged(nameof(CoveredAreaM2));
            }
        }

        public double UncoveredAreaPercentage
        {
            get => _uncoveredAreaPercentage;
            set
            {
                _uncoveredAreaPercentage = value;
                OnPropertyChanged(nameof(UncoveredAreaPercentage));
            }
        }
        
        public MethodInvocationSummary MethodInvocationSummary { get; set; }
        
        public event PropertyChangedEventHandler? PropertyChanged;
        
        /// <summary>
        /// The setters pass names explicitly, which is needed when notifying another property such
        /// as TotalTimeMs or ActiveRoute.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
