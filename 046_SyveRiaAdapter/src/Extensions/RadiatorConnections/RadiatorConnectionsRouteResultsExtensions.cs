/*
 * Converts the full set of radiator-connection results into a result object with one solution per
 * legacy result. It first picks supply and return connection types from the terminals, then writes
 * ML settings into each solution's metadata.
 */
namespace SyveRia.Adapter.Extensions.RadiatorConnections;

using System.Linq;
using global::RadiatorConnections.BL.Models.Results;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.ML.Common.Models.RadiatorConnections;

public static class RadiatorConnectionsRouteResultsExtensions
{
    public static IMADResult ToMAD(this RadiatorConnectionsRouteResults legacy, IMADParameter parameter)
    {
        // Takes the first supply type and the first return type found across all terminals'
        // connection points; if there is none, FirstOrDefault gives the enum's default value.
        ConnectionType supplyType = parameter.Space.Terminals.SelectMany((terminal) => terminal.ConnectionPoints.Select((cp) => cp.Type)).ToList().FirstOrDefault((ct) => ct.IsSupply());
        ConnectionType returnType = parameter.Space.Terminals.SelectMany((terminal) => terminal.ConnectionPoints.Select((cp) => cp.Type)).ToList().FirstOrDefault((ct) => ct.IsReturn());

        // A supply or return type of Undefined stops the conversion with InvalidOperationException
        // before any result is converted.
        if (supplyType == ConnectionType.Undefined || returnType == ConnectionType.Undefined)
            throw new System.InvalidOperationException("Appropriate connection types were missing.");

        // Confidence is 0 when MLMeta is null or is not RoutingParameters.
        var mlConfidence = (parameter.Options.MLMeta as RoutingParameters)?.ConfidenceLevel ?? 0f;

        return new MADResult()
        {
            Solutions = legacy.Results.ConvertAll((r) =>
            {
                var solution = r.ToMAD(supplyType, returnType) as RoutingSolution;
                solution.MetaData ??= new();
                // MLEnabled and the confidence level overwrite these fields in the metadata from
                // the per-result conversion, which keeps its Coverage and Score.
                solution!.MetaData!.MLEnabled = parameter.Options.MLEnabled;
                solution.MetaData!.MLConfidenceLevel = mlConfidence;
                return solution;
            })
        };
    }
}
