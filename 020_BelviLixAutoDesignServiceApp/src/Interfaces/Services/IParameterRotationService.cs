using BelviLix.AutoDesign.Common.Exceptions;

namespace BelviLix.AutoDesign.ServiceApp.Interfaces.Services
{
    /// <summary>
    /// Variation (Parameter Rotation) provider, for adding variation interface for items
    /// </summary>
    internal interface IParameterRotationService
    {
        /// <summary>
        /// Tries to create variations for an item by file path.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        bool TryCreateVariations(string filePath);
    }
}
