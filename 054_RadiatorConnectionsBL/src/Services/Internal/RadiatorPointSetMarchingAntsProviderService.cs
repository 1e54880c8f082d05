/*
 * Builds a PointSet of candidate positions around a radiator: its reference point as the primary
 * point, plus nearby grid points as secondary points. If the radiator must leave its room and that
 * room is known, it samples a grid around the room outline. From that grid it keeps points outside
 * the room, in unrestricted rooms, and within a padding band. Otherwise it fills a square cost
 * grid oriented along the facing direction. In that grid, UpdateCost builds cumulative step costs
 * outward from seeded cells next to the center and re-relaxes neighbours whenever a cheaper path
 * appears. Cells whose total stays under MaxMarchingSteps become secondary points, and points
 * equal to the reference point are dropped.
 */
using MathNet.Spatial.Euclidean;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Utils.MathNet;

namespace RadiatorConnections.BL.Services.Internal;

public class RadiatorPointSetMarchingAntsProviderService : IRadiatorPointSetProviderService
{
    /// <summary>
    /// Budget on cumulative path cost: cells at or above it are not returned, and a cell whose
    /// cheapest neighbour already exceeds it is marked infinite.
    /// </summary>
    private static readonly float MaxMarchingSteps = 150;
    private static readonly float NormalStepsCost = 20;
    /// <summary>
    /// Replaces NormalStepsCost when UpdateCost's mustExitRoom flag is set; the marching search
    /// passes the apartment constraint into that flag.
    /// </summary>
    private static readonly float MustExitStepsCost = 10;
    /// <summary>
    /// Turned into a divisor in UpdateCost: with offset 100, 0.5 + 200/100 = 2.5 rounds away from
    /// zero to 3.
    /// </summary>
    private static readonly float DistanceFromWall = 200;
    /// <summary>
    /// Grid radius in cells is this times the sum of the SecSize components, e.g. SecSize (4,6)
    /// gives 15 cells and a 30x30 array.
    /// </summary>
    private static readonly float SearchAreaMultiplier = 1.5f;
    /// <summary>
    /// Cells in other rooms get a factor 1 + (steps / (600 / offset))^20; with offset 100 that is
    /// about 1 up to 6 steps, 2 at 6 and about 22.8 at 7.
    /// </summary>
    private static readonly float OutsideRoomCutOff = 600;
    private static readonly float PreferredDirMultiplier = 2;
    /// <summary>
    /// The direction bias starts only once the Manhattan step count exceeds this value.
    /// </summary>
    private static readonly int PreferredDirMultiplierApplyAfterSteps = 2;

