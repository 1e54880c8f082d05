using System;
using System.Collections.Generic;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Models
{
    /// <summary>
    /// A device that pipes are routed to, with its numbered connection points.
    /// </summary>
    public class Terminal
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string UserCode { get; set; }
        public string Description { get; set; }
        public Point3D CenterPosition { get; set; }
        public List<TerminalConnection> Connections { get; set; } = new List<TerminalConnection>();

        /// <summary>The connection in the given slot, or null when the terminal has none there.</summary>
        protected TerminalConnection GetConnection(int index) => index < Connections.Count ? Connections[index] : null;

        /// <summary>Puts the connection in the given slot, adding empty slots before it as needed.</summary>
        protected void SetConnection(TerminalConnection connection, int index)
        {
            while (Connections.Count <= index) Connections.Add(null);
            Connections[index] = connection;
        }
    }
}
