using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Parameter;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Utils;

namespace BelviLix.AutoDesign.Logic.Extensions
{
    /// <summary>
    /// What the router needs on the MAD models: a deep copy, the metadata a run fills in, the
    /// engine generation of a design domain and the log level of a validation severity.
    /// </summary>
    public static class MADModelExtensions
    {
        /// <summary>
        /// A deep copy made through the data contract JSON form, so the copy holds only what a
        /// request can carry.
        /// </summary>
        public static MADParameter MADClone(this IMADParameter parameter) =>
            parameter?.SerializeToJSONUsingDataContracts().DeserializeFromJSONUsingDataContracts<MADParameter>();

        /// <summary>
        /// Gives the parameter metadata with its id and the run's start time where they are missing.
        /// </summary>
        public static void FillMissingMetaData(this MADParameter parameter)
        {
            parameter.MetaData ??= new ParameterMetaData();
            parameter.MetaData.Id ??= parameter.Id;
            parameter.MetaData.StartTime ??= DateTime.UtcNow;
        }

        /// <summary>
        /// Gives the result metadata with the parameter's design domain and start time, and the end
        /// time, where they are missing.
        /// </summary>
        public static void FillMissingMetaData(this MADResult result, MADParameter parameter)
        {
            result.MetaData ??= new ResultMetaData();
            if (result.MetaData.DesignDomain == DesignDomain.None && parameter.Options != null)
                result.MetaData.DesignDomain = parameter.Options.DesignDomain;
            result.MetaData.StartTime ??= parameter.MetaData?.StartTime;
            result.MetaData.EndTime ??= DateTime.UtcNow;
        }

        /// <summary>
        /// 1 for the domains the generation-1 (SyveRia) engines route, 2 for the generic domain of
        /// the generation-2 engine, 0 where no engine serves the domain.
        /// </summary>
        public static int GetEngineGeneration(this DesignDomain domain)
        {
            switch (domain)
            {
                case DesignDomain.RadiatorHeating:
                case DesignDomain.UnderfloorHeating:
                    return 1;
                case DesignDomain.Generic:
                    return 2;
                default:
                    return 0;
            }
        }

        public static ErrorLevel ToErrorLevel(this ValidationErrorSeverity severity)
        {
            switch (severity)
            {
                case ValidationErrorSeverity.Error:
                    return ErrorLevel.Error;
                case ValidationErrorSeverity.Warning:
                    return ErrorLevel.Warning;
                default:
                    return ErrorLevel.Info;
            }
        }
    }
}
