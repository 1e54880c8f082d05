// Stand-in for AutoCAD's GraphicsInterface (Drawable, WorldDraw), GraphicsSystem (preview views) and Windows dialogs; nothing is drawn on a screen.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class Drawable { }

    /// <summary>Keeps what a jig draws: each drawable with the model transform in force.</summary>
    public class WorldGeometry
    {
        readonly Stack<Matrix3d> transforms = new Stack<Matrix3d>();
        internal List<Tuple<Drawable, Matrix3d>> Drawn { get; } = new List<Tuple<Drawable, Matrix3d>>();
        public bool PushModelTransform(Matrix3d matrix) { transforms.Push(transforms.Count == 0 ? matrix : transforms.Peek() * matrix); return true; }
        public bool PopModelTransform() { if (transforms.Count > 0) transforms.Pop(); return true; }
        public bool Draw(Drawable value) { Drawn.Add(Tuple.Create(value, transforms.Count == 0 ? Matrix3d.Identity : transforms.Peek())); return true; }
    }

    public class WorldDraw
    {
        public WorldGeometry Geometry { get; } = new WorldGeometry();
        public bool RegenAbort => false;
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public abstract class DrawJig : Jig
    {
        protected abstract bool WorldDraw(GraphicsInterface.WorldDraw draw);
        internal override void Apply() => WorldDraw(new GraphicsInterface.WorldDraw());
    }
}

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public enum VisualStyleType { Flat = 0, FlatWithEdges = 1, Gouraud = 2, GouraudWithEdges = 3, Wireframe2D = 4, Wireframe3D = 5, Hidden = 6, Basic = 7, Realistic = 8, Conceptual = 9, Custom = 10 }

    public class VisualStyle : GraphicsObject
    {
        public VisualStyle(VisualStyleType type) { Type = type; }
        public VisualStyleType Type { get; }
    }

    public abstract class GraphicsObject : IDisposable
    {
        public bool IsDisposed { get; private set; }
        public virtual void Dispose() { IsDisposed = true; }
    }

    public class GraphicsKernel : GraphicsObject { }
    public class Model : GraphicsObject { }

    public class Manager : GraphicsObject
    {
        internal Manager(Document document) { Document = document; }
        public Document Document { get; }
        public Model CreateAutoCADModel(GraphicsKernel kernel) => new Model();
        public Device CreateAutoCADDevice(GraphicsKernel kernel, IntPtr windowHandle) => new Device();
    }

    public class Device : GraphicsObject
    {
        readonly List<View> views = new List<View>();
        public Size Size { get; private set; }
        public bool Add(View view) { if (!views.Contains(view)) views.Add(view); return true; }
        public bool Erase(View view) => views.Remove(view);
        public void EraseAll() => views.Clear();
        public void OnSize(Size size) { Size = size; }
    }

    /// <summary>A camera (position, target, up, field) over a list of drawables; the view operations move the camera.</summary>
    public class View : GraphicsObject
    {
        readonly List<Tuple<GraphicsInterface.Drawable, Model>> drawables = new List<Tuple<GraphicsInterface.Drawable, Model>>();
        public Point3d Position { get; private set; } = new Point3d(0, 0, 1);
        public Point3d Target { get; private set; }
        public Vector3d UpVector { get; private set; } = Vector3d.YAxis;
        public double FieldWidth { get; private set; } = 1;
        public double FieldHeight { get; private set; } = 1;
        public VisualStyle VisualStyle { get; set; } = new VisualStyle(VisualStyleType.Wireframe2D);
        public Extents2d ViewportExtents { get; set; } = new Extents2d(0, 0, 1, 1);
        public int Count => drawables.Count;

        public bool Add(GraphicsInterface.Drawable drawable, Model model) { drawables.Add(Tuple.Create(drawable, model)); return true; }
        public void EraseAll() => drawables.Clear();
        public void Invalidate() { }
        public void Update() { }

        public void SetView(Point3d position, Point3d target, Vector3d upVector, double fieldWidth, double fieldHeight)
        { Position = position; Target = target; UpVector = upVector; FieldWidth = fieldWidth; FieldHeight = fieldHeight; }

        Vector3d Eye => Position - Target;
        Vector3d Right => Eye.CrossProduct(UpVector).GetNormal() * -1;

        public void Zoom(double factor) { FieldWidth /= factor; FieldHeight /= factor; }
        public void ZoomExtents(Point3d minPoint, Point3d maxPoint)
        {
            var center = minPoint + (maxPoint - minPoint) * 0.5;
            var move = center - Target;
            Target = center; Position = Position + move;
            FieldWidth = Math.Max(Math.Abs(maxPoint.X - minPoint.X), 1e-9); FieldHeight = Math.Max(Math.Abs(maxPoint.Y - minPoint.Y), 1e-9);
        }
        public void Dolly(Vector3d vector)
        {
            var m = Right * vector.X + UpVector.GetNormal() * vector.Y + Eye.GetNormal() * vector.Z;
            Position += m; Target += m;
        }
        public void Dolly(double x, double y, double z) => Dolly(new Vector3d(x, y, z));
        public void Roll(double angle) { UpVector = UpVector.RotateBy(angle, Eye); }
        /// <summary>Turns the eye about the target: x about the up vector, y about the right vector.</summary>
        public void Orbit(double x, double y)
        {
            var m = Matrix3d.Rotation(x, UpVector, Target) * Matrix3d.Rotation(y, Right, Target);
            Position = Position.TransformBy(m); UpVector = UpVector.TransformBy(m);
        }
    }

    public struct Extents2d
    {
        public Extents2d(double minX, double minY, double maxX, double maxY) { MinPoint = new Point2d(minX, minY); MaxPoint = new Point2d(maxX, maxY); }
        public Point2d MinPoint { get; }
        public Point2d MaxPoint { get; }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>Asks for the file name on the next input line; an empty answer or the end of input cancels.</summary>
    public class SaveFileDialog
    {
        [Flags]
        public enum SaveFileDialogFlags { NoUrls = 2, DoNotTransferRemoteFiles = 4, DefaultIsFolder = 8, ForceDefaultFolder = 16, DoNotWarnIfFileExist = 32, AllowAnyExtension = 256, NoFtpSites = 512 }

        readonly string title, defaultName, extension;
        public SaveFileDialog(string title, string defaultName, string extension, string dialogName, SaveFileDialogFlags flags)
        { this.title = title; this.defaultName = defaultName; this.extension = extension; }
        public string Filename { get; private set; }

        public System.Windows.Forms.DialogResult ShowDialog()
        {
            var answer = AcadStandIn.Session.Prompt(title + " <" + defaultName + "> (" + extension + ")");
            if (string.IsNullOrWhiteSpace(answer)) return System.Windows.Forms.DialogResult.Cancel;
            Filename = answer.Trim();
            return System.Windows.Forms.DialogResult.OK;
        }
    }
}
