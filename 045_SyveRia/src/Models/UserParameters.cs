using SyveRia.Enums;

namespace SyveRia.Models
{
    /// <summary>
    /// The user's settings for an underfloor-heating room fill: spacings, clearances, the wanted
    /// pattern and the time limits.
    /// </summary>
    public class UserParameters
    {
        public double PipeDistance { get; set; }
        public double ThickerPipeDistance { get; set; }
        public bool ThickerPipingNearExternalWall { get; set; }
        public double DistanceFromWall { get; set; }
        public double ColdAreaDistance { get; set; }
        public double MaxAvailablePipeLength { get; set; }
        public double MaxSpaceArea { get; set; }
        public bool FlagEvenPipeDistance { get; set; }
        public bool UseEntryPoint { get; set; }
        public RoutingPattern TargetRoutingPattern { get; set; }
        public int MaxSearchTimeMS { get; set; }
        public int MaxTimeOutMS { get; set; }
    }
}
