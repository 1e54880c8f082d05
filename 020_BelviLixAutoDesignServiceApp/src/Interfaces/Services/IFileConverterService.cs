using BelviLix.AutoDesign.Common.Exceptions;

namespace BelviLix.AutoDesign.ServiceApp.Interfaces.Services
{
    /// <summary>
    /// Failure can surface either as a false result or as a thrown MADException.
    /// </summary>
    internal interface IFileConverterService
    {
        /// <summary>
        /// Converts the desired file to an xml file if the file is supported else shows an error message
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns><c>true</c> If successful</returns>
        /// <exception cref="MADException"></exception>
        bool TryConvertFile(string filePath);
    }
}
