// Stand-in for AutoCAD's drawing entities: Line, Polyline, MText, block references, solids and leaders.
using System;
using System.Collections.Generic;
using System.Linq;
using AcadStandIn;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }
        public void AddPoint(Point3d p)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, p.X), Math.Min(MinPoint.Y, p.Y), Math.Min(MinPoint.Z, p.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, p.X), Math.Max(MaxPoint.Y, p.Y), Math.Max(MaxPoint.Z, p.Z));
        }
        public void AddExtents(Extents3d e) { AddPoint(e.MinPoint); AddPoint(e.MaxPoint); }
        /// <summary>Becomes the box around the eight transformed corners.</summary>
        public void TransformBy(Matrix3d m)
        {
            Point3d a = MinPoint, b = MaxPoint;
            this = Of(new[] { a.X, b.X }.SelectMany(x => new[] { a.Y, b.Y }.SelectMany(y => new[] { a.Z, b.Z }.Select(z => new Point3d(x, y, z).TransformBy(m)))));
        }
        internal static Extents3d Of(IEnumerable<Point3d> points)
        {
            var list = points.ToList();
            if (list.Count == 0) throw new Exception(ErrorStatus.InvalidInput, "The entity has no extents");
            var e = new Extents3d(list[0], list[0]);
            foreach (var p in list) e.AddPoint(p);
            return e;
        }
        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }

    public abstract class Entity : DBObject
    {
        string layer = "0";
        Color color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        public int ColorIndex { get => color.ColorIndex; set => color = Color.FromColorIndex(ColorMethod.ByAci, (short)value); }
        public Color Color { get => color; set => color = value; }
        public bool Visible { get; set; } = true;

        /// <summary>Takes the current layer of the working database and colour BYLAYER.</summary>
        public void SetDatabaseDefaults()
        {
            var db = HostApplicationServices.WorkingDatabase;
            if (db != null && !db.Clayer.IsNull) layer = ((LayerTableRecord)db.Clayer.Obj).Name;
            color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        }
        public void SetLayerId(ObjectId newValue, bool doSubents) => layer = ((LayerTableRecord)newValue.Obj).Name;

        /// <summary>The corner points of the entity, in world coordinates.</summary>
        internal abstract IEnumerable<Point3d> ExtentPoints();
        public Extents3d GeometricExtents => Extents3d.Of(ExtentPoints());
        public Extents3d? Bounds { get { try { return GeometricExtents; } catch (Exception) { return null; } } }

        public abstract void TransformBy(Matrix3d transform);
        internal Entity GetTransformedCopy(Matrix3d transform) { var e = (Entity)Clone(); e.TransformBy(transform); return e; }

        /// <summary>Adds the points where the straight pieces of this entity and of the other cross.</summary>
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            bool extendThis = intersectType == Intersect.ExtendThis || intersectType == Intersect.ExtendBoth;
            bool extendOther = intersectType == Intersect.ExtendArgument || intersectType == Intersect.ExtendBoth;
            // Unlike AutoCAD, which also intersects arcs, circles and other curves in 3D, this
            // stub only crosses straight segments in the XY plane. Entities that give no segments
            // here (text, MText, block references, solids and leaders) never add a point, whatever
            // they overlap.
            foreach (var a in Segments())
                foreach (var b in entityPointer.Segments())
                    if (Cross(a, extendThis, b, extendOther) is Point3d p && !points.Any(x => x.IsEqualTo(p, Tolerance.Global)))
                        points.Add(p);
        }

        /// <summary>The straight pieces of the entity.</summary>
        internal virtual IEnumerable<Tuple<Point3d, Point3d>> Segments() => Enumerable.Empty<Tuple<Point3d, Point3d>>();

        /// <summary>Crossing point of two segments in the XY plane; 'extend' lets a segment run on as a line.</summary>
        static Point3d? Cross(Tuple<Point3d, Point3d> a, bool extendA, Tuple<Point3d, Point3d> b, bool extendB)
        {
            var r = a.Item2 - a.Item1; var s = b.Item2 - b.Item1;
            var den = r.X * s.Y - r.Y * s.X;
            if (Math.Abs(den) < 1e-12) return null;
            var q = b.Item1 - a.Item1;
            var t = (q.X * s.Y - q.Y * s.X) / den; var u = (q.X * r.Y - q.Y * r.X) / den;
            const double eps = 1e-9;
            if (!extendA && (t < -eps || t > 1 + eps) || !extendB && (u < -eps || u > 1 + eps)) return null;
            return a.Item1 + r * t;
        }

        internal override void Describe(List<string> parts)
        {
            parts.Add("layer " + layer);
            if (color.ColorIndex != 256) parts.Add("color " + color);
            if (!Visible) parts.Add("invisible");
        }
        internal override void WriteFields(DwgFiler filer) { filer.WriteString(layer); filer.WriteInt16(color.ColorIndex); filer.WriteBoolean(Visible); }
    }

    public enum Intersect { ExtendNone = 0, ExtendThis = 1, ExtendArgument = 2, ExtendBoth = 3 }

    public abstract class Curve : Entity
    {
        public abstract Point3d StartPoint { get; set; }
        public abstract Point3d EndPoint { get; set; }
    }

    public class Line : Curve
    {
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }
        public override Point3d StartPoint { get; set; }
        public override Point3d EndPoint { get; set; }
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { StartPoint, EndPoint };
        internal override IEnumerable<Tuple<Point3d, Point3d>> Segments() { yield return Tuple.Create(StartPoint, EndPoint); }
        public override void TransformBy(Matrix3d m) { StartPoint = StartPoint.TransformBy(m); EndPoint = EndPoint.TransformBy(m); }
        internal override void Describe(List<string> parts) { base.Describe(parts); parts.Add(StartPoint + "-" + EndPoint); }
        internal override void WriteFields(DwgFiler filer) { base.WriteFields(filer); filer.WritePoint3d(StartPoint); filer.WritePoint3d(EndPoint); }
    }

    /// <summary>Straight segments between 2D vertices at the elevation (bulges are not kept).</summary>
    public class Polyline : Curve
    {
        List<Point2d> vertices = new List<Point2d>();
        public bool Closed { get; set; }
        public double Elevation { get; set; }
        /// <summary>
        /// The bulge and both widths are ignored, so every segment is straight and has no width. In
        /// AutoCAD a nonzero bulge makes that segment an arc, and the widths are kept on the
        /// vertex.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) => vertices.Insert(index, pt);
        public Point3d GetPoint3dAt(int index) => new Point3d(vertices[index].X, vertices[index].Y, Elevation);
        public override Point3d StartPoint { get => vertices.Count == 0 ? Point3d.Origin : GetPoint3dAt(0); set { } }
        public override Point3d EndPoint { get => vertices.Count == 0 ? Point3d.Origin : GetPoint3dAt(vertices.Count - 1); set { } }

        internal override IEnumerable<Point3d> ExtentPoints() => Enumerable.Range(0, vertices.Count).Select(GetPoint3dAt);
        internal override IEnumerable<Tuple<Point3d, Point3d>> Segments()
        {
            int n = Closed ? vertices.Count : vertices.Count - 1;
            for (int i = 0; i < n; i++) yield return Tuple.Create(GetPoint3dAt(i), GetPoint3dAt((i + 1) % vertices.Count));
        }

        public override void TransformBy(Matrix3d m)
        {
            vertices = vertices.Select(v => { var p = new Point3d(v.X, v.Y, Elevation).TransformBy(m); return new Point2d(p.X, p.Y); }).ToList();
            Elevation = new Point3d(0, 0, Elevation).TransformBy(m).Z;
        }

        internal override DBObject Clone() { var c = (Polyline)base.Clone(); c.vertices = new List<Point2d>(vertices); return c; }
        internal override void Describe(List<string> parts) { base.Describe(parts); parts.Add((Closed ? "closed " : "") + string.Join(" ", vertices)); }
        internal override void WriteFields(DwgFiler filer) { base.WriteFields(filer); foreach (var v in vertices) filer.WritePoint2d(v); }
    }

    public class DBText : Entity
    {
        public Point3d Position { get; set; }
        public string TextString { get; set; } = "";
        public double Height { get; set; } = 2.5;
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            // The box is a rough guess of 0.8 of the height per character. AutoCAD measures the
            // text with its font, so widths here can differ from real extents.
            return new[] { Position, Position + Vector3d.XAxis * TextString.Length * Height * 0.8 + Vector3d.YAxis * Height };
        }
        public override void TransformBy(Matrix3d m)
        {
            // Only the position and height change. Turns, mirrors and non-uniform scales in the
            // matrix are not applied to the text's angle, as they would be in AutoCAD.
            Height *= m.Scale; Position = Position.TransformBy(m);
        }
        internal override void Describe(List<string> parts) { base.Describe(parts); parts.Add("\"" + TextString + "\" at " + Position); }
    }

    public enum AttachmentPoint { TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8, BottomRight = 9 }

    public class MText : Entity
    {
        public Point3d Location { get; set; }
        public string Contents { get; set; } = "";
        public double TextHeight { get; set; } = 2.5;
        public double Width { get; set; }
        public Vector3d Direction { get; set; } = Vector3d.XAxis;
        public ObjectId TextStyleId { get; set; }
        public bool ShowBorders { get; set; }
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;

        /// <summary>The text box: Width (or about 0.8 of the height a character) by 1.666 heights a line.</summary>
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var lines = Contents.Split(new[] { "\\P" }, StringSplitOptions.None);
            var dir = Direction.GetNormal(); var down = Vector3d.ZAxis.CrossProduct(dir) * -1;
            var w = Width > 0 ? Width : lines.Max(l => l.Length) * TextHeight * 0.8;
            var h = lines.Length * TextHeight * 1.666;
            return new[] { Location, Location + dir * w, Location + down * h, Location + dir * w + down * h };
        }
        public override void TransformBy(Matrix3d m)
        {
            TextHeight *= m.Scale; Width *= m.Scale; Location = Location.TransformBy(m); Direction = Direction.TransformBy(m).GetNormal();
        }
        internal override void Describe(List<string> parts) { base.Describe(parts); parts.Add("\"" + Contents + "\" at " + Location + " height " + Fmt.F(TextHeight)); }
        internal override void WriteFields(DwgFiler filer) { base.WriteFields(filer); filer.WritePoint3d(Location); filer.WriteString(Contents); }
    }

    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; BlockTableRecord = blockTableRecord; }
        public Point3d Position { get; set; }
        public ObjectId BlockTableRecord { get; set; }
        public string Name => BlockTableRecord.IsNull ? "" : ((BlockTableRecord)BlockTableRecord.Obj).Name;
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1, 1, 1);

        Matrix3d BlockTransform
        {
            get
            {
                var s = ScaleFactors;
                var scale = new Matrix3d(new double[] { s.X, 0, 0, 0, 0, s.Y, 0, 0, 0, 0, s.Z, 0, 0, 0, 0, 1 });
                // The block definition's base point is never subtracted, so this matches AutoCAD's
                // insertion transform only when that base point is the origin.
                return Matrix3d.Multiply(Matrix3d.Multiply(Matrix3d.Displacement(Position - Point3d.Origin), Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin)), scale);
            }
        }

        IEnumerable<Entity> DefinitionEntities() =>
            BlockTableRecord.IsNull ? Enumerable.Empty<Entity>() : ((BlockTableRecord)BlockTableRecord.Obj).Live.Select(id => id.Obj).OfType<Entity>();

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var m = BlockTransform;
            var points = DefinitionEntities().SelectMany(e => e.ExtentPoints().Select(p => p.TransformBy(m))).ToList();
            if (points.Count == 0) points.Add(Position);
            return points;
        }

        /// <summary>Moves, turns (about Z) and scales the insertion as the matrix does.</summary>
        public override void TransformBy(Matrix3d m)
        {
            var x = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(m);
            var scale = m.Scale;
            Rotation = Math.Atan2(x.Y, x.X);
            ScaleFactors = new Scale3d(ScaleFactors.X * scale, ScaleFactors.Y * scale, ScaleFactors.Z * scale);
            Position = Position.TransformBy(m);
        }

        /// <summary>Copies of the definition's entities, placed by the block transform, appended to the owner block.</summary>
        public ObjectIdCollection ExplodeToOwnerSpace()
        {
            var owner = (BlockTableRecord)OwnerId.Obj;
            var ids = new ObjectIdCollection();
            var m = BlockTransform;
            foreach (var e in DefinitionEntities().ToList()) ids.Add(owner.AppendEntity(e.GetTransformedCopy(m)));
            return ids;
        }

        internal override void Describe(List<string> parts)
        {
            base.Describe(parts);
            parts.Add("block " + Name + " at " + Position + (Rotation != 0 ? " rotation " + Fmt.F(Rotation) : "") + (ScaleFactors.X != 1 ? " scale " + ScaleFactors : ""));
        }
        internal override void WriteFields(DwgFiler filer) { base.WriteFields(filer); filer.WriteHardPointerId(BlockTableRecord); filer.WritePoint3d(Position); filer.WriteScale3d(ScaleFactors); filer.WriteDouble(Rotation); }
    }

    public class Solid3d : Entity
    {
        Point3d[] corners = new Point3d[0];
        string shape = "empty";

        /// <summary>A frustum along Z centred on the origin; the corners of its box stand for the shape.</summary>
        public void CreateFrustum(double height, double xRadius, double yRadius, double topXRadius)
        {
            var r = Math.Max(xRadius, topXRadius);
            var ry = xRadius == 0 ? yRadius : Math.Max(yRadius, yRadius * topXRadius / xRadius);
            corners = new[] { -1, 1 }.SelectMany(sx => new[] { -1, 1 }.SelectMany(sy => new[] { -1, 1 }.Select(sz => new Point3d(sx * r, sy * ry, sz * height / 2)))).ToArray();
            shape = "frustum h " + Fmt.F(height) + " r " + Fmt.F(xRadius) + "/" + Fmt.F(yRadius) + " top " + Fmt.F(topXRadius);
        }
        internal override IEnumerable<Point3d> ExtentPoints() => corners;
        public override void TransformBy(Matrix3d m) { corners = corners.Select(p => p.TransformBy(m)).ToArray(); }
        internal override DBObject Clone() { var c = (Solid3d)base.Clone(); c.corners = (Point3d[])corners.Clone(); return c; }
        internal override void Describe(List<string> parts) { base.Describe(parts); parts.Add(shape + (corners.Length > 0 ? " extents " + GeometricExtents : "")); }
    }

    public enum ContentType { NoneContent = 0, BlockContent = 1, MTextContent = 2 }

    public class MLeader : Entity
    {
        List<List<Point3d>> lines = new List<List<Point3d>>();
        int leaders;

        public ContentType ContentType { get; set; }
        public MText MText { get; set; }
        public double ArrowSize { get; set; } = 2.5;
        public int AddLeader() => leaders++;
        public int AddLeaderLine(int leaderIndex)
        {
            if (leaderIndex < 0 || leaderIndex >= leaders) throw new Exception(ErrorStatus.InvalidIndex);
            lines.Add(new List<Point3d>());
            return lines.Count - 1;
        }
        List<Point3d> Line(int index) => index >= 0 && index < lines.Count ? lines[index] : throw new Exception(ErrorStatus.InvalidIndex);
        public void AddFirstVertex(int leaderLineIndex, Point3d point) => Line(leaderLineIndex).Insert(0, point);
        public void AddLastVertex(int leaderLineIndex, Point3d point) => Line(leaderLineIndex).Add(point);
        public void SetLastVertex(int leaderLineIndex, Point3d point) { var v = Line(leaderLineIndex); if (v.Count == 0) v.Add(point); else v[v.Count - 1] = point; }
        /// <summary>
        /// This stub keeps no dogleg, so the vector has no effect on extents or output. In AutoCAD
        /// it sets the dogleg direction of that leader.
        /// </summary>
        public void SetDogleg(int leaderIndex, Vector3d vector) { }
        internal override IEnumerable<Point3d> ExtentPoints() =>
            lines.SelectMany(l => l).Concat(ContentType == ContentType.MTextContent && MText != null ? MText.ExtentPoints() : Enumerable.Empty<Point3d>());
        public override void TransformBy(Matrix3d m)
        {
            lines = lines.Select(l => l.Select(p => p.TransformBy(m)).ToList()).ToList();
            MText?.TransformBy(m);
        }
        internal override DBObject Clone()
        {
            var c = (MLeader)base.Clone();
            c.lines = lines.Select(l => new List<Point3d>(l)).ToList();
            c.MText = (MText)MText?.Clone();
            return c;
        }
        internal override void Describe(List<string> parts)
        {
            base.Describe(parts);
            foreach (var l in lines) parts.Add("leader " + string.Join("-", l));
            if (ContentType == ContentType.MTextContent && MText != null) parts.Add("text \"" + MText.Contents + "\" at " + MText.Location);
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    /// <summary>The filters namespace that 025 imports; no caller uses a filter.</summary>
    public abstract class Filter : DBObject { }
}
