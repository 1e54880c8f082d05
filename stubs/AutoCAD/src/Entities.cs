// Stand-in for AutoCAD's drawing entities: Line, Polyline, Circle, texts, block references and attributes, solids, leaders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
            var corners = new[] { a.X, b.X }.SelectMany(x => new[] { a.Y, b.Y }.SelectMany(y => new[] { a.Z, b.Z }.Select(z => new Point3d(x, y, z).TransformBy(m)))).ToList();
            this = Of(corners);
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

    public abstract partial class Entity : DBObject
    {
        string layer = "0";
        public string Layer { get => layer; set => layer = value; }
        public ObjectId LayerId
        {
            get { var lt = (LayerTable)Database?.LayerTableId.Obj; return lt != null && lt.Has(layer) ? lt[layer] : ObjectId.Null; }
            set => layer = ((LayerTableRecord)value.Obj).Name;
        }
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        public int ColorIndex { get => Color.ColorIndex; set => Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value); }
        public string Linetype { get; set; } = "ByLayer";
        public bool Visible { get; set; } = true;
        public ObjectId BlockId => OwnerId;
        public string BlockName => OwnerId.IsNull ? "" : ((SymbolTableRecord)OwnerId.Obj).Name;

        public void SetDatabaseDefaults() => SetDatabaseDefaults(HostApplicationServices.WorkingDatabase);
        public void SetDatabaseDefaults(Database db)
        {
            if (db != null && !db.Clayer.IsNull) layer = ((LayerTableRecord)db.Clayer.Obj).Name;
            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            Linetype = "ByLayer";
        }
        public void SetLayerId(ObjectId newValue, bool doSubents) => LayerId = newValue;

        /// <summary>The corner points of the entity, in world coordinates.</summary>
        internal abstract IEnumerable<Point3d> ExtentPoints();
        public Extents3d GeometricExtents => Extents3d.Of(ExtentPoints());
        public Extents3d? Bounds { get { try { return GeometricExtents; } catch (Exception) { return null; } } }

        public abstract void TransformBy(Matrix3d transform);
        public Entity GetTransformedCopy(Matrix3d transform) { var e = (Entity)Clone(); e.TransformBy(transform); return e; }

        internal override void Describe(List<string> parts)
        {
            parts.Add("layer " + layer);
            if (Color.ColorIndex != 256) parts.Add("color " + Color);
            if (!Visible) parts.Add("invisible");
        }
        internal override void WriteFields(DwgFiler filer) { filer.WriteString(layer); filer.WriteInt16(Color.ColorIndex); filer.WriteBoolean(Visible); }
    }

    public abstract class Curve : Entity
    {
        public virtual Point3d StartPoint { get; set; }
        public virtual Point3d EndPoint { get; set; }
        public virtual bool Closed { get; set; }
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { StartPoint, EndPoint };
    }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }
        public Vector3d Delta => EndPoint - StartPoint;
        public double Length => Delta.Length;
        public double Angle { get { var a = Math.Atan2(Delta.Y, Delta.X); return a < 0 ? a + 2 * Math.PI : a; } }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public override void TransformBy(Matrix3d m) { StartPoint = StartPoint.TransformBy(m); EndPoint = EndPoint.TransformBy(m); }
        internal override void Describe(List<string> parts) { base.Describe(parts); parts.Add(StartPoint + "-" + EndPoint); }
        internal override void WriteFields(DwgFiler filer) { base.WriteFields(filer); filer.WritePoint3d(StartPoint); filer.WritePoint3d(EndPoint); }
    }

    public class Circle : Curve
    {
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal; Radius = radius; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        public double Diameter { get => 2 * Radius; set => Radius = value / 2; }
        public double Circumference => 2 * Math.PI * Radius;
        public double Area => Math.PI * Radius * Radius;
        public override Point3d StartPoint { get => Center + Normal.GetPerpendicularVector() * Radius; set { } }
        public override Point3d EndPoint { get => StartPoint; set { } }
        public override bool Closed { get => true; set { } }
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Center - new Vector3d(Radius, Radius, 0), Center + new Vector3d(Radius, Radius, 0) };
        public override void TransformBy(Matrix3d m) { Radius *= m.Scale; Center = Center.TransformBy(m); Normal = Normal.TransformBy(m).GetNormal(); }
        internal override void Describe(List<string> parts) { base.Describe(parts); parts.Add("center " + Center + " radius " + Fmt.F(Radius)); }
        internal override void WriteFields(DwgFiler filer) { base.WriteFields(filer); filer.WritePoint3d(Center); filer.WriteDouble(Radius); }
    }

    public class Polyline : Curve
    {
        class Vertex { public Point2d Point; public double Bulge, StartWidth, EndWidth; }
        List<Vertex> vertices = new List<Vertex>();

        public Polyline() { }
        public Polyline(int vertices) { }
        public int NumberOfVertices => vertices.Count;
        public override bool Closed { get; set; }
        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double ConstantWidth { get; set; }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
            vertices.Insert(index, new Vertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        public void RemoveVertexAt(int index) => vertices.RemoveAt(index);
        public Point2d GetPoint2dAt(int index) => vertices[index].Point;
        public Point3d GetPoint3dAt(int index) => new Point3d(vertices[index].Point.X, vertices[index].Point.Y, Elevation);
        public void SetPointAt(int index, Point2d pt) => vertices[index].Point = pt;
        public double GetBulgeAt(int index) => vertices[index].Bulge;
        public void SetBulgeAt(int index, double bulge) => vertices[index].Bulge = bulge;

        public override Point3d StartPoint { get => vertices.Count == 0 ? Point3d.Origin : GetPoint3dAt(0); set { } }
        public override Point3d EndPoint { get => vertices.Count == 0 ? Point3d.Origin : GetPoint3dAt(vertices.Count - 1); set { } }

        /// <summary>Sum of the segments; a bulged segment counts as its arc.</summary>
        public double Length
        {
            get
            {
                double len = 0;
                int n = Closed ? vertices.Count : vertices.Count - 1;
                for (int i = 0; i < n; i++)
                {
                    var a = vertices[i]; var b = vertices[(i + 1) % vertices.Count];
                    var chord = a.Point.DistanceTo(b.Point);
                    if (a.Bulge == 0) { len += chord; continue; }
                    var angle = 4 * Math.Atan(Math.Abs(a.Bulge));
                    len += chord / (2 * Math.Sin(angle / 2)) * angle;
                }
                return len;
            }
        }

        internal override IEnumerable<Point3d> ExtentPoints() => Enumerable.Range(0, vertices.Count).Select(GetPoint3dAt);

        public override void TransformBy(Matrix3d m)
        {
            foreach (var v in vertices)
            {
                var p = new Point3d(v.Point.X, v.Point.Y, Elevation).TransformBy(m);
                v.Point = new Point2d(p.X, p.Y);
            }
            if (vertices.Count > 0) Elevation = new Point3d(0, 0, Elevation).TransformBy(m).Z;
        }

        public override DBObject Clone()
        {
            var c = (Polyline)base.Clone();
            c.vertices = vertices.Select(v => new Vertex { Point = v.Point, Bulge = v.Bulge, StartWidth = v.StartWidth, EndWidth = v.EndWidth }).ToList();
            return c;
        }

        internal override void Describe(List<string> parts)
        {
            base.Describe(parts);
            parts.Add((Closed ? "closed " : "") + string.Join(" ", vertices.Select(v => v.Point + (v.Bulge != 0 ? "b" + Fmt.F(v.Bulge) : ""))));
        }
        internal override void WriteFields(DwgFiler filer) { base.WriteFields(filer); foreach (var v in vertices) filer.WritePoint2d(v.Point); }
    }

    public enum AttachmentPoint
    {
        TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8, BottomRight = 9,
        BaseLeft = 10, BaseCenter = 11, BaseRight = 12, BaseAlign = 13, BaseMid = 14, BaseFit = 15,
    }
    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }
    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }

    public class DBText : Entity
    {
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public string TextString { get; set; } = "";
        public double Height { get; set; } = 2.5;
        public double Rotation { get; set; }
        public double WidthFactor { get; set; } = 1;
        public double Oblique { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public ObjectId TextStyleId { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
        public AttachmentPoint Justify { get; set; } = AttachmentPoint.BaseLeft;
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0);
            var up = new Vector3d(-Math.Sin(Rotation), Math.Cos(Rotation), 0);
            var w = TextString.Length * Height * WidthFactor * 0.8;
            return new[] { Position, Position + dir * w, Position + up * Height, Position + dir * w + up * Height };
        }
        public override void TransformBy(Matrix3d m)
        {
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(m);
            Height *= m.Scale; Position = Position.TransformBy(m); AlignmentPoint = AlignmentPoint.TransformBy(m);
            Rotation = Math.Atan2(dir.Y, dir.X);
        }
        internal override void Describe(List<string> parts) { base.Describe(parts); parts.Add("\"" + TextString + "\" at " + Position + " height " + Fmt.F(Height)); }
        internal override void WriteFields(DwgFiler filer) { base.WriteFields(filer); filer.WritePoint3d(Position); filer.WriteString(TextString); filer.WriteDouble(Height); }
    }

    public class AttributeDefinition : DBText
    {
        public AttributeDefinition() { }
        public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style)
        { Position = position; TextString = text; Tag = tag; Prompt = prompt; TextStyleId = style; }
        public string Tag { get; set; } = "";
        public string Prompt { get; set; } = "";
        public bool Constant { get; set; }
        public bool Invisible { get; set; }
        public bool Verifiable { get; set; }
        public bool Preset { get; set; }
        internal override void Describe(List<string> parts) { parts.Add("tag " + Tag); base.Describe(parts); }
    }

    public class AttributeReference : DBText
    {
        public AttributeReference() { }
        public AttributeReference(Point3d position, string text, string tag, ObjectId style) { Position = position; TextString = text; Tag = tag; TextStyleId = style; }
        public string Tag { get; set; } = "";
        public bool Invisible { get; set; }
        public void SetAttributeFromBlock(Matrix3d blockTransform) { }
        /// <summary>Takes tag, text, height, style and placement of the definition, placed by the block transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition definition, Matrix3d blockTransform)
        {
            Tag = definition.Tag; TextString = definition.TextString; Height = definition.Height; Rotation = definition.Rotation;
            Position = definition.Position; AlignmentPoint = definition.AlignmentPoint; TextStyleId = definition.TextStyleId;
            Layer = definition.Layer; Invisible = definition.Invisible; Justify = definition.Justify;
            HorizontalMode = definition.HorizontalMode; VerticalMode = definition.VerticalMode; WidthFactor = definition.WidthFactor;
            TransformBy(blockTransform);
        }
        internal override void Describe(List<string> parts) { parts.Add("tag " + Tag); base.Describe(parts); }
    }

    public class MText : Entity
    {
        public Point3d Location { get; set; }
        public string Contents { get; set; } = "";
        public string Text => System.Text.RegularExpressions.Regex.Replace(Contents.Replace("\\P", "\n"), @"\\[A-Za-z][^;\\]*;|[{}]", "");
        public double TextHeight { get; set; } = 2.5;
        public double Width { get; set; }
        public double Height { get; set; }
        public double Rotation { get => Math.Atan2(Direction.Y, Direction.X); set => Direction = new Vector3d(Math.Cos(value), Math.Sin(value), 0); }
        public Vector3d Direction { get; set; } = Vector3d.XAxis;
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;
        public ObjectId TextStyleId { get; set; }
        public bool ShowBorders { get; set; }
        public double ActualHeight => Text.Split('\n').Length * TextHeight * 1.666;
        public double ActualWidth => Text.Split('\n').Max(l => l.Length) * TextHeight * 0.8;
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var dir = Direction.GetNormal(); var down = Normal.CrossProduct(dir) * -1;
            var w = Width > 0 ? Width : ActualWidth;
            return new[] { Location, Location + dir * w, Location + down * ActualHeight, Location + dir * w + down * ActualHeight };
        }
        public override void TransformBy(Matrix3d m)
        {
            TextHeight *= m.Scale; Width *= m.Scale; Location = Location.TransformBy(m);
            Direction = Direction.TransformBy(m).GetNormal(); Normal = Normal.TransformBy(m).GetNormal();
        }
        internal override void Describe(List<string> parts) { base.Describe(parts); parts.Add("\"" + Contents + "\" at " + Location + " height " + Fmt.F(TextHeight)); }
        internal override void WriteFields(DwgFiler filer) { base.WriteFields(filer); filer.WritePoint3d(Location); filer.WriteString(Contents); }
    }

    public class AttributeCollection : IEnumerable
    {
        readonly BlockReference owner;
        readonly List<ObjectId> ids = new List<ObjectId>();
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        IEnumerable<ObjectId> Live => ids.Where(i => !i.IsErased && i.Database != null);
        public int Count => Live.Count();
        public ObjectId this[int index] => Live.ElementAt(index);
        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            if (owner.Database == null) throw new Exception(ErrorStatus.NoDatabase, "Append the block reference to a block first");
            var id = owner.Database.Add(attribute, owner.ObjectId);
            ids.Add(id);
            return id;
        }
        public IEnumerator GetEnumerator() => Live.ToList().GetEnumerator();
    }

    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position; BlockTableRecord = blockTableRecord;
            AttributeCollection = new AttributeCollection(this);
        }
        public Point3d Position { get; set; }
        public ObjectId BlockTableRecord { get; set; }
        public ObjectId DynamicBlockTableRecord => BlockTableRecord;
        public bool IsDynamicBlock => false;
        public string Name => BlockTableRecord.IsNull ? "" : ((BlockTableRecord)BlockTableRecord.Obj).Name;
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public AttributeCollection AttributeCollection { get; private set; }

        public Matrix3d BlockTransform
        {
            get
            {
                var origin = BlockTableRecord.IsNull ? Point3d.Origin : ((BlockTableRecord)BlockTableRecord.Obj).Origin;
                var s = ScaleFactors;
                var scale = new Matrix3d(new double[] { s.X, 0, 0, 0, 0, s.Y, 0, 0, 0, 0, s.Z, 0, 0, 0, 0, 1 });
                return Matrix3d.Displacement(Position.GetAsVector()) * Matrix3d.PlaneToWorldOrIdentity(Normal) * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin)
                    * scale * Matrix3d.Displacement(-origin.GetAsVector());
            }
        }

        IEnumerable<Entity> DefinitionEntities() =>
            BlockTableRecord.IsNull ? Enumerable.Empty<Entity>() : ((BlockTableRecord)BlockTableRecord.Obj).Live.Select(id => id.Obj).OfType<Entity>().Where(e => !(e is AttributeDefinition));

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var m = BlockTransform;
            var points = new List<Point3d>();
            foreach (var e in DefinitionEntities()) points.AddRange(e.ExtentPoints().Select(p => p.TransformBy(m)));
            foreach (ObjectId a in AttributeCollection) points.AddRange(((Entity)a.Obj).ExtentPoints());
            if (points.Count == 0) points.Add(Position);
            return points;
        }

        public override void TransformBy(Matrix3d m)
        {
            var x = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(Matrix3d.PlaneToWorldOrIdentity(Normal)).TransformBy(m);
            var scale = m.Scale;
            Normal = Normal.TransformBy(m).GetNormal();
            var local = x.TransformBy(Matrix3d.PlaneToWorldOrIdentity(Normal).Inverse());
            Rotation = Math.Atan2(local.Y, local.X);
            ScaleFactors = new Scale3d(ScaleFactors.X * scale, ScaleFactors.Y * scale, ScaleFactors.Z * scale);
            Position = Position.TransformBy(m);
            foreach (ObjectId a in AttributeCollection) ((Entity)a.Obj).TransformBy(m);
        }

        /// <summary>Copies of the definition's entities, placed by the block transform.</summary>
        public void Explode(DBObjectCollection entitySet)
        {
            var m = BlockTransform;
            foreach (var e in DefinitionEntities()) entitySet.Add(e.GetTransformedCopy(m));
        }

        public ObjectIdCollection ExplodeToOwnerSpace()
        {
            var owner = (BlockTableRecord)OwnerId.Obj;
            var ids = new ObjectIdCollection();
            var set = new DBObjectCollection();
            Explode(set);
            foreach (Entity e in set) ids.Add(owner.AppendEntity(e));
            return ids;
        }

        public override DBObject Clone()
        {
            var c = (BlockReference)base.Clone();
            c.AttributeCollection = new AttributeCollection(c);
            return c;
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
        public Solid3d() { }

        /// <summary>A frustum along Z centred on the origin; its box corners stand for the shape.</summary>
        public void CreateFrustum(double height, double xRadius, double yRadius, double topXRadius)
        {
            var r = Math.Max(xRadius, topXRadius); var ry = yRadius * Math.Max(1, xRadius == 0 ? 1 : topXRadius / xRadius);
            corners = Box(r, Math.Max(yRadius, ry), height);
            shape = "frustum h " + Fmt.F(height) + " r " + Fmt.F(xRadius) + "/" + Fmt.F(yRadius) + " top " + Fmt.F(topXRadius);
        }
        public void CreateBox(double xLen, double yLen, double zLen)
        {
            corners = Box(xLen / 2, yLen / 2, zLen);
            shape = "box " + Fmt.F(xLen) + "x" + Fmt.F(yLen) + "x" + Fmt.F(zLen);
        }
        static Point3d[] Box(double rx, double ry, double h) =>
            new[] { -1, 1 }.SelectMany(sx => new[] { -1, 1 }.SelectMany(sy => new[] { -1, 1 }.Select(sz => new Point3d(sx * rx, sy * ry, sz * h / 2)))).ToArray();
        internal override IEnumerable<Point3d> ExtentPoints() => corners;
        public override void TransformBy(Matrix3d m) { corners = corners.Select(p => p.TransformBy(m)).ToArray(); }
        public override DBObject Clone() { var c = (Solid3d)base.Clone(); c.corners = (Point3d[])corners.Clone(); return c; }
        internal override void Describe(List<string> parts)
        {
            base.Describe(parts);
            parts.Add(shape + (corners.Length > 0 ? " extents " + GeometricExtents : ""));
        }
    }

    public enum ContentType { NoneContent = 0, BlockContent = 1, MTextContent = 2, ToleranceContent = 3 }

    public class MLeader : Entity
    {
        class LeaderLine { public int Leader; public List<Point3d> Vertices = new List<Point3d>(); }
        List<LeaderLine> lines = new List<LeaderLine>();
        Dictionary<int, Vector3d> doglegs = new Dictionary<int, Vector3d>();
        int leaders;

        public ContentType ContentType { get; set; }
        public MText MText { get; set; }
        public double ArrowSize { get; set; } = 2.5;
        public double DoglegLength { get; set; } = 2.5;
        public double LandingGap { get; set; }
        public int AddLeader() => leaders++;
        public int AddLeaderLine(int leaderIndex)
        {
            if (leaderIndex < 0 || leaderIndex >= leaders) throw new Exception(ErrorStatus.InvalidIndex);
            lines.Add(new LeaderLine { Leader = leaderIndex });
            return lines.Count - 1;
        }
        public int AddLeaderLine(Point3d point) { var l = AddLeaderLine(leaders == 0 ? AddLeader() : 0); AddFirstVertex(l, point); return l; }
        LeaderLine Line(int index) => index >= 0 && index < lines.Count ? lines[index] : throw new Exception(ErrorStatus.InvalidIndex);
        public void AddFirstVertex(int leaderLineIndex, Point3d point) => Line(leaderLineIndex).Vertices.Insert(0, point);
        public void AddLastVertex(int leaderLineIndex, Point3d point) => Line(leaderLineIndex).Vertices.Add(point);
        public void SetFirstVertex(int leaderLineIndex, Point3d point) { var v = Line(leaderLineIndex).Vertices; if (v.Count == 0) v.Add(point); else v[0] = point; }
        public void SetLastVertex(int leaderLineIndex, Point3d point) { var v = Line(leaderLineIndex).Vertices; if (v.Count == 0) v.Add(point); else v[v.Count - 1] = point; }
        public Point3d GetFirstVertex(int leaderLineIndex) => Line(leaderLineIndex).Vertices.First();
        public Point3d GetLastVertex(int leaderLineIndex) => Line(leaderLineIndex).Vertices.Last();
        public void SetDogleg(int leaderIndex, Vector3d vector) => doglegs[leaderIndex] = vector;
        internal override IEnumerable<Point3d> ExtentPoints() =>
            lines.SelectMany(l => l.Vertices).Concat(ContentType == ContentType.MTextContent && MText != null ? MText.ExtentPoints() : Enumerable.Empty<Point3d>());
        public override void TransformBy(Matrix3d m)
        {
            foreach (var l in lines) l.Vertices = l.Vertices.Select(p => p.TransformBy(m)).ToList();
            MText?.TransformBy(m);
        }
        public override DBObject Clone()
        {
            var c = (MLeader)base.Clone();
            c.lines = lines.Select(l => new LeaderLine { Leader = l.Leader, Vertices = new List<Point3d>(l.Vertices) }).ToList();
            c.doglegs = new Dictionary<int, Vector3d>(doglegs);
            c.MText = (MText)MText?.Clone();
            return c;
        }
        internal override void Describe(List<string> parts)
        {
            base.Describe(parts);
            foreach (var l in lines) parts.Add("leader " + string.Join("-", l.Vertices));
            if (ContentType == ContentType.MTextContent && MText != null) parts.Add("text \"" + MText.Contents + "\" at " + MText.Location);
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum Intersect { ExtendNone = 0, ExtendThis = 1, ExtendArgument = 2, ExtendBoth = 3 }

    static class EntityIntersections
    {
        /// <summary>The straight pieces of an entity (a bulged polyline segment counts as its chord).</summary>
        internal static IEnumerable<Tuple<Point3d, Point3d>> Segments(Entity e)
        {
            if (e is Line l) yield return Tuple.Create(l.StartPoint, l.EndPoint);
            else if (e is Polyline p)
            {
                int n = p.Closed ? p.NumberOfVertices : p.NumberOfVertices - 1;
                for (int i = 0; i < n; i++) yield return Tuple.Create(p.GetPoint3dAt(i), p.GetPoint3dAt((i + 1) % p.NumberOfVertices));
            }
        }

        /// <summary>Crossing point of two segments in the XY plane; 'extend' lets the segment run on as a line.</summary>
        internal static Point3d? Cross(Tuple<Point3d, Point3d> a, bool extendA, Tuple<Point3d, Point3d> b, bool extendB)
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
    }

    public abstract partial class Entity
    {
        /// <summary>Adds the points where the straight pieces of this entity and of the other cross.</summary>
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            bool extendThis = intersectType == Intersect.ExtendThis || intersectType == Intersect.ExtendBoth;
            bool extendOther = intersectType == Intersect.ExtendArgument || intersectType == Intersect.ExtendBoth;
            foreach (var a in EntityIntersections.Segments(this))
                foreach (var b in EntityIntersections.Segments(entityPointer))
                    if (EntityIntersections.Cross(a, extendThis, b, extendOther) is Point3d p && !points.Any(x => x.IsEqualTo(p)))
                        points.Add(p);
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    /// <summary>Stand-in for the filters namespace; no caller uses a filter yet.</summary>
    public abstract class Filter : DBObject { }
}
