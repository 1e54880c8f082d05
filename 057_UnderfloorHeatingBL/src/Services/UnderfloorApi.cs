/*
 * Calls a local HTTP service with Flurl to list room shapes, classify a room and fetch matching
 * routing parameter sets. Every call catches any exception and returns a fallback instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flurl.Http;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
   public class UnderfloorApi : IUnderfloorApi
   {
      private static string _psetUri = "http://localhost:60230/api/parametersets";
      private static string _roomShapesUri = "http://localhost:60230/api/roomshape";

      /// <summary>
      /// Sends a GET and reads the JSON list; on any failure the caller gets an empty list, not
      /// null.
      /// </summary>
      public async Task<List<RoomShapeInfo>> GetAvailableRoomShapes()
      {
         var roomShapes = new List<RoomShapeInfo>();
         try
         {
            roomShapes = await _roomShapesUri.GetAsync().ReceiveJson<List<RoomShapeInfo>>();
         }
         catch (Exception e)
         {
            // ignored
         }
         return roomShapes;
      }

      /// <summary>
      /// Posts the room's vertices, or an empty list if the room or its area is null, together with
      /// each obstacle's vertices and the optional test shape, to the parameter-set endpoint.
      /// Returns the raw response text, or null on failure.
      /// </summary>
      public async Task<string> GetRoomShapeAsync(AutoRouterRoom room, List<Obstacle> obstacles, string testRoomShape = null)
      {
         string roomShape = null;
         try
         {
            roomShape = await _psetUri.PostJsonAsync(new
               {
                  room = room?.Area?.Vertices ?? new List<MathNet.Spatial.Euclidean.Point2D>(),
                  obstacles = obstacles?.Select(o => o.Polygon2D.Vertices).ToList(),
                  testRoomShape = testRoomShape
               }).ReceiveString();
         }
         catch (Exception e)
         {
            // ignored
         }
         return roomShape;
      }

      /// <summary>
      /// Posts to the same endpoint as GetRoomShapeAsync with the installation type and an optional
      /// count limit. The room's area points are converted to MathNet points. Returns null, not an
      /// empty list, on failure.
      /// </summary>
      public async Task<List<RoutingParameters>> GetMatchingParametersAsync(bool isRowInstallation, AutoRouterRoom room, List<Obstacle> obstacles, int? maxCount)
      {
         List<RoutingParameters> parameters = null;
         try
         {
            parameters = await _psetUri.PostJsonAsync(new
               {
                  isRowInstallation = isRowInstallation,
                  maxCount = maxCount,
                  room = room?.AreaPoints.Select(p => new MathNet.Spatial.Euclidean.Point2D(p.X, p.Y)).ToList() ?? new List<MathNet.Spatial.Euclidean.Point2D>(),
                  obstacles = obstacles?.Select(o => o.Polygon2D.Vertices.ToList()).ToList()
               }).ReceiveJson<List<RoutingParameters>>();
         }
         catch (Exception e)
         {
            // ignored
         }
         return parameters;
      }
   }
}
