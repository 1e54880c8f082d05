/*
 * Loads an underfloor-heating room environment, routes pipes through it on a background worker,
 * and draws the room grid, cell categories and the selected route on a WPF Canvas. Parameters
 * holds the environment and routing values: assigning it rebuilds areaGrid2D and redraws, and the
 * Result setter copies the active solution's routing values and start point back into Parameters
 * before it redraws. Edits are made on a ShallowClone of Parameters, Settings or Result that is
 * then reassigned, so the setters run. Named parameter sets are stored in a JSON file through the
 * settings reader and writer. Two external Python scripts supply random rooms and predicted
 * parameter sets through their standard output.
 */
using KellermanSoftware.CompareNetObjects;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Grid;
using Microsoft.Win32;
using MLUfhRoutingLibrary.Models;
using MLUfhRoutingLibrary.Services;
using MoreLinq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using UfhRoute2DViewer.Installers;
using UfhRoute2DViewer.Interfaces;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Common.Models.Grid;
using UnderfloorHeating.Preview.Interfaces;
using UnderfloorHeating.UI.ViewModels;
using IRoomGeometryService = SyveRia.Interfaces.IRoomGeometryService;

namespace UfhRoute2DViewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Services resolved from Module.Container in the constructor; being readonly, they are set
        /// there once and shared by every handler below.
        /// </summary>
        private readonly IUfhWindowsFormModelBuilder _modelBuilder;
        private readonly IRoomGeometryService _roomGeometryService;
        private readonly ITravelingSalesManGridBuilder _gridBuilder;
        private readonly IViewerParameterReader _viewerParameterReader;
        private readonly IViewerParameterWriter _viewerParameterWriter;
        private readonly IBranchAndBoundParameterConverter _converter;
        private readonly IDisplayCoordinateConverter _displayCoordinateConverter;
        private readonly IUnderfloorRouteAdjuster _routeAdjuster;
        private readonly IRoutingSettingsReader _routingSettingsReader;
        private readonly IRoutingSettingsWriter _routingSettingsWriter;
        private readonly IAppSettings _appSettings;
        private readonly IUnderFloor2DTotalRouter _underFloorTotalRouter;
        private readonly IUfhSolutionOrderer _solutionOrderer;
        private readonly IDoublePipeOrderManager _doublePipeOrderManager;

        /// <summary>
        /// Routing runs here off the UI thread: DoWork stores its outcome in _resultFromWorker, and
        /// RunWorkerCompleted publishes it to Result.
        /// </summary>
        private readonly BackgroundWorker _worker;
        /// <summary>
        /// Relative name of the parameter-set store, read by the constructor and by the save and
        /// delete handlers, and written by the save and delete handlers.
        /// </summary>
        private string _parameter_sets_file_name= "SavedParams.json";
        /// <summary>
        /// Starts as true, so the first Draw includes the per-category cell overlays.
        /// </summary>
        private bool _showCellTypes = true;




        public string FormattedTime
        {
            get => _formattedTime;
            set
            {
                _formattedTime = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Set to true after a new random room is loaded or the active set changes, and to false
        /// after predicted parameters arrive. The setter also raises CheckIfNewParamSetIsNeeded so
        /// the hint text refreshes.
        /// </summary>
        private bool IsNewParamSetNeeded 
        { 
            get=>_isNewParamSetNeeded;
            set
            {
                _isNewParamSetNeeded = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CheckIfNewParamSetIsNeeded));
            }
        }

        /// <summary>
        /// An empty string leaves the hint blank when no new set is needed.
        /// </summary>
        public string CheckIfNewParamSetIsNeeded => IsNewParamSetNeeded ? "New Parameter set might be needed..." : "";

        /// <summary>
        /// The constructor subscribes to this object's PropertyChanged, so any change to a scoring
        /// weight reorders the current solutions.
        /// </summary>
        public UnderfloorHeatingResultScoring ResultScoring
        {
            get => _resultScoring;
            set
            {
                _resultScoring = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The solutions from the last routing run before ordering. They are kept so a scoring
        /// change reorders the original list and not one that was already sorted.
        /// </summary>
        private List<UnderfloorHeatingSolution> _resultSolutions = new List<UnderfloorHeatingSolution>();

        /// <summary>
        /// Set in the constructor from the app setting "isTrainingVersion". In the worker it
        /// decides whether a stored set or the live values are routed. The setter raises both
        /// visibilities that depend on it.
        /// </summary>
        public bool IsTrainingVersion { 
            get=>_isTrainingVersion; 
            set {
                _isTrainingVersion = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(TrainingVersionVisibility));
                OnPropertyChanged(nameof(ResultsAndTrainingVersionVisibility));
            } 
        }

        /// <summary>
        /// Needs a successful result and training mode together. Hidden, unlike Collapsed, keeps
        /// the controls' layout space.
        /// </summary>
        public Visibility ResultsAndTrainingVersionVisibility => Result?.IsOk == true && IsTrainingVersion? Visibility.Visible : Visibility.Hidden;
        /// <summary>
        /// Previous/Next change SelectedSolutionIndex on a clone and reassign Result, whose setter
        /// raises these two. For example, with 3 solutions, index 0 disables Previous and index 2
        /// disables Next, which keeps the index within 0..Count-1.
        /// </summary>
        public bool PreviousSolutionButtonEnabled => Result?.IsOk == true && Result.SelectedSolutionIndex>0;
        public bool NextSolutionButtonEnabled => Result?.IsOk == true && Result.SelectedSolutionIndex<Result.Solutions.Count -1;

        public Visibility ResultsVisibility => Result?.IsOk == true?Visibility.Visible:Visibility.Hidden;
        public Visibility TrainingVersionVisibility => IsTrainingVersion?Visibility.Visible : Visibility.Hidden;
        /// <summary>
        /// The setter redraws at once, so toggling the checkbox adds or removes the category
        /// overlays without a new routing run.
        /// </summary>
        public bool ShowCellTypes
        {
            get => _showCellTypes;
            set
            {
                _showCellTypes = value;
                Draw();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigning Settings pushes its active parameter set into Parameters through
        /// SetRoutingParameters.
        /// </summary>
        public RoutingSettingsVm Settings
        {
            get => _settings;
            set
            {
                _settings = value;
                SetRoutingParameters(_settings);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns when there is no active set. Otherwise it wraps the sampled values in a new
        /// RoutingParameters for Parameters.RoutingControlParams, takes the sampled start point,
        /// and mirrors the values into the individual viewer fields.
        /// </summary>
        private void SetRoutingParameters(RoutingSettingsVm settings)
        {

            if (settings?.ActiveParameters == null) { return; }
            Parameters.RoutingControlParams = new RoutingParameters(settings.ActiveParameters.SampledParams);
            Parameters.StartPoint = settings.ActiveParameters.SampledStartPoint;
            ShowRoutingParamsOnViewer(Parameters.RoutingControlParams);
        }


        /// <summary>
        /// Setting Result does not reassign Parameters, so areaGrid2D is not rebuilt; only
        /// Parameters' fields are updated before the redraw and the dependent notifications.
        /// </summary>
        public UnderfloorHeatingRouterResult Result
        {
            get => _result;
            set
            {
                _result = value;

                // ShowRoutingParamsOnViewer returns on null, so a result without routing
                // parameters leaves the current viewer values in place.
                ShowRoutingParamsOnViewer(_result.ActiveSolution.RoutingParameters);

                if(_result.ActiveSolution.Grid != null)
                {
                    // Turns the solution grid's StartPointCell into absolute coordinates, so the
                    // start point shown matches the cell the router started from.
                    Parameters.StartPoint = _result.ActiveSolution.Grid.GetAbsolutePoint(_result.ActiveSolution.Grid.StartPointCell);
                    
                }

                Draw();
                OnPropertyChanged();
                OnPropertyChanged(nameof(FoundBrush));
                OnPropertyChanged(nameof(ResultsVisibility));
                OnPropertyChanged(nameof(ResultsAndTrainingVersionVisibility));
                OnPropertyChanged(nameof(PreviousSolutionButtonEnabled));
                OnPropertyChanged(nameof(NextSolutionButtonEnabled));
            }
        }
  
        /// <summary>
        /// When this list is non-empty, the worker routes with all of its entries instead of one
        /// set. GetParams fills it, and choosing a stored set clears it.
        /// </summary>
        private List<MLSampleOutput> _ML_sample_params = new List<MLSampleOutput>();
        public List<MLSampleOutput> MLSampleParams { 
            get=>_ML_sample_params;  
            set=>_ML_sample_params=value; 
        }
        /// <summary>
        /// A new brush is created on each read: light green for a successful active solution, red
        /// otherwise, including when there is no result.
        /// </summary>
        public Brush FoundBrush => new SolidColorBrush(Result?.ActiveSolution?.IsOk == true ? Colors.LightGreen : Colors.Red);

        /// <summary>
        /// Exposes RoutingPattern as its underlying int for binding. The setter casts the int
        /// straight back to the enum.
        /// </summary>
        public int RoutingMethodID
        {
            get => (int)Parameters.RoutingMethod;
            set
            {
                Parameters.RoutingMethod = (RoutingPattern)value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Chooses the Draw branch: the areaGrid2D drawing when true, the Parameters.Grid drawing
        /// when false. The setter redraws at once.
        /// </summary>
        public bool UseExperimentalVersion
        {
            get => Parameters.FlagUseExperimentalVersion;
            set
            {
                Parameters.FlagUseExperimentalVersion = value;
                Draw();
            }

        }
        /// <summary>
        /// Multiplied by 5 and passed as the cluster argument to the random-room script.
        /// </summary>
        public int RoomClusterID
        {
            get => _roomClusterID;
            set
            {
                _roomClusterID = value;
            }
        }

        /// <summary>
        /// The setter also rebuilds Header. For example, "room.json" gives "Automatic UFH Routing -
        /// room.json", and null or empty gives the bare title.
        /// </summary>
        public string FileName 
        {
            get => _fileName;
            set
            {
                 _fileName = value;
                Header = string.IsNullOrEmpty(FileName) ? "Automatic UFH Routing" : "Automatic UFH Routing - " + FileName;
                OnPropertyChanged();
            }
        }
        public string Header
        {
            get => _header;
            set
            {
                _header=value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Checked by FindRouteButton_OnClick so a second run cannot start while the worker is
        /// busy.
        /// </summary>
        public bool IsFinding
        {
            get => _isFinding;
            set
            {
                _isFinding = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The setter rebuilds areaGrid2D from the new room, obstacles, walls, start and entering
        /// points and parameters, attaches it to the new object and redraws. The null check matters
        /// because the grid must be created before the first assignment.
        /// </summary>
        public BranchAndBoundRouteParameters Parameters
        {
            get => _parameters;
            set
            {
                _parameters = value;
                if (areaGrid2D!=null)
                {
                    areaGrid2D.BuildGrid(_parameters.Room, _parameters.Obstacles, _parameters.ExternalWalls, _parameters.StartPoint, _parameters.EnteringPoint, _parameters.UserParameters, _parameters.RoutingControlParams);
                }
                // Parameters here reads back _parameters, so the grid is attached to the object
                // just assigned.
                Parameters.AreaGrid2D = areaGrid2D;
                Draw();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Wraps the current control parameters in a new RoutingParameters instance, which the
        /// worker and the save handler then use.
        /// </summary>
        private SyveRia.Models.RoutingParameters GetRoutingParameters()
        {
            return new RoutingParameters(Parameters.RoutingControlParams);
        }

        /// <summary>
        /// Copies each routing value onto the matching Parameters property, then syncs the
        /// path-follow combo box. The combo box's SelectedIndex is the enum's int value. The combo
        /// box is null while the constructor runs, before InitializeComponent, hence the check.
        /// </summary>
        private void ShowRoutingParamsOnViewer(RoutingParameters nRoutingParams)
        {
            if (nRoutingParams == null)
            {
                return;
            }
            Parameters.PathFollowCellPreference = nRoutingParams.PathFollowCellPreference;
            Parameters.WallCellValue = nRoutingParams.WallCellValue;
            Parameters.PathNeighborCellValue = nRoutingParams.PathNeighborCellValue;
            Parameters.ObstacleNeighborCellValue = nRoutingParams.ObstacleNeighborCellValue;
            Parameters.ExternalWallCellValue = nRoutingParams.ExternalWallCellValue;
            Parameters.MinCellsBeforeTurning = nRoutingParams.MinCellsBeforeTurning;
            Parameters.PreferForwardValue = nRoutingParams.PreferForwardValue;
            Parameters.MinCoveragePercentage = nRoutingParams.MinCoveragePercentage;
            Parameters.MaxNumCellVisit = nRoutingParams.MaxNumCellVisit;

            if (PathFollowPreferenceComboBox!=null)
            {
                PathFollowPreferenceComboBox.SelectedIndex = (int)Parameters.PathFollowCellPreference;
                PathFollowPreferenceComboBox.Text = Parameters.PathFollowCellPreference.ToString();
            }
        }


        /// <summary>
        /// Order matters here. The services and areaGrid2D exist before Parameters is first
        /// assigned, so the setter can build the grid. Settings and Result are assigned before
        /// InitializeComponent, so named controls are still null and Draw returns early because the
        /// window has not loaded. GetNewRandomEnv then replaces the given parameters with a
        /// generated room if the script succeeds.
        /// </summary>
        public MainWindow(BranchAndBoundRouteParameters parameters, string fileName)
        {
            parameters.UserParameters.UseEntryPoint = parameters.RouterSetting==RouterSetting.FullSolutionSpaceRoutingWithUnifiedRouter?parameters.UserParameters.UseEntryPoint:false; //Do not use entry point for non space routing, because the entry point is supposed to be faraway
            ResultScoring = new UnderfloorHeatingResultScoring();
            // Ignored unless the current result is successful. It reorders the saved unsorted
            // solutions with the new scoring and reassigns a clone of Result, so the setter
            // redraws and refreshes the navigation state.
            ResultScoring.PropertyChanged += (sender, args) => 
            {
                if (Result?.IsOk != true) return;
                var r = Result.ShallowClone();
                r.Solutions = _solutionOrderer.OrderSolutions(_resultSolutions, ResultScoring, Parameters.UserParameters);
                Result = r; 
            };
            _modelBuilder = Module.Container.Resolve<IUfhWindowsFormModelBuilder>();
            _roomGeometryService = Module.Container.Resolve<IRoomGeometryService>();
            _gridBuilder = Module.Container.Resolve<ITravelingSalesManGridBuilder>();
            _viewerParameterReader = Module.Container.Resolve<IViewerParameterReader>();
            _viewerParameterWriter = Module.Container.Resolve<IViewerParameterWriter>();
            _converter = Module.Container.Resolve<IBranchAndBoundParameterConverter>();
            _displayCoordinateConverter = Module.Container.Resolve<IDisplayCoordinateConverter>();
            _routeAdjuster = Module.Container.Resolve<IUnderfloorRouteAdjuster>();
            _routingSettingsReader = Module.Container.Resolve<IRoutingSettingsReader>();
            _routingSettingsWriter = Module.Container.Resolve<IRoutingSettingsWriter>();
            _appSettings= Module.Container.Resolve<IAppSettings>();
            _underFloorTotalRouter = Module.Container.Resolve<IUnderFloor2DTotalRouter>();
            _solutionOrderer = Module.Container.Resolve<IUfhSolutionOrderer>();
            _doublePipeOrderManager= Module.Container.Resolve<IDoublePipeOrderManager>();
            

            // The grid gets its own resolved geometry and cell-connection services, and it is
            // created before Parameters is assigned so that the setter's BuildGrid runs on first
            // assignment.
            areaGrid2D=new AreaGrid2D(Module.Container.Resolve<IRoomGeometryService>(), 
                Module.Container.Resolve<ICellAreaAndInterConnectionsService>());
            // A string comparison: any value other than "1", including a missing setting, turns
            // training mode off.
            IsTrainingVersion = _appSettings.GetSetting("isTrainingVersion") == "1";
            // The grid builder is attached before the assignment below so it is available when the
            // setter and later regeneration need it.
            parameters.SetGridBuilder(_gridBuilder);
            Parameters = parameters;
            // Dispatcher.Invoke runs Draw on the window's thread, whichever thread raises these
            // events.
            Parameters.GridRegenerated += () => this.Dispatcher.Invoke(Draw);
            Parameters.RedrawRequired += () => this.Dispatcher.Invoke(Draw);
            Settings = _routingSettingsReader.ReadSettings(_parameter_sets_file_name);
            Result = new UnderfloorHeatingRouterResult();
            InitializeComponent();
            DataContext = this;
            FileName = fileName;
            _worker = new BackgroundWorker();
            _worker.DoWork += worker_DoWork;
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            // Any unhandled exception in the application domain shows a generic error box.
            AppDomain.CurrentDomain.UnhandledException += delegate
            {
                MessageBox.Show("Error!");
            };
            // Starts in the Parameters.Grid drawing mode.
            UseExperimentalVersion = false;
            // Loads a generated room at startup. If the script fails, the parameters passed in
            // stay in place.
            GetNewRandomEnv();
           
            
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        

        /// <summary>
        /// Scale from room units to pixels: the smaller of the width and height ratios, times 0.9
        /// for a margin. For example, an 800x600 canvas and a 10x5 room give min(80, 120) * 0.9 =
        /// 72 pixels per unit.
        /// </summary>
        private double GetFactor()
        {
            var (startBox, diffBox) = _roomGeometryService.GetBoundingBox(Parameters.Room.Area);
            return Math.Min(Canvas.RenderSize.Width / diffBox.X, Canvas.RenderSize.Height / diffBox.Y) * 0.9;
        }

        /// <summary>
        /// The first real drawing happens here, because Draw does nothing until this flag is set.
        /// </summary>
        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            _windowLoaded = true;
            Draw();
        } 

        /// <summary>
        /// Clears the canvas and rebuilds every shape from the current Parameters and Result. With
        /// a reference path, the return-pipe side is resolved and solution points are computed at
        /// the pipe spacing, halved for thicker piping (0.2 becomes 0.1). Without a reference path,
        /// the side defaults to Right and there are no points.
        /// </summary>
        private void Draw()
        {
            if (!_windowLoaded) { return; }
            Canvas.Children.Clear();
            var factor = GetFactor();          
            List<SolutionPoint> solutionPoints = new List<SolutionPoint>();
            var returnPosition = ReturnRoutePosition.Right;
            if (Result?.ActiveSolution?.ReferencePath != null)
            {
                returnPosition = _doublePipeOrderManager.ResolveReturnPipePosition(Result?.ActiveSolution?.ReferencePath, Parameters);
                var distance = Parameters.ThickerPipingInUse ? Parameters.PipeDistance / 2 : Parameters.PipeDistance;
                solutionPoints = Result?.ActiveSolution?.GetSolutionPoints(returnPosition, distance) ?? new List<SolutionPoint>();
            }
                
            // Draws from areaGrid2D and the solution's GridPath cells instead of the solution
            // points.
            if (Parameters.FlagUseExperimentalVersion)
            {
                var path = Result?.ActiveSolution?.GridPath ?? new List<GridCell>();
                _modelBuilder.GetRoomModel(areaGrid2D, factor, Canvas.RenderSize.Height, !ShowCellTypes).ForEach(m => Canvas.Children.Add(m));
                _modelBuilder.GetObstacleCellModel(areaGrid2D, factor, Canvas.RenderSize.Height).ForEach(m => Canvas.Children.Add(m));
                if (ShowCellTypes)
                {
                    _modelBuilder.GetNearWallModels(areaGrid2D, factor, Canvas.RenderSize.Height).ForEach(m => Canvas.Children.Add(m));
                    _modelBuilder.GetNearExternalWallModels(areaGrid2D, factor, Canvas.RenderSize.Height).ForEach(m => Canvas.Children.Add(m));
                    _modelBuilder.GetColdAreaModels(areaGrid2D, factor, Canvas.RenderSize.Height).ForEach(m => Canvas.Children.Add(m));
                    _modelBuilder.GetFreeCellModels(areaGrid2D, factor, Canvas.RenderSize.Height).ForEach(m => Canvas.Children.Add(m));
                    _modelBuilder.GetNearObstaclesModel(areaGrid2D, factor, Canvas.RenderSize.Height).ForEach(m => Canvas.Children.Add(m));
                }
                if(path.Any())
                {
                    // Any return position other than Left, including the default Right, ends the
                    // route on the right.
                    var endAtRight = returnPosition != ReturnRoutePosition.Left;
                    // Every RoutingPattern except the enum's default value is passed as true.
                    _modelBuilder.GetRouteModel(areaGrid2D, path, factor, Canvas.RenderSize.Height, Parameters.RoutingMethod != default(RoutingPattern), endAtRight).ForEach(m => Canvas.Children.Add(m));
                }

                _modelBuilder.GetEnteringPointModel(areaGrid2D, factor, Canvas.RenderSize.Height).ForEach(m => Canvas.Children.Add(m));
            }
            else
            {               
                // This startBox offset is the one Canvas_OnMouseDown also uses to turn a click
                // back into room coordinates, so both must use the same bounding-box call.
                var (startBox, diffBox) = _roomGeometryService.GetBoundingBox(Parameters.Room.Area, false);
                _modelBuilder.GetRoomModel(Parameters.Room, factor, startBox, Canvas.RenderSize.Height, Parameters.DistanceFromWall, Parameters.ExternalWalls, Parameters.Grid,!ShowCellTypes).ForEach(m => Canvas.Children.Add(m));
                // Obstacles use the halved spacing when thicker piping is in use, while the
                // category overlays below use the full PipeDistance.
                _modelBuilder.GetObstacleCellModel(Parameters.Grid.CellsWithObstacles.ToList(), factor, Canvas, Parameters.ThickerPipingInUse? Parameters.PipeDistance/2:Parameters.PipeDistance, Canvas.RenderSize.Height, Parameters.DistanceFromWall, Parameters.Grid, startBox).ForEach(m => Canvas.Children.Add(m));
                if (ShowCellTypes)
                {
                    _modelBuilder.GetNearWallModels(Parameters.Grid.CellsWithObstacles.ToList(), factor, Canvas, Parameters.PipeDistance, Canvas.RenderSize.Height, Parameters.DistanceFromWall, Parameters.Grid, startBox).ForEach(m => Canvas.Children.Add(m));
                    _modelBuilder.GetNearExternalWallModels(Parameters.Grid.CellsWithObstacles.ToList(), factor, Canvas, Parameters.PipeDistance, Canvas.RenderSize.Height, Parameters.DistanceFromWall, Parameters.Grid, startBox).ForEach(m => Canvas.Children.Add(m));
                    _modelBuilder.GetExtendedExternalWallAreaModels(Parameters.Grid.ExtendedExternalWallAreaCells.ToDictionary(i => i.Key, i => i.Value.ToList()), factor, Canvas, Parameters.PipeDistance, Canvas.RenderSize.Height, Parameters.DistanceFromWall, Parameters.Grid, startBox).ForEach(m => Canvas.Children.Add(m));
                    _modelBuilder.GetEmptyCellModels(Parameters.Grid.CellsWithObstacles.ToList(), factor, Canvas, Parameters.PipeDistance, Canvas.RenderSize.Height, Parameters.DistanceFromWall, Parameters.Grid, startBox).ForEach(m => Canvas.Children.Add(m));
                    _modelBuilder.GetNearObstaclesModel(new List<Obstacle>(), factor, Canvas, Parameters.PipeDistance, startBox, Canvas.RenderSize.Height, Parameters.Grid).ForEach(m => Canvas.Children.Add(m));
                }
                if (solutionPoints.Any())
                {
     
                    _modelBuilder.GetRouteModel(solutionPoints, factor, startBox, Canvas.RenderSize.Height, Parameters.RoutingMethod==RoutingPattern.Serpentine).ForEach(m => Canvas.Children.Add(m));

                }
                // The marker is drawn at the grid's EnteringPointCell, turned into absolute
                // coordinates.
                var startCell = Parameters.Grid.EnteringPointCell;
                var startPoint = Parameters.Grid.GetAbsolutePoint(startCell);
                _modelBuilder.GetStartPointModel(startPoint, factor, Parameters.ThickerPipingInUse ? Parameters.PipeDistance / 2 : Parameters.PipeDistance, startBox, Canvas.RenderSize.Height).ForEach(m => Canvas.Children.Add(m));
                // Pricing overlays appear only for a successful active solution, and each one only
                // when its list is non-empty.
                if (Result?.ActiveSolution?.IsOk == true)
                {
                    if (Result.ActiveSolution.PricingResult.CountedTurnPoints?.Any() == true)
                    {
                        _modelBuilder.GetCountedTurnPointModels(Result.ActiveSolution.PricingResult.CountedTurnPoints, factor, Canvas, Parameters.ThickerPipingInUse ? Parameters.PipeDistance / 2 : Parameters.PipeDistance, Canvas.RenderSize.Height, Parameters.DistanceFromWall, Parameters.Grid, startBox).ForEach(m => Canvas.Children.Add(m));
                    }
                }
                if (Result?.ActiveSolution?.IsOk == true)
                {
                    if (Result.ActiveSolution.PricingResult.BalancedUncoveredCellRectangles?.Any() == true)
                    {
                        _modelBuilder.GetBalancedUncoveredCellRectangleModels(Result.ActiveSolution.PricingResult.BalancedUncoveredCellRectangles, factor, Canvas, Parameters.PipeDistance, Canvas.RenderSize.Height, Parameters.DistanceFromWall, Parameters.Grid, startBox).ForEach(m => Canvas.Children.Add(m));
                    }
                }
            }

            // Asks WPF to re-render the canvas after the child list was rebuilt.
            Canvas.InvalidateVisual();


        }

        /// <summary>
        /// Works on a clone and reassigns it, so the Result setter redraws and re-evaluates the
        /// Previous/Next enablement.
        /// </summary>
        private void PreviousButton_OnClick(object sender, RoutedEventArgs e)
        {
            var r = Result.ShallowClone();
            r.SelectedSolutionIndex--;
            Result = r;
           
        }

        private void NextButton_OnClick(object sender, RoutedEventArgs e)
        {
            var r = Result.ShallowClone();
            r.SelectedSolutionIndex++;
            Result = r;

        }

        /// <summary>
        /// Runs on the worker thread. MaxTimeMs is set on the live Parameters before cloning, so
        /// the clone carries the 2000 ms limit. The clone's notification and event subscribers are
        /// cleared before routing. A TimeoutException yields an empty result without a message; any
        /// other exception yields an empty result and an error box.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Parameters.MaxTimeMs = 2000;

                var parameters = Parameters.ShallowClone();
                parameters.ClearNotifications();
                parameters.ClearGridRegeneratedEvent();
                parameters.ClearRedrawRequiredEvent();
                UnderfloorHeatingRouterResult result = null;

                if (MLSampleParams.Count == 0)
                {
                    
                    // Uses the first stored set (index 0) when sets exist and either all sets are
                    // used or training mode is off. Otherwise it builds a set from the current
                    // control parameters and start point.
                    var set = (Settings.UseAllSets || IsTrainingVersion == false) && Settings.ParameterSets?.Any() == true ?
                            Settings.ParameterSets[0] : new MLSampleOutput() { SampledParams = GetRoutingParameters(), SampledStartPoint = parameters.StartPoint };
                    result = _underFloorTotalRouter.Route(new List<MLSampleOutput> { set }, parameters);
                }
                else
                    result = _underFloorTotalRouter.Route(MLSampleParams, parameters);
                parameters.UserParameters.UseEntryPoint = parameters.RouterSetting == RouterSetting.FullSolutionSpaceRoutingWithUnifiedRouter ? parameters.UserParameters.UseEntryPoint : false; //Do not use entry point for non space routing, because the entry point is supposed to be faraway
                // The unsorted list is kept so a later scoring change can reorder it.
                _resultSolutions = result.Solutions;
                result.Solutions = _solutionOrderer.OrderSolutions(_resultSolutions, ResultScoring, parameters.UserParameters);
                _resultFromWorker = result;
            }
            catch (TimeoutException)
            {
                _resultFromWorker = new UnderfloorHeatingRouterResult();
            }
            catch (Exception exception)
            {
                _resultFromWorker = new UnderfloorHeatingRouterResult();
                MessageBox.Show("Error in routing");
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, here the UI thread, so
        /// Result and the button can be updated directly.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Result = _resultFromWorker;
            FindRouteButton.IsEnabled = true;
            IsFinding = false;
        }

        /// <summary>
        /// IsFinding and the disabled button both stop a second run while the worker is busy.
        /// </summary>
        private void FindRouteButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (IsFinding) return;
            FindRouteButton.IsEnabled = false;
            IsFinding = true;
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Arms start-point picking; the next canvas click sets the point and clears the flag.
        /// </summary>
        private void ChangeStartPointButton_OnClick(object sender, RoutedEventArgs e)
        {
            var parameters = Parameters.ShallowClone();
            PickingStartPoint = true;
        }

        /// <summary>
        /// Text that does not parse as a RoutingPattern is ignored.
        /// </summary>
        private void RoutingType_OnSelectionChanged(object sender, EventArgs eventArgs)
        {
            if (Enum.TryParse<RoutingPattern>(RoutingTypeComboBox.Text,out var result))
            {
                SetRoutingMethod(result);
            }
        }

        /// <summary>
        /// Reassigning Parameters rebuilds the grid, and Result is cleared because the old route
        /// came from the previous method.
        /// </summary>
        private void SetRoutingMethod(RoutingPattern routingMethod)
        {
            var parameters = Parameters.ShallowClone();
            parameters.RoutingMethod = routingMethod;
            Parameters = parameters;
            Result = new UnderfloorHeatingRouterResult();
        }

        /// <summary>
        /// Saving failures are reported with a message box.
        /// </summary>
        private void SaveFile_OnClick(object sender, RoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Filter = "JSON files(*.json) | *.json"
            };
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    SaveParameters(saveFileDialog.FileName);
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error in saving parameters");
                }
            }
        }

        private void OpenFile_OnClick(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "JSON files(*.json) | *.json"
            };
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    ReadParameters(openFileDialog.FileName);
                }
                catch (Exception exception)
                {

                }
            }
        }

        

        /// <summary>
        /// The drawing mode is captured first and restored at the end, which also triggers a
        /// redraw. Result is cleared while the old Parameters is still current, so its setter
        /// writes into the object about to be replaced. The redraw handlers are attached before the
        /// new Parameters is assigned.
        /// </summary>
        public void ReadParameters(string fileName)
        {
            var useDeployed = !UseExperimentalVersion;
            try
            {
                var ufh2DEnvParameters = _viewerParameterReader.ReadParametersFromFile(fileName);
                var parameters = _converter.GetAllRoutingVariables(ufh2DEnvParameters);
                parameters.SetGridBuilder(_gridBuilder);
                parameters.RequiresGridRegen = true;
                FileName = fileName;
                Result = new UnderfloorHeatingRouterResult();
                parameters.GridRegenerated += () => this.Dispatcher.Invoke(Draw);
                parameters.RedrawRequired += () => this.Dispatcher.Invoke(Draw);
                Parameters = parameters;
                UseExperimentalVersion = !useDeployed;

            }
            catch (Exception exception)
            {

            }
        }

        /// <summary>
        /// Converts the live Parameters back into environment parameters and writes them to the
        /// given file.
        /// </summary>
        public void SaveParameters(string fileName)
        {
            var parameters = _converter.GetEnvironmentParameters(Parameters);
            _viewerParameterWriter.SaveToFile(parameters, fileName);
            
        }

        private bool _windowLoaded;
        private UnderfloorHeatingResultScoring _resultScoring;
        private UnderfloorHeatingRouterResult _resultFromWorker;
        private UnderfloorHeatingRouterResult _result;
        private RoutingSettingsVm _settings;
        private AreaGrid2D areaGrid2D;
        private int _roomClusterID;
        private string _fileName;
        private string _header;
        private string _formattedTime;
        private bool _isNewParamSetNeeded;
        private bool _isFinding;
        private bool _isTrainingVersion=true;
        private BranchAndBoundRouteParameters _parameters;

        /// <summary>
        /// Ignored unless start- or return-point picking is armed. The click is mapped to room
        /// coordinates with the same factor and startBox as Draw's non-experimental branch, snapped
        /// to the nearest grid cell, and set on a clone of Parameters. The picking flags reset and
        /// the return button is re-enabled even after an error.
        /// </summary>
        private void Canvas_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (PickingStartPoint == false && PickingReturnPoint == false) return;
            try
            {
                var position = e.GetPosition(Canvas);
                var factor = GetFactor();
                var (startBox, diffBox) = _roomGeometryService.GetBoundingBox(Parameters.Room.Area, false);
                var point = _displayCoordinateConverter.ConvertToAbsoluteCoordinates(new Point2D(position.X, position.Y), factor, startBox, Canvas.RenderSize.Height);
                var cell = Parameters.Grid.GetNearestCell(point, false);
                var startAbsPos = Parameters.Grid.GetAbsolutePoint(cell);

                var parameters = Parameters.ShallowClone();
                if (PickingStartPoint) parameters.StartPoint = startAbsPos;
                if (PickingReturnPoint) parameters.EnteringPoint = startAbsPos;
                Parameters = parameters;
            }
            catch (Exception exception)
            {
                MessageBox.Show("Error in changing starting point");
            }

            PickingStartPoint = false;
            PickingReturnPoint = false;
            ChangeReturnPointButton.IsEnabled = true;
        }



        private bool _pickingStartPoint;
        private bool _pickingReturnPoint;

        /// <summary>
        /// Plain flags without change notification, set by the two picking buttons and cleared by
        /// the canvas click.
        /// </summary>
        public bool PickingStartPoint
        {
            get { return _pickingStartPoint; }
            set { _pickingStartPoint = value; }
        }

        public bool PickingReturnPoint
        {
            get { return _pickingReturnPoint; }
            set { _pickingReturnPoint = value; }
        }

        private void PathFollowPreferenceComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            // Text that does not parse as a PathFollowCellPreference is ignored.
            if (Enum.TryParse<PathFollowCellPreference>(PathFollowPreferenceComboBox.Text, out var result))
            {
                SetFollowCellPreference(result);
            }
        }

        /// <summary>
        /// Reassigning the clone rebuilds the grid with the new preference and redraws.
        /// </summary>
        private void SetFollowCellPreference(PathFollowCellPreference followCellPreference)
        {
            var parameters = Parameters.ShallowClone();
            parameters.PathFollowCellPreference = followCellPreference;
            Parameters = parameters;
        }

        /// <summary>
        /// Returns settings.json in the directory of the executing assembly.
        /// </summary>
        string GetSettingsFileName()
        {
            var exeDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return System.IO.Path.Combine(exeDir, "settings.json");
        }

        /// <summary>
        /// Ignored before the window loads. It switches the active set by name on a clone, so the
        /// Settings setter applies it. MLSampleParams is cleared so the worker falls back to stored
        /// sets, and the hint is raised.
        /// </summary>
        private void SettingsComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (_windowLoaded)
            {
                var settings = Settings.ShallowClone();
                settings.ActiveParameterSet = SettingsComboBox.Text;
                Settings = settings;
                MLSampleParams.Clear();
                IsNewParamSetNeeded = true;
            }
        }

        private void SettingsComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_windowLoaded)
            {
            }
        }


        /// <summary>
        /// Arms entering-point picking and disables the button until the canvas click re-enables
        /// it.
        /// </summary>
        private void ChangeReturnPointButton_OnClick(object sender, RoutedEventArgs e)
        {
            var parameters = Parameters.ShallowClone();
            PickingReturnPoint = true;
            ChangeReturnPointButton.IsEnabled = false;
        }

        /// <summary>
        /// An empty name aborts. The store is read fresh from disk. CompareLogic ignoring Name
        /// rejects a set whose values match any stored set, under any name. A name clash needs
        /// confirmation. The save then drops every set with that name and appends the new one, so
        /// sets A, B saved as "B" become A, B (new). That set becomes active, is written, and is
        /// applied through Settings.
        /// </summary>
        private void SaveParametersButton_OnClick(object sender, RoutedEventArgs e)
        {

            var dlg = new GetTextDialog(Settings?.ActiveParameterSet);
            if (dlg.ShowDialog() == true)
            {
                if (string.IsNullOrEmpty(dlg.Text)) { 
                    return;
                }
                
                var currentMLSampleParams = new MLSampleOutput() {SampledParams=GetRoutingParameters(), SampledStartPoint = Parameters.StartPoint};
                currentMLSampleParams.SampledParams.Name= dlg.Text;
                var settings = _routingSettingsReader.ReadSettings(_parameter_sets_file_name);
                var parameterSets = settings.ParameterSets ?? new List<MLSampleOutput>();
                CompareLogic compare = new CompareLogic();
                compare.Config.IgnoreProperty<RoutingParameters>(x => x.Name);
                var set = parameterSets.FirstOrDefault(s=>compare.Compare(s,currentMLSampleParams).AreEqual);
                if (set!=null)
                {
                    MessageBox.Show("There already exists settings " + set.SampledParams.Name + " with the same parameters", "Settings", MessageBoxButton.OK);
                    return;
                }
                if (!parameterSets.Any(s => s.SampledParams.Name == dlg.Text) || 
                    MessageBox.Show("Overwrite existing?", "Settings", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    settings.ParameterSets = parameterSets.Where(s=>s.SampledParams.Name!=dlg.Text).Concat(new[] { currentMLSampleParams }).ToList();
                    settings.ActiveParameterSet = dlg.Text;
                    _routingSettingsWriter.WriteSettings(settings,_parameter_sets_file_name);
                    Settings = settings;
                }
            }
        }

        /// <summary>
        /// Removes every stored set named like the active one. The first remaining set becomes
        /// active, or null when none remain, and the store is written and applied through Settings.
        /// </summary>
        private void DeleteParametersButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Settings?.ActiveParameterSet == null) { return; }
            var settings = _routingSettingsReader.ReadSettings(_parameter_sets_file_name);
            var parameterSets = settings.ParameterSets ?? new List<MLSampleOutput>();
            if (parameterSets.Any(s => s.SampledParams.Name==Settings.ActiveParameterSet))
            {
                settings.ParameterSets = parameterSets.Where(s => s.SampledParams.Name != Settings.ActiveParameterSet).ToList();
                settings.ActiveParameterSet = settings.ParameterSets.FirstOrDefault()?.SampledParams.Name;
                _routingSettingsWriter.WriteSettings(settings, _parameter_sets_file_name);             
                Settings = settings;
            }
        }

        /// <summary>
        /// Runs the random-room Python script with cluster 5 * RoomClusterID (3 gives 15) and the
        /// deployed flag written as "True" or "False". The whole standard output is parsed as
        /// environment content and loaded the same way ReadParameters loads a file. On any failure,
        /// Parameters and the hint stay unchanged.
        /// </summary>
        private void GetNewRandomEnv()
        {
            var useDeployed = !UseExperimentalVersion;

            try
            {
                string python = @"C:\ProgramData\Anaconda3\envs\MLshape\python.exe";

                string file = @"C:\Projects\DataAugmentation\UnderFloorHeating\training_pipeline_modules\environment_generator\generate_random_room_data.py";
                string operation = "--clusterID " + (5 * RoomClusterID).ToString();
                operation += " --useDeployed " + (useDeployed).ToString();
                ProcessStartInfo start = new ProcessStartInfo();
                start.FileName = python;
                start.Arguments = string.Format("{0} {1}", file, operation);
                start.UseShellExecute = false;        
                start.RedirectStandardOutput = true;
                using (Process process = Process.Start(start))
                {
                    using (StreamReader reader = process.StandardOutput)
                    {
                        // ReadToEnd returns only when the script closes its output, so this call
                        // blocks the UI thread until the script finishes.
                        string scriptOutput = reader.ReadToEnd();
                        var ufh2DEnvParameters = _viewerParameterReader.ReadParametersFromContent(scriptOutput);
                        var parameters = _converter.GetAllRoutingVariables(ufh2DEnvParameters);
                        parameters.SetGridBuilder(_gridBuilder);
                        parameters.RequiresGridRegen = true;
                        Result = new UnderfloorHeatingRouterResult();
                        parameters.GridRegenerated += () => this.Dispatcher.Invoke(Draw);
                        parameters.RedrawRequired += () => this.Dispatcher.Invoke(Draw);
                        Parameters = parameters;
                        UseExperimentalVersion = !useDeployed;
                    }
                }
                
                IsNewParamSetNeeded = true;
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Raises Parameters and RoutingMethodID so bindings re-read them after the room is
        /// replaced.
        /// </summary>
        private void GetNewEnvButton_OnClickParametersButton_OnClick(object sender, RoutedEventArgs e)
        {
            GetNewRandomEnv();           
            OnPropertyChanged(nameof(Parameters));
            OnPropertyChanged(nameof(RoutingMethodID));
        }

        /// <summary>
        /// Sends the current room, serialized to JSON with reference loops ignored and quoted as a
        /// single argument, to the prediction script. Its output is split on ';' and each record
        /// becomes an MLSampleOutput whose name gets its index appended, so three records named X
        /// become X(0), X(1), X(2). These replace MLSampleParams, so the next run routes with all
        /// of them.
        /// </summary>
        private void GetParamsButton_OnClickParametersButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string python = @"C:\ProgramData\Anaconda3\envs\MLshape\python.exe";

                string file = @"C:\Projects\MLShapeRecognition\training_pipeline_modules\nn_model_prediction\predict_from_model.py";
                string environmentJson = JsonConvert.SerializeObject(_converter.GetEnvironmentParameters(Parameters), new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
                string operation = "--inputRoomJsonStr " + QuoteArgument(environmentJson);
                operation += " --useDeployed "+(!UseExperimentalVersion).ToString();
                ProcessStartInfo start = new ProcessStartInfo();
                start.FileName = python;
                start.Arguments = string.Format("{0} {1}", file, operation);
                start.UseShellExecute = false;        
                start.RedirectStandardOutput = true;
                using (Process process = Process.Start(start))
                {
                    using (StreamReader reader = process.StandardOutput)
                    {
                        string scriptOutput = reader.ReadToEnd();
                        var records = scriptOutput.Split(';');
                        List<MLSampleOutput> mlParams = new List<MLSampleOutput>();
                        for (int i = 0; i < records.Length; i++)
                        {
                            var mlParam = MLSampleOutputConverter.ConvertToMLSampleOutput(records[i], false);
                            mlParam.SampledParams.Name += "(" + i.ToString() + ")";
                            mlParams.Add(mlParam);
                        }
                        MLSampleParams = mlParams;
                    }
                }
                IsNewParamSetNeeded = false;
                SettingsComboBox.Text = "";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Wraps the argument in quotes following the common Windows convention, where backslashes
        /// are literal unless they come before a quote. Before a quote, the pending backslashes are
        /// doubled plus one; before other characters they are kept; trailing ones are doubled so
        /// the closing quote stays intact. For example, a\"b becomes "a\\\"b", C:\dir\ becomes
        /// "C:\dir\\", and null becomes "".
        /// </summary>
        private static string QuoteArgument(string argument)
        {
            var builder = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var c in argument ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                    builder.Append('\\', backslashes * 2 + 1);
                else
                    builder.Append('\\', backslashes);
                builder.Append(c);
                backslashes = 0;
            }
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }
    }
}
