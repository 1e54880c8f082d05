/*
 * Stores a boolean grid as nested lists, with status, description, Guid and project id. The empty
 * constructor allows object initializers.
 */
using System;
using System.Collections.Generic;

namespace UnderfloorHeating.Common.Models
{
    public class RoomMatrixModel
    {
        #region Public Properties

        public List<List<bool>> Model { get; set; }

        public ModelStatus Status { get; set; }

        public string Description { get; set; }

        public Guid Id { get; set; }

        public string ProjectId { get; set; }

        #endregion

        #region Public Constructors

        public RoomMatrixModel()
        {
            
        }
     
        #endregion

    }
}