    public PointSet AreaPointSetByRadiator(RadiatorPointSetProperties psetProps, IRoomFinder roomFinder = null)
    {
        // With no roomFinder, radiatorRoom is null and UpdateCost finds no room for any cell, so
        // every costed cell becomes infinite and only the four direct offsets and the seeds
        // remain.
        var radiatorRoom = roomFinder?.FindRoomInPt(psetProps.RefPoint);
        var constrainToApartament = radiatorRoom?.RouteTypeConstrain == RouteType.InsideApartment;

        if (psetProps.MustExitRoom && radiatorRoom != null)
        {
            return AreaPointSetByRoom(psetProps.RefPoint, psetProps.FacingDir, psetProps.SecSize, psetProps.SecOffset, psetProps.Offset, roomFinder, radiatorRoom);
        }

        var primaryDir2D = psetProps.FacingDir;
        Vector2D rightDir2D;
        // A near-zero facing vector cannot be normalized, so fixed axes are used; otherwise right
        // is facing turned a quarter turn clockwise, e.g. facing (0,1) gives right (1,0).
        if (primaryDir2D.Length < 0.00001)
        {
            primaryDir2D = new Vector2D(0, 1);
            rightDir2D = new Vector2D(1, 0);
        }
        else
        {
            primaryDir2D = primaryDir2D.Normalize();
            rightDir2D = new Vector2D(primaryDir2D.Y, -primaryDir2D.X);
        }

        var maxMarchingNumber = (int)Math.Round(SearchAreaMultiplier * (psetProps.SecSize.X + psetProps.SecSize.Y));
        // An array index is the offset plus maxMarchingNumber, so offsets -m to m-1 fit; a cell at
        // +m falls outside and UpdateCost ignores it.
        var arrayLength = maxMarchingNumber * 2;
        var secondaryInt2s = new List<ProxyPoint>();

        //Updates to less than 0 are discarded                                                                                                    //This is where the radiator is!
        var pointsArray = new (Int2 FromPrev, Point3D Coord, float Cost)[arrayLength, arrayLength];
        // First index is the offset along rightDir2D, second along primaryDir2D, and FromPrev
        // holds that same offset, which UpdateCost reads back as the cell's position. The center's
        // cost 0 keeps it out of neighbour lists, while the cost-1 seeds give the first UpdateCost
        // calls a neighbour.
        pointsArray[maxMarchingNumber, maxMarchingNumber] = (new Int2(0, 0), psetProps.RefPoint.ToPoint3D(), 0); //Esablish center
        //First 4
        pointsArray[maxMarchingNumber - 1, maxMarchingNumber] = (new Int2(-1, 0), psetProps.RefPoint.ToPoint3D(), 1);
        pointsArray[maxMarchingNumber + 1, maxMarchingNumber] = (new Int2(1, 0), psetProps.RefPoint.ToPoint3D(), 1);
        pointsArray[maxMarchingNumber, maxMarchingNumber - 1] = (new Int2(0, -1), psetProps.RefPoint.ToPoint3D(), 1);
        pointsArray[maxMarchingNumber, maxMarchingNumber + 1] = (new Int2(0, 1), psetProps.RefPoint.ToPoint3D(), 1);

        // Wall distance is measured in offsets and multiplied by this, giving distance / 100
        // whatever the offset; with offset 100, outsideRoomPenalty is 150 / 8 = 18.75.
        var scale = psetProps.Offset / 100f; //Scaled so that we can multiple this by mm values without messing up the costs
        var outsideRoomPenalty = scale * (MaxMarchingSteps / 8);

        // i (forward/back magnitude) is the outer loop and j (sideways) the inner one, so each
        // cell's neighbour toward the center already has a positive cost; neighbours.Min throws on
        // an empty list, so this order matters.
        for (var i = 0; i <= maxMarchingNumber; i++)
        for (var j = 0; j <= maxMarchingNumber; j++)
        {
            if (Math.Sqrt(j * j + i * i) > maxMarchingNumber) continue; //To make the shape a circle instead

            // The two unit offsets are not costed; their real positions one offset left/right and
            // forward/back are added directly.
            if (j + i <= 1) //Start with stepPoints that has a cost calculated
            {
                if (j + i == 0) continue; //Do nothing with the starting point

                //4 First points
                var nextPoint = new Point3D(psetProps.RefPoint.X + psetProps.Offset * (j * rightDir2D.X + i * primaryDir2D.X), psetProps.RefPoint.Y + psetProps.Offset * (j * rightDir2D.Y + i * primaryDir2D.Y), 0);
                secondaryInt2s.Add(new ProxyPoint(nextPoint));

                nextPoint = new Point3D(psetProps.RefPoint.X + psetProps.Offset * (-j * rightDir2D.X + -i * primaryDir2D.X), psetProps.RefPoint.Y + psetProps.Offset * (-j * rightDir2D.Y + -i * primaryDir2D.Y), 0);
                secondaryInt2s.Add(new ProxyPoint(nextPoint));
            }
            else
            {
                // The four sign combinations cover every quadrant; on an axis (i or j zero) two
                // combinations hit the same cell, which is simply recomputed.
                for (var n = -1; n <= 1; n += 2)
                for (var k = -1; k <= 1; k += 2)
                {
                    var rightMultiplier = Math.Sign(n) * j;
                    var secDirMultiplier = Math.Sign(k) * i;

                    //Recursive function that updates each point until stable
                    UpdateCost(pointsArray, arrayLength, maxMarchingNumber, rightMultiplier, secDirMultiplier, psetProps.RefPoint, primaryDir2D, rightDir2D, psetProps.Offset, scale, outsideRoomPenalty, radiatorRoom, roomFinder, constrainToApartament);
                }
            }
        }

        foreach (var coordinate in pointsArray)
        {
            // Drops unreached cells and the center (cost 0) and cells at or over the budget,
            // including infinite ones; the seeds, with cost 1, pass.
            if (coordinate.Cost <= 0 || coordinate.Cost >= MaxMarchingSteps) continue;
            secondaryInt2s.Add(new ProxyPoint(coordinate.Coord));
        }

        //Remove points that coincide with the radiator itself
        var primaryPoint = new ProxyPoint(psetProps.RefPoint.ToInt2());
        var psetReturn = new PointSet(primaryPoint);
        foreach (var point in secondaryInt2s)
        {
            if (point.Int2.X != primaryPoint.Int2.X || point.Int2.Y != primaryPoint.Int2.Y)
                psetReturn.SecondaryPoints.Add(point);
        }

        return psetReturn;
    }

