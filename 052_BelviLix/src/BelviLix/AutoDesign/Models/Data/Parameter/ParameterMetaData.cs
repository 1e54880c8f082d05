using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using System;
using System.Linq;

namespace BelviLix.AutoDesign.Models.Data.Parameter
{
    /// <summary>
    /// Request bookkeeping without DataContract attributes.
    /// </summary>
    public class ParameterMetaData : IParameterMetaData
    {
        /// <summary>
        /// The json data id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The token from the extra data
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// The time the request was sent to the service
        /// </summary>
        public DateTime? RequestTime { get; set; }

        /// <summary>
        /// The timestamp when the service received the request
        /// </summary>
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// The timestamp when the service responded to the request
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// The total time it took to process the request
        /// </summary>
        public TimeSpan Duration => !StartTime.HasValue || StartTime == default(DateTime) || !EndTime.HasValue || EndTime == default(DateTime) ? TimeSpan.Zero : EndTime.Value - StartTime.Value;
    }
}
