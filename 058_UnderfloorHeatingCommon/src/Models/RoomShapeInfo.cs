/*
 * Pairs a room shape description with a Uri string.
 */
using System;

namespace UnderfloorHeating.Common.Models
{
    public class RoomShapeInfo
    {
        #region Public Properties

        public string Description { get; set; }

        public string Uri { get; set; }

        #endregion
    }
}
