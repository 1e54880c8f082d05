/*
 * Holds the settings for a grid-based pipe route search and keeps a cached routing grid in step
 * with them. Most properties write through to a RoutingParameters, UserParameters or
 * Ufh2DEnvParameters object and raise PropertyChanged. Properties that change geometry or grid
 * contents set RequiresGridRegen, and that calls OnGridRegenRequired to rebuild the grid right
 * away once a grid builder has been set. A successful rebuild snaps the route start and entering
 * points to the grid, stores the grid, which clears the flag, recomputes the uncovered-cell limit
 * and raises GridRegenerated. Room area, free area, cell area and the coverage text are computed
 * each time they are read, from the current room, grid and pipe spacing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ClipperLib;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using UnderfloorHeating.Common.Enums;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models.Grid;

namespace UnderfloorHeating.Common.Models
{
    public class BranchAndBoundRouteParameters : INotifyPropertyChanged
    {
        #region Constructors and Initialization

        public BranchAndBoundRouteParameters()
        {
        }

        /// <summary>
        /// Assigns the field directly, so no PropertyChanged is raised and no rebuild is attempted.
        /// Without this constructor a fresh default UserParameters is used.
        /// </summary>
        public BranchAndBoundRouteParameters(UserParameters up) : this()
        {
            _userParameters = up;
        }

        /// <summary>
        /// Reads a vertex of the active room by index. An index outside AreaPoints throws, and so
        /// does a null ActiveRoom.
        /// </summary>
        public Point2D GetRoomPoint(int roomPointID)
        {
            return new Point2D(Ufh2DEnvParameters.ActiveRoom.AreaPoints[roomPointID].X,
                                         Ufh2DEnvParameters.ActiveRoom.AreaPoints[roomPointID].Y);
        }

        /// <summary>
        /// Linear nearest-vertex search over the active room's outline. It returns -1 when the room
        /// has no points. The strict comparison keeps the earlier index on ties. Example: vertices
        /// (0,0) and (10,0) with query (6,0) give distances 6 and 4, so the result is 1.
        /// </summary>
        public int GetRoomPointID(Point2D roomPoint)
        {
            var res = -1;
            // Starts from a huge sentinel so that the first finite distance always replaces it.
            double minDist = float.MaxValue;
            for (var i = 0; i < Ufh2DEnvParameters.ActiveRoom.AreaPoints.Length; i++)
            {
                var dist = roomPoint.DistanceTo(new Point2D(Ufh2DEnvParameters.ActiveRoom.AreaPoints[i].X, Ufh2DEnvParameters.ActiveRoom.AreaPoints[i].Y));
                if (dist < minDist)
                {
                    minDist = dist;
                    res = i;
                }
            }

            return res;
        }
        public bool FlagUseExperimentalVersion
        {
            get;
            set;
        } = true;

        /// <summary>
        /// Starts true, so the first non-null grid builder, or the first geometry change after it,
        /// builds a grid.
        /// </summary>
        private bool _requiresGridRegen = true;
        private Ufh2DEnvParameters _ufh2DEnvParameters = new Ufh2DEnvParameters();
        private string _pathFollowCellPreferenceName;
        private TravelingSalesManGrid2D _grid;
        private RoutingParameters routingControlParams = new RoutingParameters();
        private UserParameters _userParameters = new UserParameters();
        public bool UseDecimalCoverageAccuracy { get; set; } = true;
        private int _maxNotCoveredCount;
        private double _maxEmptyAreaPercentage;
        private double _leftTurnCost;
        private double _rightTurnCost;
        private RouterSetting _routerSetting = RouterSetting.WholeRouteML;
        /// <summary>
        /// Both post-process flags are on by default, combined as a bit set.
        /// </summary>
        private RoutePostProcessOperations _postProcessOperations = RoutePostProcessOperations.ZigZagRemoval | RoutePostProcessOperations.NextToWallStretching;

        private bool _ignoreFailedResults = true;
        private ITravelingSalesManGridBuilder _gridBuilder;
        private bool _pathFollowAfterOneRound;

        /// <summary>
        /// Assigning a non-null builder immediately tries a build. Because _requiresGridRegen
        /// starts true, this normally produces the first grid. Assigning null leaves the current
        /// grid in place.
        /// </summary>
        private ITravelingSalesManGridBuilder GridBuilder
        {
            get => _gridBuilder;
            set
            {
                _gridBuilder = value;
                OnPropertyChanged();
                if (value != null)
                {
                    OnGridRegenRequired();
                }
            }
        }

        /// <summary>
        /// Replacing this object neither sets RequiresGridRegen nor rebuilds the grid. The wrapper
        /// properties below then read and write the new instance.
        /// </summary>
        public RoutingParameters RoutingControlParams
        {
            get => routingControlParams;
            set
            {
                routingControlParams = value;
                OnPropertyChanged();
            }

        }

        /// <summary>
        /// Raises no notification under its own name. The change is announced through
        /// PathFollowCellPreferenceName, which is set from the enum's string form.
        /// </summary>
        public PathFollowCellPreference PathFollowCellPreference
        {
            get => routingControlParams.PathFollowCellPreference;
            set
            {
                routingControlParams.PathFollowCellPreference = value;
                PathFollowCellPreferenceName = value.ToString();
            }
        }

        public int MinCellsBeforeTurning
        {
            get => routingControlParams.MinCellsBeforeTurning;
            set
            {
                routingControlParams.MinCellsBeforeTurning = value;
                OnPropertyChanged();
            }
        }

        public int PathNeighborCellValue
        {
            get => routingControlParams.PathNeighborCellValue;
            set
            {
                routingControlParams.PathNeighborCellValue = value;
                OnPropertyChanged();
            }
        }

        public bool PreferForwardNeighbor
        {
            get => routingControlParams.PreferForwardNeighbor;
            set
            {
                routingControlParams.PreferForwardNeighbor = value;
                OnPropertyChanged();
            }
        }

        public int PreferForwardValue
        {
            get => routingControlParams.PreferForwardValue;
            set
            {
                routingControlParams.PreferForwardValue = value;
                OnPropertyChanged();
            }
        }

        public int ObstacleNeighborCellValue
        {
            get => routingControlParams.ObstacleNeighborCellValue;
            set
            {
                routingControlParams.ObstacleNeighborCellValue = value;
                OnPropertyChanged();
            }
        }
        public int WallCellValue
        {
            get => routingControlParams.WallCellValue;
            set
            {
                routingControlParams.WallCellValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike the cost values above, which only notify, this setter and the two after it also
        /// mark the grid for rebuild. They notify first, so listeners see the new value before the
        /// rebuild runs.
        /// </summary>
        public int ExternalWallCellValue
        {
            get => routingControlParams.ExternalWallCellValue;
            set
            {
                routingControlParams.ExternalWallCellValue = value;
                OnPropertyChanged();
                RequiresGridRegen = true;
            }
        }

        public float MinCoveragePercentage
        {
            get => routingControlParams.MinCoveragePercentage;
            set
            {
                routingControlParams.MinCoveragePercentage = value;
                OnPropertyChanged();
                RequiresGridRegen = true;
            }
        }

        public int MaxNumCellVisit
        {
            get => routingControlParams.MaxNumCellVisit;
            set
            {
                routingControlParams.MaxNumCellVisit = value;
                OnPropertyChanged();
                RequiresGridRegen = true;
            }
        }

        /// <summary>
        /// Swapping the whole UserParameters object does not mark the grid for rebuild, even though
        /// the builder is given these parameters.
        /// </summary>
        public UserParameters UserParameters
        {
            get => _userParameters;
            set
            {
                _userParameters = value;
                OnPropertyChanged();
            }
        }

        public int MaxTimeMs
        {
            get => _userParameters.MaxSearchTimeMS;
            set
            {
                _userParameters.MaxSearchTimeMS = value;
                OnPropertyChanged();
            }
        }

        public int UserTimeOutMs
        {
            get => _userParameters.MaxTimeOutMS;
            set
            {
                _userParameters.MaxTimeOutMS = value;
                OnPropertyChanged();
            }
        }

        public double DistanceFromWall
        {
            get => _userParameters.DistanceFromWall;
            set
            {
                _userParameters.DistanceFromWall = value;
                RequiresGridRegen = true;
                OnPropertyChanged();
            }
        }

        public double PipeDistance
        {
            get => _userParameters.PipeDistance;
            set
            {
                _userParameters.PipeDistance = value;
                RequiresGridRegen = true;
                OnPropertyChanged();
            }
        }
        public RoutingPattern RoutingMethod
        {
            get => _userParameters.TargetRoutingPattern;
            set
            {
                _userParameters.TargetRoutingPattern = value;
                OnPropertyChanged();
                RequiresGridRegen = true;
            }
        }


        /// <summary>
        /// The wrapper properties below all read through this object. Replacing it raises nothing
        /// and does not mark the grid for rebuild.
        /// </summary>
        public Ufh2DEnvParameters Ufh2DEnvParameters
        {
            get => _ufh2DEnvParameters;
            set => _ufh2DEnvParameters = value;
        }


        /// <summary>
        /// Marks the grid for rebuild but raises no PropertyChanged for Room. Obstacles behaves the
        /// same way.
        /// </summary>
        public AutoRouterRoom Room
        {
            get => _ufh2DEnvParameters.ActiveRoom;
            set
            {
                _ufh2DEnvParameters.ActiveRoom = value;
                RequiresGridRegen = true;
            }
        }

        public List<ExternalWall> ExternalWalls
        {
            get => _ufh2DEnvParameters.ExternalWalls;
            set
            {
                _ufh2DEnvParameters.ExternalWalls = value;
                RequiresGridRegen = true;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// After a rebuild the stored start point is replaced by the absolute position of the
        /// grid's start cell. A value read back can therefore differ from the value assigned.
        /// </summary>
        public Point2D StartPoint
        {
            get => _ufh2DEnvParameters.RouteStartPoint;
            set
            {
                _ufh2DEnvParameters.RouteStartPoint = value;
                RequiresGridRegen = true;
                OnPropertyChanged();
            }
        }
        public Point2D EnteringPoint
        {
            get => _ufh2DEnvParameters.RouteEnteringPoint;
            set
            {
                _ufh2DEnvParameters.RouteEnteringPoint = value;
                RequiresGridRegen = true;
                OnPropertyChanged();

            }
        }

        public List<Obstacle> Obstacles
        {
            get => _ufh2DEnvParameters.Obstacles;
            set
            {
                _ufh2DEnvParameters.Obstacles = value;
                RequiresGridRegen = true;
            }
        }

        public Int2 NeighborCell { get; set; }

        public bool IgnoreFailedResults
        {
            get => _ignoreFailedResults;
            set
            {
                _ignoreFailedResults = value;
                OnPropertyChanged();
            }
        }

        public void SetGridBuilder(ITravelingSalesManGridBuilder gridBuilder)
        {
            GridBuilder = gridBuilder;
        }

        /// <summary>
        /// Setting true calls OnGridRegenerated's trigger, OnGridRegenRequired, synchronously, so
        /// each geometry setter can rebuild the grid inside the assignment. Setting false only
        /// notifies. If the build throws InvalidGridException, the flag stays true.
        /// </summary>
        public bool RequiresGridRegen
        {
            get => _requiresGridRegen;
            set
            {
                _requiresGridRegen = value;
                OnPropertyChanged();
                if (value)
                {
                    OnGridRegenRequired();
                }
            }
        }


        /// <summary>
        /// Only strings that Enum.TryParse accepts for PathFollowCellPreference are stored. Any
        /// other string is dropped without a notification.
        /// </summary>
        public string PathFollowCellPreferenceName
        {
            get => _pathFollowCellPreferenceName;
            set
            {
                if (Enum.TryParse(value, out PathFollowCellPreference _))
                {
                    _pathFollowCellPreferenceName = value;
                    OnPropertyChanged();
                }
            }
        }


        public double RoomArea
        {
            get
            {
                // Coordinates are truncated to long for Clipper's polygon area. The sign depends
                // on vertex order, so Math.Abs is applied. The result is divided by 1,000,000, the
                // square of the /1000 used for PipeDistance. Example: a 4000 by 5000 rectangle
                // gives 20. A null or empty room gives 0.
                return Math.Abs(Room?.AreaPoints?.Any() == true ? Clipper.Area(Room.AreaPoints.Select(pt => new IntPoint((long)pt.X, (long)pt.Y)).ToList()) / 1000000.0 : 0.0);
            }
        }

        /// <summary>
        /// Storing a grid clears the rebuild flag. Notification goes out only for GridSize, not for
        /// Grid.
        /// </summary>
        public TravelingSalesManGrid2D Grid
        {
            get => _grid;
            set
            {
                _grid = value;
                RequiresGridRegen = false;
                OnPropertyChanged(nameof(GridSize));
            }
        }

        public AreaGrid2D AreaGrid2D { get; set; }

        public bool PathFollowAfterOneRound
        {
            get => _pathFollowAfterOneRound;
            set
            {
                _pathFollowAfterOneRound = value;
                OnPropertyChanged();
            }
        }
        public RoutePostProcessOperations PostProcessOperations
        {
            get => _postProcessOperations;
            set
            {
                _postProcessOperations = value;
                OnPropertyChanged();
            }
        }

        public RouterSetting RouterSetting
        {
            get => _routerSetting;
            set
            {
                _routerSetting = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Also raises RedrawRequired, after any rebuild it triggered. This is the only place in
        /// this class that raises that event.
        /// </summary>
        public bool ThickerPipingNearExternalWall
        {
            get => _userParameters.ThickerPipingNearExternalWall;
            set
            {
                _userParameters.ThickerPipingNearExternalWall = value;
                RequiresGridRegen = true;
                OnPropertyChanged();
                OnRedrawRequired();
            }
        }

        public int ColdAreaDistance
        {
            get => (int)UserParameters.ColdAreaDistance;
            set
            {
                UserParameters.ColdAreaDistance = value;
                RequiresGridRegen = true;
                OnPropertyChanged();
            }
        }

        public int ThickerPipeDistance
        {
            get => (int)UserParameters.ThickerPipeDistance;
            set
            {
                UserParameters.ThickerPipeDistance = value;
                RequiresGridRegen = true;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Example: a 50 by 40 grid gives "50x40 (2000 cells)".
        /// </summary>
        public string GridSize => Grid == null ? "?" : $"{Grid.Width}x{Grid.Height} ({Grid.Width * Grid.Height} cells)";
        /// <summary>
        /// All three conditions must hold. A null ExternalWalls list counts as having no walls.
        /// </summary>
        public bool ThickerPipingInUse => ThickerPipingNearExternalWall && ColdAreaDistance > 0 && ExternalWalls?.Any() == true;

        /// <summary>
        /// The setter is private. The value changes only through MaxEmptyAreaPercentage, and each
        /// change also refreshes MaxNotCoveredDescription.
        /// </summary>
        public int MaxNotCoveredCount
        {
            get => _maxNotCoveredCount;
            private set
            {
                _maxNotCoveredCount = value;
                OnPropertyChanged();

                OnPropertyChanged(nameof(MaxNotCoveredDescription));
            }
        }


        public double MaxEmptyAreaPercentage
        {
            get => _maxEmptyAreaPercentage;
            set
            {
                // Accepts 0 to 90 through the tolerance-based comparison helpers. Values outside
                // that range are ignored and raise no notification.
                if (value.MeaningfullyGreaterThanOrEqual(0) && value.MeaningfullyLessThanOrEqual(90))
                {
                    _maxEmptyAreaPercentage = value;
                    // Example: 10% of 20 m2 free area with PipeDistance 200 gives 2 m2. One cell
                    // is 0.2 * 0.2 = 0.04 m2, so the count is 50. The cell area here is
                    // OneCellAreaM2, a quarter of that when ThickerPipingInUse is true.
                    var maxNotCoveredArea = value / 100 * TotalRoomFreeAreaM2;
                    var oneCellArea = OneCellAreaM2;
                    // A non-positive allowed area gives a count of 0 rather than dividing.
                    var maxCoveredCount = maxNotCoveredArea.MeaningfullyGreaterThan(0) ? (int)Math.Round(maxNotCoveredArea / oneCellArea) : 0;
                    MaxNotCoveredCount = maxCoveredCount;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The pipe spacing is divided by 1000 and squared. Example: a spacing of 150 gives 0.0225,
        /// or 0.005625 when ThickerPipingInUse is true.
        /// </summary>
        public double OneCellAreaM2 => Math.Pow(PipeDistance / 1000, 2) * (ThickerPipingInUse ? 0.25 : 1);

        /// <summary>
        /// Each obstacle cell of the current grid is subtracted at one cell's area. With no grid
        /// nothing is subtracted. Example: 20 m2 with 25 obstacle cells at 0.04 gives 19.
        /// </summary>
        public double TotalRoomFreeAreaM2 => RoomArea - (Grid?.CellsWithObstacles.Count ?? 0) * OneCellAreaM2;

        public string MaxNotCoveredDescription
        {
            get
            {
                // Shows "?" until a grid exists and while a rebuild is still pending, so a stale
                // count is never displayed.
                if (Grid == null || RequiresGridRegen) return "?";
                var maxNotCoveredArea = MaxNotCoveredCount * OneCellAreaM2;
                // Example: 50 cells at 0.04 m2 against 19 m2 of free area gives "2.0/19.0 m2",
                // with separators that depend on the current culture.
                return $"{maxNotCoveredArea:N1}/{TotalRoomFreeAreaM2:N1} m2";

            }
        }

        public double LeftTurnCost
        {
            get => _leftTurnCost;
            set
            {
                _leftTurnCost = value;
                OnPropertyChanged();
            }
        }

        public double RightTurnCost
        {
            get => _rightTurnCost;
            set
            {
                _rightTurnCost = value;
                OnPropertyChanged();
            }
        }

        public bool StopOnFirstResult { get; set; } = false;
        public delegate void GridRegeneratedHandler();

        /// <summary>
        /// Raised only after a successful rebuild in OnGridRegenRequired. ClearGridRegeneratedEvent
        /// detaches every subscriber at once.
        /// </summary>
        public event GridRegeneratedHandler GridRegenerated;
        public void ClearGridRegeneratedEvent()
        {
            GridRegenerated = null;
        }
        private void OnGridRegenerated()
        {
            GridRegenerated?.Invoke();
        }

        public delegate void RedrawRequiredHandler();

        /// <summary>
        /// ClearRedrawRequiredEvent detaches every subscriber at once.
        /// </summary>
        public event RedrawRequiredHandler RedrawRequired;
        public void ClearRedrawRequiredEvent()
        {
            RedrawRequired = null;
        }
        private void OnRedrawRequired()
        {
            RedrawRequired?.Invoke();
        }

        #endregion

        #region Properties (Route and Room Grid Parameters)
        /// <summary>
        /// Does nothing until a builder is set. It rebuilds only when a rebuild is flagged or no
        /// grid exists yet.
        /// </summary>
        private void OnGridRegenRequired()
        {
            if (GridBuilder != null)
            {
                if (RequiresGridRegen || Grid == null)
                {
                    try
                    {
                        var grdTemp = GridBuilder.BuildGrid(Room, Obstacles, StartPoint, EnteringPoint, ExternalWalls,
                            RoutingControlParams, UserParameters);
                        // The points are written to the backing object, not through StartPoint and
                        // EnteringPoint. Those setters set RequiresGridRegen, which would call
                        // this method again and rebuild without end.
                        _ufh2DEnvParameters.RouteEnteringPoint = grdTemp.EnteringPoint;
                        _ufh2DEnvParameters.RouteStartPoint = grdTemp.GetAbsolutePoint(grdTemp.StartPointCell);
                        // Storing the grid clears the rebuild flag before the count is recomputed.
                        // Without that, MaxNotCoveredDescription would keep returning "?".
                        Grid = grdTemp;
                        // Reassigning the same percentage recomputes MaxNotCoveredCount from the
                        // new grid's obstacle count and cell size.
                        MaxEmptyAreaPercentage = _maxEmptyAreaPercentage;
                        OnGridRegenerated();
                    }
                    catch (InvalidGridException e)
                    {
                        Console.WriteLine(e.Cause);
                        return;
                    }
                }
            }
        }


        public void ClearNotifications()
        {
            // Detaches every PropertyChanged subscriber at once.
            PropertyChanged = null;
        }
        public event PropertyChangedEventHandler PropertyChanged = null;

        /// <summary>
        /// CallerMemberName supplies the calling property's name when no name is passed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion


    }


}
