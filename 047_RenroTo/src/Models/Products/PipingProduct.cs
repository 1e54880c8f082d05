using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using Qdraw;
using MC4;

namespace RenroTo.Models.Products
{
    /// <summary>
    /// Base for piping products such as pipes and valves. Provides checks on the connection ports
    /// 301 and 302.
    /// </summary>
    public class PipingProduct : Product
    {
        /// <summary>Determines if the product has a 90 degree angle connections between its ports (301 and 302)</summary>
        /// <returns>True if the angle is 90 degrees, false otherwise</returns>
        protected bool IsPipeAngle90Degrees()
        {
            // The && short-circuits, so the orientation is only read when at least two points
            // exist and indexes 0 and 1 are present.
            return GetPipeConnections(out CQmdConnectionPoint[] connectionPointArray) &&
                   CommonUtils.GetPortOrientation(connectionPointArray[0], connectionPointArray[1]) == ConnectionPortOrientation.RightAngle;
        }

        /// <summary>Get the first ever available connections between port 301 and 302 for the releated Qmodel of a type piping i.e. pipes and valves</summary>
        /// <returns>True if the connections are available, otherwise false</returns>
        protected bool GetPipeConnections(out CQmdConnectionPoint[] connectionPointArray)
        {
            connectionPointArray = GetConnectionPointsFromModel(301, 302);
            // A null array or fewer than two points counts as no connection. Only the first two
            // points are used by callers.
            if (connectionPointArray == null || connectionPointArray.Length < 2)
            {
                return false;
            }

            return true;
        }
    }
}
