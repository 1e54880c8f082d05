using System.Collections.Generic;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Models.Data.Result
{
    /// <summary>
    /// Data contract for one routing result: its metadata and its routes.
    /// </summary>
    [DataContract(Name = "RoutingSolution", Namespace = "", IsReference = false)]
    public class RoutingSolution : IRoutingSolution
    {
        public RoutingSolution()
        {
            // Routes starts as an empty list so AddRoute works at once; MetaData stays null until
            // it is set.
            this.Routes = new List<Route>();
        }

        /// <summary>
        /// Extra meta data for the results.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "MetaData")]
        public RoutingSolutionMetaData MetaData { get; set; }
        /// <summary>
        /// Explicit interface members expose the concrete types through the read-only interfaces.
        /// </summary>
        [IgnoreDataMember]
        IRoutingSolutionMetaData IRoutingSolution.MetaData => MetaData;

        /// <summary>
        /// All the geometric routes contained within this solution.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Routes")]
        public List<Route> Routes { get; set; }
        [IgnoreDataMember]
        IEnumerable<IRoute> IRoutingSolution.Routes => this.Routes;

        /// <summary>
        /// Add a new route to this solution.
        /// </summary>
        /// <param name="r">Route to add.</param>
        public bool AddRoute(Route r)
        {
            // No null or duplicate check is made, and it always reports true.
            this.Routes.Add(r);

            return true;
        }
    }
}