    private PointSet AreaPointSetByRoom(Point2D refPoint, Vector2D facingDir, Int2 secSize, Int2 secOffset,
        int offset, IRoomFinder roomFinder, AutoRouterRoom radiatorRoom)
    {
        // radiatorRoom is non-null here; this method is reached from MustExitRoom only when a room
        // was found from RefPoint; without one, AreaPointSetByRadiator runs its marching search.
        var roomPoly = radiatorRoom.Area;
        var (topLeft, bottomRight) = roomPoly.GetAxisAlignedBoundingBox();
        var padding = 4.5 * offset;
        // Example: offset 100, bottomRight.X 1000 gives padding 450 and (1000 + 900) / 200 = 9.5,
        // which rounds to even 10, so sizeIter is 20 and j runs -10..10.
        var sizeIter = (int)Math.Round((bottomRight.X + 2 * padding) / (2 * offset)) * 2;
        var roomIter = (int)Math.Round((bottomRight.Y + 2 * padding) / (2 * offset)) * 2;
        var validPoints = new List<ProxyPoint>();

        // The grid is centred on topLeft with spacing offset; the loop body rejects points inside
        // the room, in no room, in restricted or inside-apartment rooms, or farther than padding
        // from the outline.
        for (var i = -roomIter / 2; i <= roomIter / 2; i++)
        {
            for (var j = -sizeIter / 2; j <= sizeIter / 2; j++)
            {
                var coord = new Point2D(topLeft.X + j * offset,
                    topLeft.Y + i * offset);
                if (roomPoly.EnclosesPoint(coord))
                    continue;

                var tempRoom = roomFinder?.FindRoomInPt(coord);
                if (tempRoom == null || tempRoom.IsRestrictedRoomType() ||
                    tempRoom.RouteTypeConstrain == RouteType.InsideApartment)
                    continue;

                if (coord.GetDistanceToOutline(roomPoly, out var _) > padding)
                    continue;

                validPoints.Add(new ProxyPoint(coord.ToPoint3D()));
            }
        }

        var primaryPoint = new ProxyPoint(refPoint.ToInt2());
        var psetReturn = new PointSet(primaryPoint);
        foreach (var point in validPoints)
        {
            if (point.Int2.X != primaryPoint.Int2.X || point.Int2.Y != primaryPoint.Int2.Y)
                psetReturn.SecondaryPoints.Add(point);
        }

        return psetReturn;
    }

