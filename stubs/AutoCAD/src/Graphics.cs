// Stand-in for AutoCAD's GraphicsInterface (Drawable, WorldDraw), GraphicsSystem (preview views) and Windows dialogs; nothing is drawn on a screen.
using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class Drawable { }

    /// <summary>Keeps what a jig draws: each drawable with the model transform in force.</summary>
    public class WorldGeometry
    {
        readonly Stack<Matrix3d> transforms = new Stack<Matrix3d>();
        readonly List<Tuple<Drawable, Matrix3d>> drawn = new List<Tuple<Drawable, Matrix3d>>();
        public bool PushModelTransform(Matrix3d matrix) { transforms.Push(transforms.Count == 0 ? matrix : Matrix3d.Multiply(transforms.Peek(), matrix)); return true; }
        public bool PopModelTransform() { if (transforms.Count > 0) transforms.Pop(); return true; }
        public bool Draw(Drawable value) { drawn.Add(Tuple.Create(value, transforms.Count == 0 ? Matrix3d.Identity : transforms.Peek())); return true; }
    }

    public class WorldDraw
    {
        public WorldGeometry Geometry { get; } = new WorldGeometry();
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
    public enum VisualStyleType { Flat = 0, Gouraud = 2, Wireframe2D = 4, Wireframe3D = 5, Hidden = 6, Realistic = 8, Conceptual = 9 }

    public abstract class GraphicsObject : IDisposable
    {
        public bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = true; }
    }

    public class VisualStyle : GraphicsObject
    {
        readonly VisualStyleType type;
        public VisualStyle(VisualStyleType type) { this.type = type; }
    }

    public class GraphicsKernel : GraphicsObject { }
    public class Model : GraphicsObject { }

    public class Manager : GraphicsObject
    {
        public Model CreateAutoCADModel(GraphicsKernel kernel) => new Model();
        public Device CreateAutoCADDevice(GraphicsKernel kernel, IntPtr windowHandle) => new Device();
    }

    public class Device : GraphicsObject
    {
        readonly List<View> views = new List<View>();
        Size size;
        public bool Add(View view) { if (!views.Contains(view)) views.Add(view); return true; }
        public bool Erase(View view) => views.Remove(view);
        public void EraseAll() => views.Clear();
        public void OnSize(Size size) { this.size = size; }
    }

    /// <summary>A camera (position, target, up, field) over a list of drawables; the view operations move the camera.</summary>
    public class View : GraphicsObject
    {
        readonly List<Tuple<GraphicsInterface.Drawable, Model>> drawables = new List<Tuple<GraphicsInterface.Drawable, Model>>();
        Point3d position = new Point3d(0, 0, 1), target;
        Vector3d up = Vector3d.YAxis;
        double fieldWidth = 1, fieldHeight = 1;

        public VisualStyle VisualStyle { get; set; } = new VisualStyle(VisualStyleType.Wireframe2D);
        /// <summary>The part of the device window the view fills, as fractions of its size.</summary>
        public Extents2d ViewportExtents { get; } = new Extents2d(new Point2d(0, 0), new Point2d(1, 1));

        public bool Add(GraphicsInterface.Drawable drawable, Model model) { drawables.Add(Tuple.Create(drawable, model)); return true; }
        public void EraseAll() => drawables.Clear();
        public void Invalidate() { }
        public void Update() { }

        public void SetView(Point3d position, Point3d target, Vector3d upVector, double fieldWidth, double fieldHeight)
        { this.position = position; this.target = target; up = upVector; this.fieldWidth = fieldWidth; this.fieldHeight = fieldHeight; }

        Vector3d Eye => position - target;
        Vector3d Right => up.CrossProduct(Eye).GetNormal();

        public void Zoom(double factor) { fieldWidth /= factor; fieldHeight /= factor; }
        public void ZoomExtents(Point3d minPoint, Point3d maxPoint)
        {
            var center = minPoint + (maxPoint - minPoint) * 0.5;
            position += center - target; target = center;
            fieldWidth = Math.Max(Math.Abs(maxPoint.X - minPoint.X), 1e-9); fieldHeight = Math.Max(Math.Abs(maxPoint.Y - minPoint.Y), 1e-9);
        }
        /// <summary>Moves eye and target together: x to the right, y up, z towards the eye.</summary>
        public void Dolly(Vector3d vector)
        {
            var m = Right * vector.X + up.GetNormal() * vector.Y + Eye.GetNormal() * vector.Z;
            position += m; target += m;
        }
        public void Roll(double angle) { up = up.RotateBy(angle, Eye); }
        /// <summary>Turns the eye about the target: x about the up vector, y about the right vector.</summary>
        public void Orbit(double x, double y)
        {
            var m = Matrix3d.Multiply(Matrix3d.Rotation(x, up, target), Matrix3d.Rotation(y, Right, target));
            position = position.TransformBy(m); up = up.TransformBy(m);
        }
    }

    public struct Extents2d
    {
        internal Extents2d(Point2d min, Point2d max) { MinPoint = min; MaxPoint = max; }
        public Point2d MinPoint { get; }
        public Point2d MaxPoint { get; }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>Asks for the file name on the next input line; an empty answer or the end of input cancels.</summary>
    public class SaveFileDialog
    {
        /// <summary>Callers pass the flags as a number.</summary>
        [Flags]
        public enum SaveFileDialogFlags { }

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
