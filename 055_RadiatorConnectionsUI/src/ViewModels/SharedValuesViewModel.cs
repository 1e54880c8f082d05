using RadiatorConnections.UI.Enums;
using RadiatorConnections.UI.Models.EventArgs;
using RadiatorConnections.UI.Properties;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using MathNet.Spatial.Euclidean;
using SyveRia.Models.Geometry;

namespace RadiatorConnections.UI.ViewModels
{
    /// <summary>
    /// ViewModel shared among the ViewModels.
    /// </summary>
    public class SharedValuesViewModel : INotifyPropertyChanged
    {
        private ListCollectionView _roomOrderWeights;
        private ListCollectionView _roomCosts;
        /// <summary>
        /// Routing defaults: walls preferred, radiator bias on, and a wall factor of 1.0.
        /// </summary>
        private bool _preferWalls = true;
        private bool _radiatorBias = true;
        private double _preferWallsFactor = 1.0;
        private Visibility _DeveloperControlsVisibility;
        private Visibility _UserControlsVisibility;
        /// <summary>
        /// Starts as false rather than null.
        /// </summary>
        private bool? _Found = false;
        private string _foundText = "";
        private bool _isFinding;
        private bool _showCellCost;
        private bool _showHeatmap;
        private bool _invertOrder;
        private double _totalTimeMs;
        private bool _addGuideLinesUnderRadiators;
        private bool _pickingRadiatorOrdering;
        private string _pickingRadiatorInstructionMessage = "Start ordering";
        private string _radiatorOrderDescription;
        private bool _routeConnectionPipes;
        /// <summary>
        /// Shows the return route option when true.
        /// </summary>
        public bool ShowReturnRouteOption { get; set; } = true;
        private bool _showOrder;

        /// <summary>
        /// Starts true, so the same system direction is selected by default.
        /// </summary>
        private bool _isSameSystemDirection = true;
        /// <summary>
        /// Main ViewModel
        /// </summary>
        public MainViewModel MainViewModel { get; set; }

        /// <summary>
        /// Main view of the view model.
        /// </summary>
        public MainWindow MainView { get; set; }

        /// <summary>
        /// Cursor real position as string.
        /// </summary>
        public string CursorRealPositionString => $"{CursorRealPosition.X}, {CursorRealPosition.Y}";

        /// <summary>
        /// Cursor index as string.
        /// </summary>
        public string CursorIndexString => CursorIndex == null ? Resources.LabelUndefined : $"{CursorIndex.X}, {CursorIndex.Y}";

        /// <summary>
        /// Cursor real position
        /// </summary>
        public MathNet.Spatial.Euclidean.Point3D CursorRealPosition { get; set; } = new MathNet.Spatial.Euclidean.Point3D(0, 0, 0);

        /// <summary>
        /// Cursor geometry index.
        /// </summary>
        public Int2 CursorIndex { get; set; } = new Int2(0, 0);

        #region Sectors

        /// <summary>
        /// Indexed as [X, Y] with CursorIndex, so dimension 0 runs along X and dimension 1 along Y.
        /// Setting it raises no notice, so Cost and the labels built from it refresh only on a
        /// later notice or RefreshUI.
        /// </summary>
        public float[,] CellCostValues { get; set; }

        /// <summary>
        /// Cost of the selected sector.
        /// </summary>
        public float? Cost
        {
            get
            {
                // Returns null rather than throwing when no grid is loaded, the cursor index is
                // unset, or the index falls outside the grid on either axis. CostString then shows
                // the undefined label. The null checks must stay ahead of the GetLength calls.
                if (CursorIndex == null ||
                    CellCostValues == null ||
                    CursorIndex.X < 0 ||
                    CursorIndex.Y < 0 ||
                    CursorIndex.X >= CellCostValues.GetLength(0) ||
                    CursorIndex.Y >= CellCostValues.GetLength(1))
                {
                    return null;
                }

                return CellCostValues[CursorIndex.X, CursorIndex.Y];
            }
        }

        /// <summary>
        /// Cost of sector as string.
        /// </summary>
        public string
            CostString =>
            Cost == null
                ? Resources.LabelUndefined
                : $"{Cost.Value}";

        #endregion Sectors

        /// <summary>
        /// Real string.
        /// </summary>
        private string LabelReal => Resources.LabelReal + ":";

        /// <summary>
        /// Index string.
        /// </summary>
        private string LabelIndex => Resources.LabelIndex + ":";