    private void UpdateCost((Int2 FromPrev, Point3D Coord, float Cost)[,] pointsArray, int arrayLength,
        int maxDistance, int iFromCenter, int jFromCenter, Point2D refPoint, Vector2D primaryDir2D, Vector2D rightDir2D, int offset,
        float scale, float outsideRoomPenalty, AutoRouterRoom radiatorRoom, IRoomFinder roomFinder = null,
        bool mustExitRoom = false)
    {
        // Update this point according to position
        var costStep = mustExitRoom ? MustExitStepsCost : NormalStepsCost;
        // World position: refPoint plus iFromCenter offsets along rightDir2D and jFromCenter along
        // primaryDir2D, at z 0.
        var coordinate = new Point3D(refPoint.X + offset * (iFromCenter * rightDir2D.X + jFromCenter * primaryDir2D.X),
            refPoint.Y + offset * (iFromCenter * rightDir2D.Y + jFromCenter * primaryDir2D.Y), 0);

        var arrayPosI = iFromCenter + maxDistance;
        if (arrayPosI < 0 || arrayPosI >= arrayLength)
            return;
        var arrayPosJ = jFromCenter + maxDistance;
        if (arrayPosJ < 0 || arrayPosJ >= arrayLength)
            return;

        //Make a list of neighbours for this point
        var neighbours = new List<(Int2 coordinate, Point3D point, float cost)>();
        for (var i = -1; i <= 1; i++)
        {
            for (var j = -1; j <= 1; j++)
            {
                if (i == 0 && j == 0) continue; //The current point is not a neighbour
                // Only the four orthogonal cells can be neighbours; cells with cost 0 are left out
                // below, while infinite ones are kept.
                if (i != 0 && j != 0) continue; //Only the up down right left
                var posI = arrayPosI + i;
                var posJ = arrayPosJ + j;

                if (posI < 0 || posI >= arrayLength || posJ < 0 || posJ >= arrayLength)
                    continue;

                // Only the current cell itself is skipped; every adjacent cell counts as a
                // neighbour.
                if (posI == arrayPosI && posJ == arrayPosJ) continue; //The current point is never its own neighbour

                var neighbour = pointsArray[posI, posJ];
                if (neighbour.Cost > 0)
                {
                    neighbours.Add(neighbour);
                }
            }
        }

        // find smallest neighbour
        var smallestNeighbourCost = neighbours.Min(tuple => tuple.cost);
        
        // An over-budget cheapest path makes this cell infinite without room lookups; relaxation
        // from a cheaper neighbour can recompute it later.
        if (smallestNeighbourCost > MaxMarchingSteps)
        {
            pointsArray[arrayPosI, arrayPosJ] = (new Int2(iFromCenter, jFromCenter), coordinate, float.PositiveInfinity);
            return;
        }

        var stepsFromCenter = Math.Abs(iFromCenter) + Math.Abs(jFromCenter);
        // With the flag set the multiplier stays 1, so the cutoff factor is 1 plus a negligible
        // term.
        var constrainsMultiplier = !mustExitRoom ? stepsFromCenter : 1;
        var constrainMultiplierCutOff = 1 + Math.Pow(constrainsMultiplier / (OutsideRoomCutOff / offset), 20);

        var centerRoom = roomFinder?.FindRoomInPt(coordinate.ToPoint2D());
        //Make sure we dont go outside the area, or asign the penalty
        var distanceFromWall = centerRoom != null ? coordinate.ToPoint2D().GetDistanceToOutline(centerRoom.Area, out Point2D? _) / offset : 1000;
        distanceFromWall *= scale;
        float additionalCost = distanceFromWall < 1 ? outsideRoomPenalty : 0;

        var wallDistanceDivisor = Math.Round(0.5 + DistanceFromWall / offset, MidpointRounding.AwayFromZero);
        // With a divisor of 3, (d/3)^20 is about 0.0003 at d=2, 1 at 3 and about 315 at 4, so cost
        // climbs steeply away from the outline.
        distanceFromWall = Math.Pow(distanceFromWall / wallDistanceDivisor, 20);
        // Same room as the radiator gives 1, another room the penalty times the cutoff, and no
        // room infinity, which makes the cell unusable.
        var outOfAreaMultiplier = centerRoom == null ? double.PositiveInfinity : (radiatorRoom == centerRoom ? 1 : outsideRoomPenalty * constrainMultiplierCutOff);
        // Example: offset 100, same room, d=1.5 gives 20 + 1·(1 + ~0) = 21, so about seven such
        // steps fit under 150.
        var cost = (float)((costStep + outOfAreaMultiplier * (1 + distanceFromWall))) + additionalCost;
        if (stepsFromCenter > PreferredDirMultiplierApplyAfterSteps)
        {
            //Manipulate cost so that distance to center will be more present
            var distFromCenter = Math.Sqrt(iFromCenter * iFromCenter + jFromCenter * jFromCenter);
            var vectorFromCenter = new Vector2D(iFromCenter / distFromCenter, jFromCenter / distFromCenter);
            var angleFromDirection = Math.Abs(Vector2D.YAxis.AngleTo(vectorFromCenter).Degrees);
            // The angle is taken in grid coordinates, where the Y axis is the facing direction; at
            // 180 degrees the step cost doubles, at 150 it is multiplied by about 1.83.
            if (angleFromDirection > 120) //If directly opposite or +-60 to that
            {
                var additionalCostPerc = 1 + (angleFromDirection / 180) * (PreferredDirMultiplier - 1);
                cost = cost * (float)additionalCostPerc;
            }
        }

        // at last, add cost of the shortest path to get here
        cost += smallestNeighbourCost;

        (Int2, Point3D, float Cost) value = (new Int2(iFromCenter, jFromCenter), coordinate, cost);
        pointsArray[arrayPosI, arrayPosJ] = value;


        // Recursive loop that floods all neigbours that is further away then this neighbour
        foreach (var bestNeighbour in neighbours.Where(pc => pc.cost > cost))
        {
            // bestNeighbour.coordinate is that cell's FromPrev, i.e. its own offset from the
            // center.
            UpdateCost(pointsArray, arrayLength, maxDistance, bestNeighbour.coordinate.X, bestNeighbour.coordinate.Y, refPoint, primaryDir2D, rightDir2D, offset, scale, outsideRoomPenalty, radiatorRoom, roomFinder, mustExitRoom);
        }
    }

