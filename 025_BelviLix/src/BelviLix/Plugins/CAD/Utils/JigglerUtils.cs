using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace BelviLix.Plugins.CAD.Utils
{
    /// <summary>Places new objects where the user picks: they move from the base point to the picked point, keeping their height.</summary>
    public static class JigglerUtils
    {
        /// <summary>How a jig ended: Event when the user placed the objects.</summary>
        public enum JigglingResult
        {
            Event,
            Cancel
        }

        /// <exception cref="OperationCanceledException">The user cancelled the point prompt.</exception>
        public static JigglingResult Jigg(AcadHandlesList handles, Point3D basePoint, double height = 0)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var result = doc.Editor.GetPoint(new PromptPointOptions("\nSpecify insertion point"));
            if (result.Status != PromptStatus.OK)
                throw new OperationCanceledException("Insertion cancelled.");
            var move = Matrix3d.Displacement(new Vector3d(result.Value.X - basePoint.X, result.Value.Y - basePoint.Y, 0));
            using (doc.LockDocument())
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (var handle in handles)
                {
                    var id = XDataUtils.ObjectIdOf(doc.Database, handle);
                    (tr.GetObject(id, OpenMode.ForWrite) as Entity)?.TransformBy(move);
                }
                tr.Commit();
            }
            return JigglingResult.Event;
        }

        /// <summary>
        /// Asks for two opposite corners and draws the rectangle between them as a closed polyline in the drawing.
        /// A cancelled or degenerate rectangle asks again when retry is set; otherwise it gives null.
        /// </summary>
        public static List<Point3D> StartRectangularJig(string firstCornerPrompt, string secondCornerPrompt, bool retry, out Polyline rectangle)
        {
            rectangle = null;
            var doc = Application.DocumentManager.MdiActiveDocument;
            while (true)
            {
                var first = doc.Editor.GetPoint(new PromptPointOptions("\n" + firstCornerPrompt));
                if (first.Status != PromptStatus.OK)
                    return null;
                var second = doc.Editor.GetPoint(new PromptPointOptions("\n" + secondCornerPrompt));
                if (second.Status != PromptStatus.OK)
                    return null;
                Point3d firstCorner = first.Value, secondCorner = second.Value;
                if (Math.Abs(firstCorner.X - secondCorner.X) > 1e-9 && Math.Abs(firstCorner.Y - secondCorner.Y) > 1e-9)
                {
                    var corners = new List<Point3D> { new Point3D(firstCorner.X, firstCorner.Y, firstCorner.Z), new Point3D(secondCorner.X, firstCorner.Y, firstCorner.Z), new Point3D(secondCorner.X, secondCorner.Y, firstCorner.Z), new Point3D(firstCorner.X, secondCorner.Y, firstCorner.Z) };
                    rectangle = PolygonDraw.AddPolyline(corners, true);
                    return corners;
                }
                if (!retry)
                    return null;
            }
        }
    }

    /// <summary>Lets the user draw a room border point by point; each edge is drawn as a line, kept in LineEntities.</summary>
    public class PolygonDraw
    {
        public List<Entity> LineEntities { get; } = new List<Entity>();

        /// <summary>The picked points; picking ends with Enter (or Cancel), and the last point is joined back to the first.</summary>
        public List<Point3D> StartPolygonDraw(string prompt)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var points = new List<Point3D>();
            while (true)
            {
                var result = doc.Editor.GetPoint(new PromptPointOptions("\n" + prompt));
                if (result.Status != PromptStatus.OK)
                    break;
                var point = new Point3D(result.Value.X, result.Value.Y, result.Value.Z);
                if (points.Count > 0)
                    LineEntities.Add(AddLine(points[points.Count - 1], point));
                points.Add(point);
            }
            if (points.Count > 2)
                LineEntities.Add(AddLine(points[points.Count - 1], points[0]));
            return points;
        }

        private static Line AddLine(Point3D start, Point3D end)
        {
            var line = new Line(new Point3d(start.X, start.Y, start.Z), new Point3d(end.X, end.Y, end.Z));
            Append(line);
            return line;
        }

        internal static Polyline AddPolyline(List<Point3D> corners, bool closed)
        {
            var polyline = new Polyline { Closed = closed, Elevation = corners[0].Z };
            for (int i = 0; i < corners.Count; i++)
                polyline.AddVertexAt(i, new Point2d(corners[i].X, corners[i].Y), 0, 0, 0);
            Append(polyline);
            return polyline;
        }

        private static void Append(Entity entity)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                space.AppendEntity(entity);
                tr.AddNewlyCreatedDBObject(entity, true);
                tr.Commit();
            }
        }
    }
}
