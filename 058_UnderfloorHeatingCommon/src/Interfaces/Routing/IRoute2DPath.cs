namespace UnderfloorHeating.Common.Interfaces.Routing
{
    using System.Collections.Generic;
    using MathNet.Spatial.Euclidean;

    /// <summary>
    /// Interface for the output of the Route Construction Engine. Holds the result of the heating pipe routing algorithm which is a list of 2d point.
    /// Also it involves the cost information of the route calculated by the routing algorithm.
    /// Solution is a feasible solution that meets all the constraints.
    /// </summary>
    public interface IRoute2DPath
    {
        /// <summary>
        /// Gets the cost of the solution. Which is the sum of the pipe lengths in cm. It is double value. Example: 12345.6789 cm.
        /// </summary>
        double Cost { get; }

        /// <summary>
        /// Gets the path of the solution. Which is a floor routing path in 2D space in a List of Point2D. The path contains the points of the floor routing pipe
        /// without the starting and the end points. The exact start and end points will be added later by the Web aplication. Path contains Y coordinates in
        /// an ordered fashion by the X coordinate incrementally by the pipe distance.
        /// </summary>
        List<Point2D> Path { get; }
    }
}