    /// <summary>
    /// Text dump of the grid: a header row of column indices, a row index at each line start, then
    /// 4-character cells: blank for cost 0 or less, OK under budget, four digits up to 999, K/M/B
    /// for thousands, millions and billions, and +INF above 1e12.
    /// </summary>
    private string CreateVisualization((Int2 FromPrev, Point3D Coord, float Cost)[,] pointsArray)
    {
        var draw = string.Empty;
        //Draw the array
        for (var i = -1; i < pointsArray.GetLength(0); i++)
        {
            draw += i >= 0 ? "\n" : string.Empty;
            for (var j = -1; j < pointsArray.GetLength(1); j++)
            {
                draw += j >= 0 ? " " : string.Empty;
                if (i == -1 && j == -1)
                {
                    draw += "X0Y0";
                    continue;
                }

                if (i == -1)
                {
                    draw += "X" + j.ToString("D3");
                    continue;
                }

                if (j == -1)
                {
                    draw += "Y" + i.ToString("D3");
                    continue;
                }

                //Get the actual cells
                var cell = pointsArray[i, j];
                var cost = cell.Cost;
                var cellText = cost <= 0 ? "    " : ((int)Math.Round(cost)).ToString("D4");
                if (cost > 0 && cost < MaxMarchingSteps)
                    cellText = " OK ";
                if (cost > 1000000000000)
                    cellText = "+INF";
                else if (cost >= 1000000000)
                    cellText = ((int)Math.Round(cost / 1000000000)).ToString("D3") + "B";
                else if (cost >= 1000000)
                    cellText = ((int)Math.Round(cost / 1000000)).ToString("D3") + "M";
                else if (cost >= 1000)
                    cellText = ((int)Math.Round(cost / 1000)).ToString("D3") + "K";

                draw += cellText;
            }
        }

        return draw;
    }
}
