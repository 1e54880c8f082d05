using BelviLix.AutoDesign.ML.Core.Utils;
using System;
using UnderfloorHeating.Common.Models;
using BelviLix.AutoDesign.Models;

namespace BelviLix.AutoDesign.ML.Core.Utils
{
    /// <summary>
    /// Type conversion
    /// </summary>
    /// <param name="obj">Object to convert</param>
    /// <param name="to">Type of output</param>
    public delegate object TypeConversion(object obj, Type to);

    /// <summary>
    /// Type Extensions
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Conversion to legacy
        /// </summary>
        private static TypeConversion conversion;

        /// <summary>
        /// Converts from MADParameter to legacy
        /// </summary>
        /// <param name="parameter">Object to convert</param>
        /// <returns>Object of legacy type</returns>
        internal static BranchAndBoundRouteParameters ToLegacy(this MADParameter parameter) =>
            (BranchAndBoundRouteParameters)conversion(parameter, typeof(BranchAndBoundRouteParameters));

        /// <summary>
        /// Sets injected method as method to convert <see cref="MADParameter"/> to <see cref="BranchAndBoundRouteParameters"/>
        /// </summary>
        /// <param name="method">Method to set</param>
        public static void SetMADParameterToLegacyConversionMethod(TypeConversion method) => conversion = method;
    }
}