        /// <summary>
        /// Cost string.
        /// </summary>
        private string LabelCost => Resources.LabelCost + ":";

        /// <summary>
        /// Coordinate indication label for UI.
        /// </summary>
        public string CoordinateLabel
        {
            get
            {
                // Built fresh on every read from the cursor values, which are plain
                // auto-properties without notices. The binding shows a new position only after a
                // notice for this name or RefreshUI. The cost part is appended only while
                // ShowCellCost is true.
                return LabelReal + " (" + CursorRealPositionString + "),   " +
                       LabelIndex + " (" + CursorIndexString + ")" +
                       (ShowCellCost ? "   " + LabelCost + " " + CostString : string.Empty);
            }
        }

        /// <summary>
        /// Room weights pair collection.
        /// </summary>
        public ListCollectionView RoomOrderWeights
        {
            get { return _roomOrderWeights; }
            set
            {
                _roomOrderWeights = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Room costs collection.
        /// </summary>
        public ListCollectionView RoomCosts
        {
            get { return _roomCosts; }
            set
            {
                _roomCosts = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Prefer going through walls. True by default.
        /// </summary>
        public bool PreferWalls
        {
            get { return _preferWalls; }
            set
            {
                _preferWalls = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Start from the radiator (bias is in the radiator side) or from the middle when false.
        /// </summary>
        public bool RadiatorBias
        {
            get { return _radiatorBias; }
            set
            {
                _radiatorBias = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Applies wall preference factor to the nodes not in a room,
        /// which makes the nodes not in a room to be evaluated as the room having this factor as its OrderWeight.
        /// </summary>
        public double PreferWallsFactor
        {
            get { return _preferWallsFactor; }
            set
            {
                _preferWallsFactor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Start point height.
        /// </summary>
        public double StartPointHeight { get; set; }

        /// <summary>
        /// Route found or not.
        /// </summary>
        public bool RouteFound { get; set; }

        /// <summary>
        /// Result window visibility.
        /// </summary>
        public Visibility ResultVisibility
        {
            // RouteFound is an auto-property without a notice, so this value updates only after
            // RefreshUI. Hidden, unlike Collapsed, keeps the layout space of the hidden element.
            get { return (RouteFound ? Visibility.Visible : Visibility.Hidden); }
        }

        /// <summary>
        /// Developer mode visibility.
        /// </summary>
        public Visibility DeveloperControlsVisibility
        {
            get { return _DeveloperControlsVisibility; }
            set
            {
                _DeveloperControlsVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// User mode visibility.
        /// </summary>
        public Visibility UserControlsVisibility
        {
            get { return _UserControlsVisibility; }
            set
            {
                _UserControlsVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Spinner visibility initiator.
        /// </summary>
        public Visibility SpinnerVisibility
        {
            // Depends on IsFinding, whose setter raises this name. Hidden keeps the spinner's
            // layout space.
            get { return (IsFinding ? Visibility.Visible : Visibility.Hidden); }
        }

        /// <summary>
        /// Duration visibility initiator.
        /// </summary>
        public Visibility DurationVisibility
        {
            // Visible only once no search runs and Found is true. Null and false both hide the
            // duration.
            get { return (!IsFinding && Found != null && Found.Value ? Visibility.Visible : Visibility.Hidden); }
        }

        /// <summary>
        /// True when the finding process is running.
        /// </summary>
        public bool IsFinding
        {
            get { return _isFinding; }
            set
            {
                // FoundText, FoundBrush, SpinnerVisibility and DurationVisibility are announced
                // together with this one. A computed property that depends on IsFinding but is
                // left out of this list keeps its old value on screen.
                _isFinding = value;
                OnPropertyChanged();
                OnPropertyChanged("FoundText");
                OnPropertyChanged("FoundBrush");
                OnPropertyChanged("SpinnerVisibility");
                OnPropertyChanged("DurationVisibility");
            }
        }

        /// <summary>
        /// Show the cell cost in coordinate indication line in result screen when true.
        /// </summary>
        public bool ShowCellCost
        {
            get { return _showCellCost; }
            set
            {
                _showCellCost = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Show heat map on result screen when true.
        /// </summary>
        public bool ShowHeatmap
        {
            get { return _showHeatmap; }
            set
            {
                _showHeatmap = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Invert order.
        /// </summary>
        public bool InvertOrder
        {
            get { return _invertOrder; }
            set
            {
                _invertOrder = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Found a route?
        /// </summary>
        public bool? Found
        {
            get { return _Found; }
            set
            {
                // Found is nullable and starts as false. The getters here treat null the same as
                // false.
                _Found = value;
                OnPropertyChanged("Found");
                OnPropertyChanged("FoundText");
                OnPropertyChanged("FoundBrush");
                OnPropertyChanged("DurationVisibility");
            }
        }

        /// <summary>
        /// Found text to show at result window.
        /// </summary>
        public string FoundText
        {
            get { return _foundText; }
            set
            {
                _foundText = value;
                OnPropertyChanged("FoundText");
                OnPropertyChanged("FoundText");
                OnPropertyChanged("FoundBrush");
            }
        }

        /// <summary>
        /// Finding total process time in milliseconds.
        /// </summary>
        public double TotalTimeMs
        {
            get { return _totalTimeMs; }
            set
            {
                // TotalTime is derived from this field, so its notice is raised here as well.
                _totalTimeMs = value;
                OnPropertyChanged();
                OnPropertyChanged("TotalTime");
            }
        }

        /// <summary>
        /// Total time converted to string.
        /// </summary>
        public string TotalTime => GetFormattedTime(TotalTimeMs);

        /// <summary>
        /// Add guide wires under radiator.
        /// </summary>
        public bool AddGuideLinesUnderRadiators
        {
            get { return _addGuideLinesUnderRadiators; }
            set
            {
                _addGuideLinesUnderRadiators = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Picking radiator ordering mode.
        /// </summary>
        public bool PickingRadiatorOrdering
        {
            get { return _pickingRadiatorOrdering; }
            set
            {
                _pickingRadiatorOrdering = value;
                OnPropertyChanged();
                // Assigned through the property so the instruction text raises its own notice. The
                // field default "Start ordering" matches the initial false state.
                PickingRadiatorInstructionMessage = (_pickingRadiatorOrdering ? "Stop ordering" : "Start ordering");
            }
        }

        /// <summary>
        /// Picking radiator instruction message.
        /// </summary>
        public string PickingRadiatorInstructionMessage
        {
            get { return _pickingRadiatorInstructionMessage; }
            set
            {
                _pickingRadiatorInstructionMessage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Identification name of the radiator to start connecting.
        /// </summary>
        public string RadiatorOrderDescription
        {
            get { return _radiatorOrderDescription; }
            set
            {
                _radiatorOrderDescription = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Picking main route guide line?
        /// </summary>
        public bool PickingMainRouteGuideLine { get; set; }
        /// <summary>
        /// Supply to return or return to supply
        /// </summary>
        public bool IsSameSystemDirection
        {
            get { return _isSameSystemDirection; }
            set
            {
                _isSameSystemDirection = value;
                OnPropertyChanged();
            }
        }

        public bool RouteConnectionPipes
        {
            get { return _routeConnectionPipes; }
            set
            {
                _routeConnectionPipes = value;
                OnPropertyChanged();
            }
        }

        public bool ShowOrder
        {
            get => _showOrder;
            set
            {
                // Raises no PropertyChanged; the change reaches the screen only through
                // MainViewModel's rework. While MainViewModel is null, only the field changes.
                _showOrder = value;
                MainViewModel?.ReworkParametersPresentation();
            }
        }

        /// <summary>
        /// Calculates the time in proper string format.
        /// </summary>
        /// <param name="timeMs"> Timespan in ms.</param>
        /// <returns></returns>
        private string GetFormattedTime(double timeMs)
        {
            // Below one second the value is rounded to whole milliseconds, otherwise to two
            // decimals of seconds. For example, 1234.567 gives "1.23 s" and 850.4 gives "850 ms".
            // Values from 999.5 up to just under 1000 stay in the millisecond branch and show
            // "1000 ms". The number format follows the current culture.
            return timeMs >= 1000
                ? $"{Math.Round(timeMs / 1000, 2)} s"
                : $"{Math.Round(timeMs, 0)} ms";
        }

        #region Values

        /// <summary>
        /// Value of the space above cells where first and second pipe rows are closer each other.
        /// </summary>
        public double BendFactor
        {
            get { return _bendFactor; }
            set
            {
                _bendFactor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Cost amplification factor for the geometries that are not in the rooms.
        /// </summary>
        public double ObstacleCostFactor
        {
            get { return _obstacleCostFactor; }
            set
            {
                _obstacleCostFactor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Grid length of cells in rougher search mode in millimeters.
        /// </summary>
        public int RougherGridLength
        {
            get { return _rougherGridLength; }
            set
            {
                _rougherGridLength = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Grid length of cells in normal search mode in millimeters.
        /// </summary>
        public int GridLength
        {
            get { return _gridLength; }
            set
            {
                _gridLength = value;
                OnPropertyChanged();
            }
        }

        #endregion Values

        /// <summary>
        /// Picking start point mode.
        /// </summary>
        public bool PickingStartPoint
        {
            get { return _PickingStartPoint; }
            set
            {
                _PickingStartPoint = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Start point button is enabled for changes
        /// </summary>
        public bool StartPointButtonIsEnabled
        {
            get { return _StartPointButtonIsEnabled; }
            set
            {
                _StartPointButtonIsEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 3D start point.
        /// </summary>
        public Point3D StartPoint3D
        {
            get { return _startPoint3D; }
            set
            {
                _startPoint3D = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 2D start point.
        /// </summary>
        public Point2D StartPoint2D
        {
            get { return _startPoint2D; }
            set
            {
                _startPoint2D = value;
                // Keeps StartPoint3D in step with the 2D point. Z is always 0 here, and
                // StartPointHeight is not applied. StartPoint3D raises its notice before
                // StartPoint2D does.
                StartPoint3D = new Point3D(value.X, value.Y, 0);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Start route button is enabled for changes when true.
        /// </summary>
        public bool StartGuideRouteButtonIsEnabled
        {
            get { return _StartGuideRouteButtonIsEnabled; }
            set
            {
                _StartGuideRouteButtonIsEnabled = value;
                OnPropertyChanged();
            }
        }

        private bool _PickingStartPoint;
        private bool _StartPointButtonIsEnabled;
        private Point3D _startPoint3D;
        private Point2D _startPoint2D;
        /// <summary>
        /// Defaults: a 100 mm grid with the rougher grid at 200 mm, twice as coarse, a bend factor
        /// of 3 and an obstacle factor of 1.
        /// </summary>
        private double _bendFactor = 3;
        private double _obstacleCostFactor = 1;
        private int _rougherGridLength = 200;
        private int _gridLength = 100;
        private bool _StartGuideRouteButtonIsEnabled;

        public void FindRouteClicked()
        {
            // Delegates to StartRouting, so a button click and a programmatic start raise the same
            // event.
            StartRouting();
        }

        public void Notify(NotifyLevel level, string msg)
        {
            // The event is invoked without a null check, so at least one handler must be
            // subscribed before this runs. With none, it throws NullReferenceException.
            NotifyEvent(this, new NotifyArgs(level, msg));
        }

        // delegate
        public delegate void NotifyEventHandler(object sender, NotifyArgs args);

        // event
        public event NotifyEventHandler NotifyEvent;

        public void StartRouting()
        {
            // Same precondition as Notify: OnRoutingRequested needs a subscribed handler, or the
            // call throws NullReferenceException.
            OnRoutingRequested(this, new EventArgs());
        }

        // delegate
        public delegate void RoutingRequestedEventHandler(object sender, EventArgs args);

        // event
        public event RoutingRequestedEventHandler OnRoutingRequested;

        public void SelectResultAndCloseDialog(ResultType type)
        {
            // OnSelectResultAndCloseRequested needs a subscribed handler, or the call throws
            // NullReferenceException.
            OnSelectResultAndCloseRequested(this, new SelectResultAndCloseArgs(type));
        }

        // delegate
        public delegate void SelectResultAndCloseRequestedEventHandler(object sender, SelectResultAndCloseArgs args);

        // event
        public event SelectResultAndCloseRequestedEventHandler OnSelectResultAndCloseRequested;

        public void RevertChanges()
        {
            // OnRevertRequested needs a subscribed handler, or the call throws
            // NullReferenceException.
            OnRevertRequested(this, new EventArgs());
        }

        // delegate
        public delegate void RevertRequestedEventHandler(object sender, EventArgs args);

        // event
        public event RevertRequestedEventHandler OnRevertRequested;

        public void RefreshUI()
        {
            // A null property name tells WPF bindings that every property of this object changed.
            // All getters are read again, including computed ones such as CoordinateLabel, Cost
            // and ResultVisibility.
            OnPropertyChanged(null);
        }

        #region PropertyChanged

        /// <summary>
        /// Refreshes the properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notify when property is changed
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the calling property's name, so setters call this without
            // an argument. The ?. skips raising when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion PropertyChanged
    }
}
