// Stand-in for AutoCAD's GraphicsInterface (Drawable, WorldDraw), GraphicsSystem (preview views) and Windows dialogs; nothing is drawn on a screen.
using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class Drawable { }

    /// <summary>Takes what a jig draws; there is no screen, so nothing is kept.</summary>
    public class WorldGeometry
    {
        public bool PushModelTransform(Matrix3d matrix) => true;
        public bool PopModelTransform() => true;
        public bool Draw(Drawable value) => true;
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
        public VisualStyle(VisualStyleType type) { }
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
        public bool Add(View view) { if (!views.Contains(view)) views.Add(view); return true; }
        public bool Erase(View view) => views.Remove(view);
        public void EraseAll() => views.Clear();
        public void OnSize(Size size) { }
    }

    /// <summary>A view of drawables; nothing is drawn on a screen, so the drawables and the camera operations are taken and not kept.</summary>
    public class View : GraphicsObject
    {
        public VisualStyle VisualStyle { get; set; } = new VisualStyle(VisualStyleType.Wireframe2D);
        /// <summary>The part of the device window the view fills, as fractions of its size.</summary>
        public Extents2d ViewportExtents { get; } = new Extents2d(new Point2d(0, 0), new Point2d(1, 1));

        public bool Add(GraphicsInterface.Drawable drawable, Model model) => true;
        public void EraseAll() { }
        public void Invalidate() { }
        public void Update() { }
        public void SetView(Point3d position, Point3d target, Vector3d upVector, double fieldWidth, double fieldHeight) { }
        public void Zoom(double factor) { }
        public void ZoomExtents(Point3d minPoint, Point3d maxPoint) { }
        public void Dolly(Vector3d vector) { }
        public void Roll(double angle) { }
        public void Orbit(double x, double y) { }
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
