/*
 * Provides the helpers around Brinebex provisions. It reads handles and part notes from the active
 * drawing, checks a pipe selection's spacing and materials, and derives spacing, side vector and
 * diameter from the pipes. It also writes provision data onto drawing objects as xrecords. The
 * validation helpers return false and can show an info message instead of throwing. The geometry
 * helpers compare the first two pipes at the points on their lines that lie closest to the wall
 * start point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using DalneNex.Connect.AutoCAD.Brinebex.Input;
using DalneNex.Connect.AutoCAD.Brinebex.Model;
using DalneNex.Connect.AutoCAD.Brinebex.Serialization;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Enums;
using Newtonsoft.Json;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    // The one XDataUtils of the Connect code (031).
    using XDataUtils = DalneNex.Connect.AutoCAD.Utils.XDataUtils;

    public static class BrinebexUtils
    {
        /// <summary>
        /// Material codes accepted by PipeSelectionMaterialsAreSupported and listed in its
        /// messages; the comparison is case-sensitive, so "cu" fails while "Cu" passes.
        /// </summary>
        private static List<string> SupportedMaterials { get; } = new List<string>() { "Cu", "Fe", "FeZn", "Comp", "PEX" };

        /// <summary>
        /// Overload that discards the prompt result and returns only the handle, or null when the
        /// selection is not completed.
        /// </summary>
        public static string GetHandle()
        {
            return GetHandle(out _);
        }

        /// <summary>
        /// Prompts the active document's editor for a single object and returns the first object's
        /// handle as uppercase hexadecimal text, for example handle value 255 becomes "FF"; the raw
        /// prompt result is passed out so callers can inspect its status.
        /// </summary>
        public static string GetHandle(out PromptSelectionResult selectionResult)
        {
            selectionResult = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetSelection(new PromptSelectionOptions() { SingleOnly = true });
            if (selectionResult.Status != PromptStatus.OK)
            {
                // Cancelled or failed prompts give null rather than an exception.
                return null;
            }

            var objectId = selectionResult.Value.GetObjectIds().FirstOrDefault();
            return objectId.Handle.Value.ToString("X");
        }

        /// <summary>
        /// Reads the part's note attribute through MagiCOM and trims surrounding whitespace; a null
        /// note stays null.
        /// </summary>
        public static string GetNote(MagiCOM magicom, string handle)
        {
            magicom.GetPartAtt(handle, "/Part/Void/Note", out var note);
            return note?.Trim();
        }

        public static bool IsBelviLixLoaded()
        {
            // The check is delegated to the shared MagiComUtils instance together with a fixed API
            // version number.
            var magiComUtils = MagiComUtils.GetMagiComUtilsInstance();
            int apiVersionNumber = 20192200;
            return magiComUtils.IsBelviLixLoaded(apiVersionNumber);
        }

        /// <summary>
        /// Returns the spacing between the first two pipes, measured between the points on each
        /// pipe's unbounded line that are closest to the wall start and rounded to a whole number;
        /// with fewer than two pipes it returns PipeSelection.DefaultDistance (100).
        /// </summary>
        public static int CalculateDistance(List<Pipe> pipes, Point3d wallStartPoint)
        {
            int distance = PipeSelection.DefaultDistance;
            if (pipes.Count >= 2)
            {
                Line3d line1 = new Line3d(pipes[0].StartPoint, pipes[0].EndPoint);
                Point3d point1 = line1.GetClosestPointTo(wallStartPoint).Point;
                Line3d line2 = new Line3d(pipes[1].StartPoint, pipes[1].EndPoint);
                Point3d point2 = line2.GetClosestPointTo(wallStartPoint).Point;
                // For closest points (0,0,0) and (0,99.6,0) the distance 99.6 rounds to 100.
                distance = (int)Math.Round(point1.DistanceTo(point2));
            }

            return distance;
        }

        /// <summary>
        /// Writes one provision per handle, pairing handlesList[i] with pipeSelection.Pipes[i], so
        /// each provision records exactly one pipe; a handle list longer than the pipe list makes
        /// the list indexer throw.
        /// </summary>
        public static void SaveDataToProvisionObjects(List<string> handlesList, string appName, WallSelection wallSelection, PipeSelection pipeSelection)
        {
            int i = 0;
            foreach (var handle in handlesList)
            {
                var pipe = pipeSelection.Pipes[i++];
                SaveDataToProvisionObject(handle, appName, wallSelection, new List<string> { pipe.Handle }, new List<string> { pipe.IfcGuid }, pipeSelection.XrefFile);
            }
        }

        /// <summary>
        /// Stores two xrecords under appName on the object with this handle: first the manufacturer
        /// name under its configured key, then the JSON provision data (wall start and end points,
        /// pipe handles, IFC GUIDs, xref file) under the main key.
        /// </summary>
        public static void SaveDataToProvisionObject(string handle, string appName, WallSelection wallSelection, List<string> pipeHandles, List<string> pipeIfcGuids, string xrefFile)
        {
            var dataString = CreateAndSerializeProvisionDataObject(wallSelection, pipeHandles, pipeIfcGuids, xrefFile);
            XDataUtils.SetXrecord(handle, appName, GALSARENApp.AllSettings.XRecordKeyManufacturerName, GALSARENApp.AllSettings.ManufacturerName);
            XDataUtils.SetXrecord(handle, appName, GALSARENApp.AllSettings.XRecordKey, dataString);
        }

        /// <summary>
        /// Maps a pipe size to a diameter for series "s" or "h". The two tables differ only between
        /// sizes 23 and 40: "s" gives 50 up to 31 and 60 from 32, while "h" gives 60 throughout.
        /// For example, size 30 gives 50 in "s" and 60 in "h". Any other series string throws
        /// NotSupportedException.
        /// </summary>
        public static int GetDiameter(string series, int size)
        {
            if (series == "s")
            {
                if (size.IsBetween(8, 22))
                {
                    return 40;
                }
                else if (size.IsBetween(23, 31))
                {
                    return 50;
                }
                else if (size.IsBetween(32, 40))
                {
                    return 60;
                }
                else if (size.IsBetween(41, 54))
                {
                    return 75;
                }
                else if (size.IsBetween(55, 64))
                {
                    return 90;
                }
                else
                {
                    // Sizes matching none of the ranges above, including those below 8, end up
                    // here.
                    return 125;
                }
            }
            else if (series == "h")
            {
                if (size.IsBetween(8, 22))
                {
                    return 40;
                }
                else if (size.IsBetween(23, 40))
                {
                    return 60;
                }
                else if (size.IsBetween(41, 54))
                {
                    return 75;
                }
                else if (size.IsBetween(55, 64))
                {
                    return 90;
                }
                else
                {
                    return 125;
                }
            }

            throw new NotSupportedException("Pipe size not supported");
        }

        /// <summary>
        /// Cuts text into consecutive pieces of at most chunkSize characters and keeps the
        /// remainder as the last piece. For example, "abcde" with size 2 gives "ab", "cd" and "e",
        /// and empty text gives an empty list.
        /// </summary>
        public static IEnumerable<string> Split(string text, int chunkSize)
        {
            var chunks = new List<string>();
            string chunk = string.Empty;
            foreach (var c in text)
            {
                if (chunk.Length < chunkSize)
                {
                    chunk += c.ToString();
                }
                else
                {
                    chunks.Add(chunk);
                    chunk = string.Empty + c.ToString();
                }
            }

            if (chunk.Length > 0) chunks.Add(chunk);
            return chunks;
        }

        /// <summary>
        /// With two or more pipes, returns the unit direction from the first pipe's closest point
        /// to the wall start towards the second pipe's closest point. With a single pipe, the side
        /// is derived from the pipe direction and the selection's rotation axis instead.
        /// </summary>
        public static Vector3d GetSideVector(PipeSelection pipeSelection, WallSelection wallSelection)
        {
            if (pipeSelection.Pipes.Count > 1)
            {
                var pipe = pipeSelection.Pipes.First();
                var line3d = new Line3d(pipe.StartPoint, pipe.EndPoint);
                Point3d firstPoint = line3d.GetClosestPointTo(wallSelection.StartPoint).Point;

                var secondPipe = pipeSelection.Pipes[1];
                var line = new Line3d(secondPipe.StartPoint, secondPipe.EndPoint);
                Point3d secondPoint = line.GetClosestPointTo(wallSelection.StartPoint).Point;
                return new Line3d(firstPoint, secondPoint).Direction;
            }

            Vector3d rotationVector = pipeSelection.RotationVector;
            Line3d pipeLine = new Line3d(pipeSelection.Pipes.First().StartPoint, pipeSelection.Pipes.First().EndPoint);
            Vector3d pipeDirection = pipeLine.Direction;
            // Flips the pipe direction when it points against the wall direction, so the sign of
            // the cross product follows the wall rather than the way the pipe was drawn.
            if (pipeDirection.DotProduct(wallSelection.Direction) < 0)
            {
                pipeDirection = -pipeDirection;
            }

            // Crossing with Z for horizontal pipes or X for vertical pipes gives a normalized
            // vector perpendicular to the pipe.
            return pipeDirection.CrossProduct(rotationVector).GetNormal();
        }

        /// <summary>
        /// Spacing rules apply only when more than one pipe is selected. Equal spacing is checked
        /// before the distance limit, so unequal spacing always reports InvalidPipeSpacing first.
        /// The distance message depends on whether the first pipe runs horizontally or vertically.
        /// </summary>
        public static bool IsPipeSelectionValid(PipeSelection pipeSelection, WallSelection wallSelection, bool showErrorMessage = true)
        {
            var validator = new SelectionValidator(pipeSelection, wallSelection);
            if (pipeSelection.Pipes.Count > 1 && !validator.AreDistancesSame)
            {
                if (showErrorMessage)
                {
                    ErrorUtils.ShowInfoMessage(Resources.InvalidPipeSpacing);
                }

                return false;
            }
            else if (pipeSelection.Pipes.Count > 1 && !validator.IsDistanceValid())
            {
                if (showErrorMessage)
                {
                    if (pipeSelection.Direction == PipeSelection.PipeDirection.Horizontal)
                    {
                        ErrorUtils.ShowInfoMessage(Resources.InvalidDistanceBetweenHorizontalPipes);
                    }
                    else if (pipeSelection.Direction == PipeSelection.PipeDirection.Vertical)
                    {
                        ErrorUtils.ShowInfoMessage(Resources.InvalidDistanceBetweenVerticalPipes);
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Each pipe is checked in order and the first empty or non-alphabetic material stops the
        /// check with its own message; only afterwards is membership in SupportedMaterials tested.
        /// </summary>
        public static bool PipeSelectionMaterialsAreSupported(PipeSelection pipeSelection, bool showErrorMessage = true)
        {
            foreach (var pipe in pipeSelection.Pipes)
            {
                if (pipe.Material == string.Empty)
                {
                    if (showErrorMessage)
                    {
                        ErrorUtils.ShowInfoMessage(
                            Resources.BrinebexPipeSeriesMaterialNotDefined +
                            " " +
                            Resources.BrinebexPipeSeriesMaterialDefinition +
                            " " +
                            Resources.BrinebexSupportedPipeSeries +
                            " " +
                            string.Join(",", SupportedMaterials) +
                            ".");
                    }

                    return false;
                }
                else if (!Regex.IsMatch(pipe.Material, "^[a-zA-Z]+$"))
                {
                    if (showErrorMessage)
                    {
                        ErrorUtils.ShowInfoMessage(
                            Resources.BrinebexPipeSeriesMMaterialHasIllegalCharacters +
                            " " +
                            "(" +
                            pipe.Material +
                            ")" +
                            ". " +
                            Resources.BrinebexPipeSeriesMaterialDefinition +
                            " " +
                            Resources.BrinebexSupportedPipeSeries +
                            " " +
                            string.Join(",", SupportedMaterials) +
                            ".");
                    }

                    return false;
                }
            }

            // Reached only when every material is non-empty and purely letters; one material
            // outside SupportedMaterials then rejects the whole selection with a single general
            // message.
            if (pipeSelection.Pipes.Select(p => p.Material).Any(m => !SupportedMaterials.Contains(m)))
            {
                if (showErrorMessage)
                {
                    ErrorUtils.ShowInfoMessage(Resources.BrinebexMaterialNotSupported);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Orders pipes by start point X, then Y, then Z and returns a new list; the list passed in
        /// keeps its original order.
        /// </summary>
        public static List<Pipe> SortPipes(ref List<Pipe> pipes)
        {
            return pipes.OrderBy(p => p.StartPoint.X).ThenBy(p => p.StartPoint.Y).ThenBy(p => p.StartPoint.Z).ToList();
        }

        /// <summary>
        /// Builds a ProvisionData snapshot and serializes it with Json.NET's default settings.
        /// </summary>
        private static string CreateAndSerializeProvisionDataObject(WallSelection wallSelection, List<string> pipeHandles, List<string> pipeIfcGuids, string xrefFile)
        {
            var data = new ProvisionData
            {
                StartPoint = wallSelection.StartPoint,
                EndPoint = wallSelection.EndPoint,
                PipeHandles = pipeHandles,
                PipeIfcGuids = pipeIfcGuids,
                XrefFile = xrefFile,
            };

            return JsonConvert.SerializeObject(data);
        }
    }
}
