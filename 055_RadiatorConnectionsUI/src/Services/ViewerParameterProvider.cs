/*
 * Loads viewer parameters from a JSON file whose path is given at construction, re-reading the
 * file on every GetParameters call. After deserialising, it prepares the data for the viewer: it
 * extrudes each obstacle downward, sets every room type's order weight to zero and numbers the
 * radiators. A blank path or a missing file yields null, and failures are traced rather than
 * thrown.
 */
using SyveRia.Models;
using MoreLinq;
using Newtonsoft.Json;
using RadiatorConnections.BL.Models;
using RadiatorConnections.UI.Interfaces;
using RadiatorConnections.UI.Models;
using RadiatorConnections.UI.ViewModels;
using System;
using System.IO;
using System.Linq;
using UnderfloorHeating.Common.Helpers;

namespace RadiatorConnections.UI.Services
{
    public class ViewerParameterProvider: IViewerParameterProvider
    {
        /// <summary>
        /// Fixed for the provider's lifetime; a null or whitespace value makes GetParameters return
        /// null.
        /// </summary>
        private string _filePath;

        public ViewerParameterProvider(string jsonPath)
        {
            _filePath = jsonPath;
        }

        public object GetParameters()
        {
            if (string.IsNullOrWhiteSpace(_filePath))
                return null;
            RadiatorConnectionsRouteViewerParameters viewerParameters = null;
            if (File.Exists(_filePath))
            {
                try
                {
                    var json = File.ReadAllText(_filePath);
                    // If parsing itself throws, the catch below leaves the result null.
                    viewerParameters = JsonConvert.DeserializeObject<RadiatorConnectionsRouteViewerParameters>(
                        json, new JsonSerializerSettings
                        {
                            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                            Converters = { new Polygon2DJsonConverter() }
                        });
                    // Unlike Radiators, Obstacles is not null-checked; a missing list throws and
                    // is traced.
                    viewerParameters.Parameters.Space.Obstacles.ForEach(obstacle =>
                    {
                        obstacle.ExtrudeBottom(200);
                    });
                    // Distinct keeps ToDictionary from throwing on repeated types, e.g. types A,
                    // B, A give {A: 0, B: 0}. Any weights read from the file are replaced.
                    viewerParameters.RoomOrderWeights = viewerParameters.Parameters.Space.Rooms.Select(room => room.Type).Distinct().ToDictionary(roomType => roomType, roomType => 0);
                    if (viewerParameters.Parameters.Radiators != null)
                    {
                        viewerParameters.Parameters.Radiators
                            .Select((radiator, index) => (radiator, index))
                            .ForEach(radiatorInfo =>
                            {
                                // The index is zero-based, so three radiators become R1, R2 and
                                // R3, overwriting any UserCode from the file.
                                radiatorInfo.radiator.UserCode = $"R{radiatorInfo.index + 1}";
                            });
                    }                       
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError($"Failed to load viewer parameters from '{_filePath}': {ex}");
                }
            }
            // If a step after deserialisation throws, the exception is traced and the object is
            // still returned, carrying only the changes made before the failure.
            return viewerParameters;
        }

        /// <summary>
        /// No metadata is provided; callers always get null.
        /// </summary>
        public object GetMeta() => null;

    }
}
