using SyveRia.Enums;

namespace SyveRia.Models
{
    /// <summary>
    /// The user's settings for an underfloor-heating room fill: spacings, clearances, the wanted
    /// pattern and the time limits. A room read without user settings (the UFH viewer's room
    /// files) routes with the defaults: 200 mm spacing, 100 mm near external walls, 50 mm from
    /// the walls and a 2 s search.
    /// </summary>
    public class UserParameters
    {
        public double PipeDistance { get; set; } = 200;
        public double ThickerPipeDistance { get; set; } = 100;
        public bool ThickerPipingNearExternalWall { get; set; }
        public double DistanceFromWall { get; set; } = 50;
        public double ColdAreaDistance { get; set; }
        public double MaxAvailablePipeLength { get; set; }
        public double MaxSpaceArea { get; set; }
        public bool FlagEvenPipeDistance { get; set; }
        public bool UseEntryPoint { get; set; }
        public RoutingPattern TargetRoutingPattern { get; set; }
        public int MaxSearchTimeMS { get; set; } = 2000;
        public int MaxTimeOutMS { get; set; }
    }
}
