using System;

namespace UnderfloorHeating.BL.Enums
{
    // Enumeration für Segmenttypen
    [Flags]
    public enum RouteSegmentType
    {
        /// <summary>
        /// A flags enum, so a segment may carry several types at once; None is zero and must stay
        /// so for flag tests.
        /// </summary>
        None = 0,
        PatternTurn = 1 << 0,      // Muster-Wendung (bound)
        PatternStraight = 1 << 1,  // Muster-Gerade (bound)
        Generic = 1 << 2,          // Generisches Segment (unbound)
    }
}
