/*
 * Stores a room shape string under a Guid and a project id.
 */
using System;

namespace UnderfloorHeating.Common.Models
{
    public class RoomShapeModel
    {
        #region Public Properties

        public Guid Id { get; set; }
        public string ProjectId { get; set; }
        public string Shape { get; set; }
      
    
        #endregion
    }
}
