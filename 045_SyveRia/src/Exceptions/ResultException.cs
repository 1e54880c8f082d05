using System.Collections.Generic;
using SyveRia.Models.Geometry;

namespace SyveRia.Exceptions
{
    /// <summary>
    /// An exception that may be thrown by the router if it has found a result.
    /// </summary>
    public class ResultException : SyveRiaException
    {
        #region Result

        /// <summary>
        /// Path in grid coordinates with its cost; cost may be null when no cost was computed.
        /// </summary>
        public (List<Int2> path, double? cost) Result { get; }

        #endregion

        #region NrResults

        /// <summary>
        /// How many results were supposed to be overwritten by this one. If not set this will be 1.
        /// </summary>
        public int NrResults { get; }

        #endregion

        /// <inheritdoc/>
        public ResultException(List<Int2> path, double? cost, int nrResults = 1) : base()
        {
            // The default of 1 means this result replaces a single pending result.
            Result = (path, cost);
            NrResults = nrResults;
        }
    }
}
