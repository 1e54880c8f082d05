/*
 * Shortens a pipe route by merging each run of non-bend parts into one straight segment, with
 * bends kept between the runs. It then handles bends whose in and out directions are parallel: it
 * cuts out loops that return to their start, or rebuilds the stretch as a straight segment and a
 * bend. If that changes a part after the first, merging runs again.
 */
using System.Collections.Generic;
using System.Linq;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Piping;

namespace SyveRia.Services.Piping
{
	public class PipeworkRouteSimplifier : IPipeworkRouteSimplifier
	{
    /// <summary>
    /// Lists with fewer than two parts are returned unchanged, as the same instance.
    /// </summary>
    public List<IPipeworkPart> SimplifyRoute(List<IPipeworkPart> pathParts)
    {
      if (pathParts.Count < 2)
        return pathParts;

      var simplifiedPath = SimplifyRouteInternal(pathParts);

      CleanOverlappingParts(simplifiedPath, out var resimplify);
      if (resimplify)
        simplifiedPath = SimplifyRouteInternal(simplifiedPath);

      return simplifiedPath;
    }

    /// <summary>
    /// Works on a copy, so the caller's list is left as it is. For example, [S1, S2, B1, S3]
    /// becomes [segment S1.start→S2.end, B1, segment S3.start→S3.end]. A bend at the head of the
    /// remaining parts is copied over with no segment before it.
    /// </summary>
    private List<IPipeworkPart> SimplifyRouteInternal(List<IPipeworkPart> pathParts)
    {
      var parts = pathParts.ToList();
      var simplified = new List<IPipeworkPart>();

      while (parts.Count > 0)
      {
        var bendIndex = parts.FindIndex(part => part.Type == PipeworkPartType.Bend);
        if (bendIndex == -1)
        {
          simplified.Add(new PipeSegment
          {
            StartPoint = parts.First().StartPoint,
            EndPoint = parts.Last().EndPoint
          });
          parts.Clear();
          continue;
        }

        if (bendIndex > 0)
        {
          simplified.Add(new PipeSegment()
          {
            StartPoint = parts.First().StartPoint, 
            EndPoint = parts.ElementAt(bendIndex-1).EndPoint
          });
        }
        simplified.Add(parts.ElementAt(bendIndex));
        parts.RemoveRange(0, bendIndex+1);
      }

      return simplified;
    }

    private void CleanOverlappingParts(List<IPipeworkPart> parts, out bool resimplify)
    {
      resimplify = false;
      // previousBend starts at 0, so on the first bend the old head is the route's first part,
      // which need not be a bend.
      int lastBend = 0;
      int previousBend = 0;
      int index = -1;
      do
      {
        index = parts.FindIndex(lastBend, part => part.Type == PipeworkPartType.Bend);
        if (index != -1)
        {
          if (parts[index] is PipeBend bend && bend.InDir.IsParallelTo(bend.OutDir))
          {
            var oldHead = parts[previousBend];
            var nextBendIndex = parts.FindIndex(index+1, part => part.Type == PipeworkPartType.Bend);
            if (nextBendIndex == -1)
              goto cycle;
            var nextBend = parts[nextBendIndex] as PipeBend;
            if (nextBend != null)
            {
              // If the next bend starts within 0.001 of where the old head started, the route has
              // looped back. Everything from the old head through the next bend is removed.
              if (nextBend.StartPoint.ToPoint3D().DistanceTo(oldHead.StartPoint.ToPoint3D()) < 0.001)
              {
                for (int i = nextBendIndex; i >= previousBend; i--)
                  parts.RemoveAt(i);
                resimplify = previousBend != 0;
                goto cycle;
              }
            }
            if(bend.EndPoint.ToPoint3D().DistanceTo(nextBend.StartPoint.ToPoint3D()) < bend.EndPoint.ToPoint3D().DistanceTo(oldHead.StartPoint.ToPoint3D())) // Compare distance with previous start point, if is the endpoint of our PipeBend is closer then it is the next one to process
            {
              // Keeps the old head and replaces what follows, up to the next bend, with a segment
              // from the old head's start to the next bend's start. A new bend at that point
              // leaves along the next bend's out direction.
              for (int i = nextBendIndex; i > previousBend; i--)
                parts.RemoveAt(i);
              var segment = new PipeSegment()
              {
                StartPoint = oldHead.StartPoint,
                EndPoint = nextBend.StartPoint
              };
              var bendEnd = new PipeBend(segment.EndPoint, segment.Direction, segment.EndPoint, nextBend.OutDir);
              var insert = lastBend;
              parts.Insert(insert++, segment);
              parts.Insert(insert++, bendEnd);
            }
            else if(bend.EndPoint.ToPoint3D().DistanceTo(nextBend.StartPoint.ToPoint3D()) > bend.EndPoint.ToPoint3D().DistanceTo(oldHead.StartPoint.ToPoint3D()))
            {
              for (int i = nextBendIndex; i >= previousBend; i--)
                parts.RemoveAt(i);
              var insert = previousBend;
              if (previousBend != 0)
              {
                var parent = (PipeBend)oldHead;
                var bendEnd = new PipeBend(parent.StartPoint, parent.InDir, parent.EndPoint, nextBend.InDir);
                parts.Insert(insert++, bendEnd);
              }
              var segment = new PipeSegment()
              {
                StartPoint = oldHead.StartPoint,
                EndPoint = nextBend.StartPoint
              };
              parts.Insert(insert++, segment);
              parts.Insert(insert++, nextBend);
            }
          }
          cycle:
          previousBend = index;
          lastBend = index + 1;
        }

      } while (index != -1);
    }
	}
}
