/*
 * Holds routing performance metrics as a list of string and long pairs, exchanged through a data
 * contract.
 */
using System.Collections.Generic;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models;

namespace BelviLix.AutoDesign.Models.Data.Result
{
    [DataContract(Name = "RoutingPerformanceMetrics", Namespace = "", IsReference = false)]
    public class RoutingPerformanceMetrics : IRoutingPerformanceMetrics
    {
        /// <summary>
        /// The member is required, and because default values are not emitted, a null list is left
        /// out when written.
        /// </summary>
        [DataMember(EmitDefaultValue = (false), IsRequired = (true), Name = "MethodInvocationTotalTimes")]
        public List<(string, long)> MethodInvocationTotalTimes { get; set; }
    }
}
