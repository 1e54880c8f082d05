/*
 * Converts a terminal into a legacy Radiator, taking its size and centre from the geometry's
 * bounding box and its connections from the first supply and the first return connection points.
 */
using System;
using System.Linq;
using RadiatorConnections.BL.Models;
using SyveRia.Adapter.Extensions.Legacy;
using SyveRia.Adapter.Extensions.MAD;
using SyveRia.Adapter.Extensions.MAD.Data.Parameter;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;

namespace SyveRia.Adapter.Extensions.Data.Parameter;

public static class TerminalExtensions
{
    public static Radiator ToLegacyRadiator(this ITerminal terminal)
    {
        var (size, offset) = terminal.Geometry.GetSizeAndOffset();
        var supplyConnection = terminal.ConnectionPoints.FirstOrDefault(cp => cp.Type.IsSupply());
        var returnConnection = terminal.ConnectionPoints.FirstOrDefault(cp => cp.Type.IsReturn());

        // Id falls back to a new random Guid when the terminal id does not parse as a Guid, while
        // UserCode keeps the id text. The centre is the minimum corner plus half the size, so
        // offset (100,200,0) and size (600,50,400) give (400,225,200).
        return new Radiator
        {
            Id =  Guid.TryParse(terminal.Id, out var id) ? id : Guid.NewGuid(),
            UserCode = terminal.Id,
            Description = terminal.Description,
            Size = size.ToPoint3D(),
            CenterPosition = new(offset.X + size.X/2, offset.Y + size.Y/2, offset.Z + size.Z/2),
            SupplyConnection = supplyConnection.ToLegacyConnection(),
            ReturnConnection = returnConnection.ToLegacyConnection(),
            RotationAngleDeg = 0,
        };
    }
}
