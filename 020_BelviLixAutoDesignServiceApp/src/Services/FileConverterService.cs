/*
 * Converts a JSON parameter file into legacy files written next to it. The file is read and
 * deserialized with data contracts, and the preparation service runs on it. Legacy route
 * parameters are then written to "<name>_legacy.json" and, when present, user parameters to
 * "<name>_legacy.user". Every exception is logged and turned into a false result, so callers see
 * only a boolean.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Utils;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Parameter;
using BelviLix.AutoDesign.Models.Preparations.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Enums.Internal;
using BelviLix.AutoDesign.ServiceApp.Extensions.Internal;
using BelviLix.AutoDesign.ServiceApp.Interfaces.Services;
using SyveRia.Adapter.Services;
using Newtonsoft.Json;
using System;
using System.IO;

namespace BelviLix.AutoDesign.ServiceApp.Services
{
    internal class FileConverterService : IFileConverterService
    {
        private IAppServices Services;
        private IMADParameterPreparationService preparations;

        public FileConverterService(IAppServices services, IMADParameterPreparationService preparations)
        {
            this.Services = services;
            this.preparations = preparations;
        }

        public bool TryConvertFile(string filePath)
        {
            try
            {
                // GetJson throws ArgumentException for an empty path or a missing file, and the
                // catch below turns that into false.
                var madParameter = SerializationUtils.DeserializeFromJSONUsingDataContracts<MADParameter>(GetJson(filePath));
                // Example: "C:\data\plan.mad" becomes "C:\data\plan_legacy", and each output adds
                // its own extension.
                var legacyPath = GetLegacyFilePath(filePath);

                // Preparation runs before conversion, so the converter reads the prepared
                // parameter.
                preparations.Prepare(madParameter);

                var routeParameters = MADParameterToLegacyConverter.GetLegacyRouteParameters(madParameter);
                // Without route parameters nothing is written, not even the user file.
                if (routeParameters == null) return false;

                if (!SerializeToFile(routeParameters, legacyPath + ".json"))
                    return false;

                var userParameters = MADParameterToLegacyConverter.GetLegacyUserParameters(madParameter);
                // Missing user parameters are not an error. Only the route file is then written.
                if (userParameters != null)
                {
                    return SerializeToFile(userParameters, legacyPath + ".user");
                }

                return true;
            }
            catch (Exception ex)
            {
                // A MADException is logged as it is. Any other exception is wrapped as an
                // unspecified error first.
                var exception = ex as MADException ?? this.Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.UNSPECIFIED_ERROR, ex);
                this.Services.Logger.LogException(exception);
                return false;
            }
        }

        private string GetJson(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentException("Argument cannot be null", nameof(filePath));

            if (!File.Exists(filePath))
                throw new ArgumentException($"The file '{filePath}' doesn't exist!", nameof(filePath));
            
            return File.ReadAllText(filePath);
        }

        private static string GetLegacyFilePath(string madPath)
        {
            var path = Path.GetDirectoryName(madPath);
            var fileName = Path.GetFileNameWithoutExtension(madPath);

            return path + '\\' + fileName + "_legacy";
        }

        private static bool SerializeToFile(object legacy, string filePath)
        {
            if (legacy == null)
                throw new ArgumentException("Argument cannot be null", nameof(legacy));

            // ReferenceLoopHandling.Ignore skips a property that would point back into an object
            // already being written, instead of throwing.
            var responseJson = SerializationUtils.SerializeToJSON(legacy, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
            // Passing false for append overwrites any existing file. This method either returns
            // true or throws.
            using (StreamWriter file = new StreamWriter(filePath, false))
            {
                file.Write(responseJson);
                file.Flush();
                file.Close();
            }
            return true;
        }
    }
}
