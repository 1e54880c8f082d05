using MathNet.Spatial.Euclidean;

namespace SyveRia.Models
{
    /// <summary>
    /// A pipe connection point of a terminal: where it is, which way it faces, its size and flow.
    /// </summary>
    public class TerminalConnection
    {
        public Point3D Position { get; set; }
        public Point3D Direction { get; set; }
        public double Size { get; set; }
        public double Flow { get; set; }
    }
}
