/*
 * Gives the developer panel its view of the route settings and results held in a
 * SharedValuesViewModel passed to the base constructor. Every property reads from or writes
 * straight to that shared object, so this class stores no state of its own. Any other view model
 * built on the same shared instance reads and writes the same values. Read-only properties show
 * picking state and results. Read/write properties let the panel adjust routing options and cost
 * factors.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace RadiatorConnections.UI.ViewModels
{
    public class DeveloperControlsViewModel : ViewModelBase
    {

        //CTOR 
        public DeveloperControlsViewModel(SharedValuesViewModel shared) 
            : base(shared) { }

        public Visibility DeveloperControlsVisibility
        { get => this.Shared.DeveloperControlsVisibility; }

        /// <summary>
        /// The picking flags and instruction text have no setter, so a binding cannot change them
        /// from this panel; they change only through the shared object.
        /// </summary>
        public bool PickingStartPoint
        {
            get => this.Shared.PickingStartPoint;
        }

        public bool PickingMainRouteGuideLinePick
        {
            get => this.Shared.PickingMainRouteGuideLine;
        }

        public bool PickingRadiatorOrdering
        {
            get => this.Shared.PickingRadiatorOrdering;
        }

        public string PickingRadiatorInstructionMessage
        {
            get => this.Shared.PickingRadiatorInstructionMessage;
        }

        public string RadiatorOrderDescription
        {
            get => this.Shared.RadiatorOrderDescription;
        }

        public bool IsSameSystemDirection
        {
            get => this.Shared.IsSameSystemDirection;
            // The setter writes through to the shared instance, so a toggle here is seen at once
            // by any other view using the same instance.
            set => this.Shared.IsSameSystemDirection = value;
        }

        public bool ShowReturnRouteOption
        { get => this.Shared.ShowReturnRouteOption; }

        public bool ShowOrder
        {
            get => this.Shared.ShowOrder;
            set => this.Shared.ShowOrder = value;
        }

        public bool ShowHeatmap
        {
            get => this.Shared.ShowHeatmap;
            set => this.Shared.ShowHeatmap = value;
        }

        public bool InvertOrder
        {
            get => this.Shared.InvertOrder;
            set => this.Shared.InvertOrder = value;
        }

        public Visibility SpinnerVisibility
        { get => this.Shared.SpinnerVisibility; }

        public Visibility ResultVisibility
        {
            get => this.Shared.ResultVisibility;
        }

        public Brush FoundBrush
        {
            // A new SolidColorBrush is built on every read: light green when RouteFound is true,
            // red when it is false.
            get => new SolidColorBrush(this.Shared.RouteFound ? Colors.LightGreen : Colors.Red);
        }

        public string FoundText
        {
            get => this.Shared.FoundText;
        }

        public string TotalTime
        {
            get => this.Shared.TotalTime;
        }

        public ListCollectionView RoomOrderWeights
        {
            // The collection view comes from the shared object; this class neither builds nor
            // refreshes it.
            get => this.Shared.RoomOrderWeights;
        }

        public ListCollectionView RoomCosts
        {
            get => this.Shared.RoomCosts;
        }

        public bool AddGuideLinesUnderRadiators
        {
            get => this.Shared.AddGuideLinesUnderRadiators;
            set => this.Shared.AddGuideLinesUnderRadiators = value;
        }
        public bool PreferWalls
        {
            get => this.Shared.PreferWalls;
            set => this.Shared.PreferWalls = value;
        }
        public bool RadiatorBias
        {
            get => this.Shared.RadiatorBias;
            set => this.Shared.RadiatorBias = value;
        }
        public double PreferWallsFactor
        {
            // Numeric setters pass the value on unchanged, with no range check in this class.
            get => this.Shared.PreferWallsFactor;
            set => this.Shared.PreferWallsFactor = value;
        }

        public int GridLength
        {
            // GridLength and RougherGridLength are separate values, each read and written on its
            // own here.
            get => this.Shared.GridLength;
            set => this.Shared.GridLength = value;
        }

        public int RougherGridLength
        {
            get => this.Shared.RougherGridLength;
            set => this.Shared.RougherGridLength = value;
        }

        public double BendFactor
        {
            get => this.Shared.BendFactor;
            set => this.Shared.BendFactor = value;
        }

        public double ObstacleCostFactor
        {
            get => this.Shared.ObstacleCostFactor;
            set => this.Shared.ObstacleCostFactor = value;
        }

    }
}
