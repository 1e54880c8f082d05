/*
 * Drives an AutoCAD graphics-system preview that draws into a window given by its handle. Init
 * takes the document's graphics manager and creates a view, kernel, model and device from it.
 * Every other public method except OnSizeChanged does nothing until the manager, device, model and
 * view all exist. Added entities, or a whole current space, go into the view while a running
 * bounding box grows; that box sets the camera in SetView, SetViewFromDB and ZoomExtents. The
 * mouse handlers share the panning and orbiting flags and the last point, so OnMouseDown must come
 * before OnMouseMove for a drag to move the view.
 */
using System;
using System.Drawing;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.Geometry;

namespace BelviLix.Plugins.CAD.Utils
{
    public class GraphicsSystemPreview : IDisposable
    {
        
        /// <summary>
        /// Meaningful only while hasExtents is true; until then the next added box replaces it
        /// instead of being merged with it.
        /// </summary>
        private Extents3d viewExtents = new Extents3d();
        private bool hasExtents;

        public Manager GraphicsManager;
        public Device GraphicsDevice;
        public Autodesk.AutoCAD.GraphicsSystem.Model GraphicsModel;
        public View GraphicsView;
        public GraphicsKernel GraphicsKernel;

        //Keeping track of mouse operations
        bool panning;
        bool orbiting;
        /// <summary>
        /// Last mouse location seen; PanView and OrbitView return the current location to store
        /// here, so each move event applies only the step since the previous event.
        /// </summary>
        Point startPoint;

        public GraphicsSystemPreview() { }

        /// <summary>
        /// Disposes all AutoCAD graphicssystem objects.
        /// </summary>
        public void Dispose()
        {
            //GraphicDevice must be disposed before Model,View,Layout or Doc
            if (GraphicsDevice != null && !GraphicsDevice.IsDisposed)
            {
                // The view is detached from the device before anything else is released, as the
                // comment above requires.
                GraphicsDevice.Erase(GraphicsView);
            }
            if (GraphicsView != null && !GraphicsView.IsDisposed)
            {
                // The kernel is released only inside this view check.
                GraphicsKernel.Dispose();
                GraphicsKernel = null;

                GraphicsView.EraseAll();
                //Dispose everything else
                GraphicsView.Dispose();
                GraphicsView = null;
            }
            if (GraphicsManager != null && !GraphicsManager.IsDisposed)
            {
                if (GraphicsModel != null && !GraphicsModel.IsDisposed)
                {
                    GraphicsModel.Dispose();
                    GraphicsModel = null;
                }
                if (GraphicsDevice != null && !GraphicsDevice.IsDisposed)
                {
                    GraphicsDevice.EraseAll();
                    GraphicsDevice.Dispose();
                    GraphicsDevice = null;
                }
                // The manager came from the document in Init, so it is dropped here but not
                // disposed.
                GraphicsManager = null;
            }
        }

        /// <summary>
        /// Runs only while no manager is held, so repeated calls are ignored until Dispose clears
        /// it.
        /// </summary>
        public void Init(Document doc, IntPtr controlWindowHandle)
        {
            if (GraphicsManager == null)
            {
                GraphicsManager = doc.GraphicsManager;
                GraphicsView = new View();
                GraphicsKernel = new GraphicsKernel();

                // Model and device share one kernel, and the device renders into the given window
                // handle.
                GraphicsModel = GraphicsManager.CreateAutoCADModel(GraphicsKernel);
                GraphicsDevice = GraphicsManager.CreateAutoCADDevice(GraphicsKernel, controlWindowHandle);

                GraphicsDevice.Add(GraphicsView);
            }
        }

        public void ErasePreview()
        {
            if (GraphicsView != null)
            {
                GraphicsView.EraseAll();

                // Resets the box so the next added entity starts a fresh extent instead of growing
                // the old one.
                viewExtents = new Extents3d();
                hasExtents = false;
            }
        }

        /// <summary>
        /// Adds the current space of the database to the view and takes the view extents from the database.
        /// </summary>
        /// <param name="db"></param>
        public void AddCurrentSpaceToView(Database db)
        {
            if (!IsInitialized())
            {
                return;
            }

            // Opens the current space read-only, including erased objects and objects on locked
            // layers; the record is released in the finally block once it has been added to the
            // view.
            var space = db.CurrentSpaceId.Open(OpenMode.ForRead, true, true) as BlockTableRecord;
            try { GraphicsView.Add(space, GraphicsModel); }
            finally { space?.Dispose(); }

            // A max below the min on any axis means the database holds no valid extents. The
            // fallback writes a 0–400 cube back into the database itself.
            if (db.Extmax.X < db.Extmin.X || db.Extmax.Y < db.Extmin.Y || db.Extmax.Z < db.Extmin.Z)
            {
                // valid drawing extents not found
                db.Extmin = new Point3d(0, 0, 0);
                db.Extmax = new Point3d(400, 400, 400);
            }
            // Replaces, rather than merges with, any extents gathered by earlier AddEntity calls.
            viewExtents = new Extents3d(db.Extmin, db.Extmax);
            hasExtents = true;
        }

        /// <summary>
        /// Will setup the camera using the views direction.
        /// </summary>
        /// <param name="viewDirection"></param>
        public void SetView(Vector3D viewDirection)
        {
            if (!IsInitialized())
            {
                return;
            }

            // Builds an orthonormal frame: az is the normalized view direction, ax is a
            // perpendicular (rotating by 0 leaves it unchanged), and ay = az × ax.
            Vector3d az = ACADUtils.DotNetVectorToAcadVector(viewDirection);
            az = az.GetNormal();
            Vector3d ax = az.GetPerpendicularVector().GetNormal();
            ax = ax.RotateBy(0.0, -az);
            Vector3d ay = az.CrossProduct(ax);
            // The extents center; for extents from (0,0,0) to (400,400,400) this gives
            // (200,200,200).
            Point3d eyePos = (viewExtents.MinPoint + 0.5 * (viewExtents.MaxPoint - viewExtents.MinPoint));

            // Inverting the alignment gives a matrix that maps world points into the view frame,
            // where X and Y lie across the screen.
            Matrix3d ActiveVPToDCS =
                Matrix3d.AlignCoordinateSystem(eyePos, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    eyePos, ax, ay, az).Inverse();

            // Width and height are measured from the transformed corners along view X and Y and
            // become the field size.
            Extents3d transformedExtents = new Extents3d(viewExtents.MinPoint, viewExtents.MaxPoint);
            transformedExtents.TransformBy(ActiveVPToDCS);

            // Calculating width and height
            double width = Math.Abs(transformedExtents.MaxPoint.X - transformedExtents.MinPoint.X);
            double height = Math.Abs(transformedExtents.MaxPoint.Y - transformedExtents.MinPoint.Y);

            // The camera sits one unit along az from the center and looks back at it, so it looks
            // along -az.
            Point3d targetPos = eyePos + az;
            GraphicsView.SetView(targetPos, eyePos, ay, width, height);
        }

        /// <summary>
        /// Uses the same steps as SetView, but takes the direction and twist from the active
        /// viewport.
        /// </summary>
        public void SetViewFromDB()
        {
            if (!IsInitialized())
            {
                return;
            }

            double viewHeight = 0, viewLength = 0, viewTwist = 0;
            Point3d ViewCenter = new Point3d();
            Vector3d viewDirection = new Vector3d();
            ACADUtils.GetActiveViewPortInfo(ref viewHeight, ref viewLength, ref ViewCenter, ref viewDirection, ref viewTwist, true);

            viewDirection = viewDirection.GetNormal();
            Vector3d ax = viewDirection.GetPerpendicularVector().GetNormal();
            // The twist turns the screen X axis about the viewing axis, which carries the
            // viewport's rotation into the preview.
            ax = ax.RotateBy(viewTwist, -viewDirection);
            Vector3d ay = viewDirection.CrossProduct(ax);
            Point3d eyePos = (viewExtents.MinPoint + 0.5 * (viewExtents.MaxPoint - viewExtents.MinPoint));

            Matrix3d ActiveVPToDCS =
                Matrix3d.AlignCoordinateSystem(eyePos, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    eyePos, ax, ay, viewDirection).Inverse();

            Extents3d transformedExtents = new Extents3d(viewExtents.MinPoint, viewExtents.MaxPoint);
            transformedExtents.TransformBy(ActiveVPToDCS);

            // Calculating width and height
            double width = Math.Abs(transformedExtents.MaxPoint.X - transformedExtents.MinPoint.X);
            double height = Math.Abs(transformedExtents.MaxPoint.Y - transformedExtents.MinPoint.Y);

            Point3d targetPos = eyePos + viewDirection;
            GraphicsView.SetView(targetPos, eyePos, ay, width, height);
        }

        /// <summary>
        /// A graphicsView must be assigned to the device ( GraphicsDevice.Add(graphicsView) ), 
        /// and a graphicsModel must be assigned to the graphicsView.
        /// </summary>
        /// <param name="entity"></param>
        public void AddEntity(Entity entity)
        {
            if (!IsInitialized())
            {
                return;
            }
            // Extents are taken only when the entity has bounds. Any exception while reading them
            // is swallowed, so the entity is still drawn but adds nothing to the box.
            try
            {
                // In AutoCAD 2013 row below makes computer stuck when some drawing elements are just close zero.
                if (entity.Bounds.HasValue) AddToExtents(entity.GeometricExtents);
            }
            catch { }
            GraphicsView.Add(entity, GraphicsModel);
        }

        public void AddEntity(Entity entity, Point3D extMin, Point3D extMax)
        {
            if (!IsInitialized())
            {
                return;
            }

            Point3d pMin = new Point3d(extMin.X, extMin.Y, extMin.Z);
            Point3d pMax = new Point3d(extMax.X, extMax.Y, extMax.Z);
            // Each supplied corner is added as a zero-size box, so the union covers both corners
            // before the entity's own bounds are added.
            AddToExtents(new Extents3d(pMin, pMin));
            AddToExtents(new Extents3d(pMax, pMax));

            AddEntity(entity);
        }

        /// <summary>
        /// Calls ZoomExtents on this UserControls GraphicsView.
        /// </summary>
        public void ZoomExtents()
        {
            if (!IsInitialized())
            {
                return;
            }
            // Zooms to the accumulated box rather than to the view's own contents; with nothing
            // added, it uses the default Extents3d.
            GraphicsView.ZoomExtents(viewExtents.MinPoint, viewExtents.MaxPoint);
        }

        public void RefreshView()
        {
            if (!IsInitialized())
            {
                return;
            }

            // Invalidating first makes Update redraw the whole view.
            GraphicsView.Invalidate();
            GraphicsView.Update();
        }

        public void SetVisualStyle(VisualStyleType style)
        {
            if (!IsInitialized())
            {
                return;
            }

            // The previous style is released only after the new one is assigned, and only if one
            // existed.
            VisualStyle oldStyle = GraphicsView.VisualStyle;
            GraphicsView.VisualStyle = new VisualStyle(style);
            if (oldStyle != null) oldStyle.Dispose();
        }

        public void ZoomView(double zoomFactor)
        {
            if (!IsInitialized())
            {
                return;
            }
            GraphicsView.Zoom(zoomFactor);
        }

        public void OnMouseWheel(int delta)
        {
            if (!IsInitialized())
            {
                return;
            }

            // A negative delta zooms by 0.5; zero or positive zooms by 1.5.
            ZoomView(delta < 0 ? 0.5 : 1.5);
            RefreshView();
        }

        public void OnMouseMove(bool mbLeft, bool mbRight, bool mbMiddle, Point location, Size clientRectangleSize)
        {
            if (!IsInitialized())
            {
                return;
            }

            // Both flags can be set at once, in which case the pan runs before the orbit on the
            // same move.
            if (panning)
            {
                startPoint = PanView(location);
                RefreshView();
            }

            if (orbiting)
            {
                startPoint = OrbitView(location, clientRectangleSize);
                RefreshView();
            }
        }

        public void OnMouseDown(bool mbLeft, bool mbRight, bool mbMiddle, Point location)
        {
            if (!IsInitialized())
            {
                return;
            }

            // The left button starts an orbit; the middle button starts a pan only when left is
            // not pressed, and the right button is ignored. The start point is recorded whatever
            // button is pressed.
            if (mbLeft)
            {
                orbiting = true;
            }
            else if (mbMiddle)
            {
                panning = true;
            }
            startPoint = location;
        }

        public void OnMouseUp(bool mbLeft, bool mbRight, bool mbMiddle, Point location)
        {
            if (!IsInitialized())
            {
                return;
            }

            // Uses the same priority as OnMouseDown, so releasing left while the middle flag is
            // also given clears only orbiting.
            if (mbLeft)
            {
                orbiting = false;
            }
            else if (mbMiddle)
            {
                panning = false;
            }
        }

        public void OnSizeChanged(Size size)
        {
            // Needs only the device, so a resize is passed on even when the other objects are
            // missing.
            if (GraphicsDevice == null)
            {
                return;
            }
            GraphicsDevice.OnSize(size);
        }

        private bool IsInitialized()
        {
            // The kernel is not part of this check.
            return (GraphicsManager != null) &&
                    (GraphicsDevice != null) &&
                    (GraphicsModel != null) &&
                    (GraphicsView != null);
        }

        private void AddToExtents(Extents3d ext)
        {
            // The first box replaces the default instead of being merged with it.
            if (!hasExtents)
            {
                viewExtents = ext;
                hasExtents = true;
            }
            else
            {
                viewExtents.AddExtents(ext);
            }
        }

        /// <summary>
        /// Moving from (100,100) to (105,98) gives v = (-5,-2,0) × 10 = (-50,-20,0). X is negated
        /// while screen Y is kept, and the view is then dollied by v.
        /// </summary>
        private Point PanView(Point location)
        {
            //Vector pan target
            Vector3d v = new Vector3d(-(location.X - startPoint.X),
                                 (location.Y - startPoint.Y),
                                 0) * 10.0;

            //Dolly the view
            GraphicsView.Dolly(v);

            return location;
        }

        private Point OrbitView(Point location, Size clientRectangleSize)
        {
            // Calculate the view rectangle in device coordinates
            Point2d min = new Point2d(GraphicsView.ViewportExtents.MinPoint.X * clientRectangleSize.Width,
                                     GraphicsView.ViewportExtents.MinPoint.Y * clientRectangleSize.Height);
            // ViewportExtents are fractions of the control, so they are scaled by the client size
            // to get pixels.
            Point2d max = new Point2d(GraphicsView.ViewportExtents.MaxPoint.X * clientRectangleSize.Width,
                                     GraphicsView.ViewportExtents.MaxPoint.Y * clientRectangleSize.Height);

            Rectangle rect = new Rectangle((int)min.X, (int)min.Y, (int)Math.Abs(max.X - min.X), (int)Math.Abs(max.Y - min.Y));

            // For an 800×600 client with the viewport spanning 0–1, width is 801 and height is
            // 601.
            int width = rect.Right - rect.Left + 1;
            int height = rect.Bottom - rect.Top + 1;

            // Continuing the example, the center is (400,300).
            int x = (int)(width / 2f + rect.Left); //x center
            int y = (int)(height / 2f + rect.Top); //y center

            // The arcball radius is 40% of the smaller side: 601 × 0.4 = 240.4.
            double w = Math.Min(width, height) * 0.4f;

            //Arc ball code from point 1
            var p = new Vector3d((startPoint.X - x) / w, -(startPoint.Y - y) / w, 0);
            // A point outside the ball is pushed onto the unit circle at z = 0. A point inside is
            // lifted onto the unit sphere, for example (120/240.4 ≈ 0.5, 0) becomes (0.5, 0,
            // ≈0.866). Either way the result has unit length.
            if (p.LengthSqrd > 1.0) //if we are outside of the circle project onto its edge
            {
                //projection onto unit circle
                double fX = p.X / p.Length;
                double fY = p.Y / p.Length;
                double fZ = p.Z / p.Length;
                p = new Vector3d(fX, fY, fZ);
            }
            else
            {
                //projection onto unit sphere
                double fX = p.X;
                double fY = p.Y;
                double fZ = Math.Sqrt(1.0 - p.X * p.X - p.Y * p.Y);
                p = new Vector3d(fX, fY, fZ);
            }

            // The current mouse location is mapped in the same way as the start point.
            var q = new Vector3d((location.X - x) / w, -(location.Y - y) / w, 0);
            if (q.LengthSqrd > 1.0) //if we are outside of the circle project onto its edge
            {
                double fX = q.X / q.Length;
                double fY = q.Y / q.Length;
                double fZ = q.Z / q.Length;
                q = new Vector3d(fX, fY, fZ);
            }
            else
            {
                double fX = q.X;
                double fY = q.Y;
                double fZ = Math.Sqrt(1.0 - q.X * q.X - q.Y * q.Y);
                q = new Vector3d(fX, fY, fZ);
            }

            Vector3d r = p;

            // Because p and q are unit vectors, r = p × q is the rotation axis and its length is
            // the sine of the angle between them.
            r = r.CrossProduct(q);

            Vector3d RV = r;
            RV = new Vector3d(RV.X, RV.Y, 0);

            // The angle of the axis's screen-plane projection, measured from Y.
            double xRoll = Math.Atan2(RV.X, RV.Y);

            double arcLength = r.Length;

            // Derives the tilt of the axis from view Z, offset by π/2; with no movement (zero
            // length) only π/2 remains.
            double yOrbitAzi = (arcLength != 0.0) ? (Math.Acos((r.Z) / (arcLength)) + Math.PI / 2) : (Math.PI / 2);

            // Clamps the value so rounding cannot push Asin out of its domain.
            if (arcLength > 1.0) { arcLength = 1.0; };
            double xOrbitAlt = Math.Asin(arcLength);

            //Execute
            GraphicsView.Roll(xRoll);
            // With the roll above, this turns the axis into place; the altitude orbit then applies
            // the rotation, and the last two calls undo the alignment in reverse order.
            GraphicsView.Orbit(0.0f, yOrbitAzi);
            GraphicsView.Orbit(xOrbitAlt, 0.0f);
            GraphicsView.Orbit(0.0f, -yOrbitAzi);
            GraphicsView.Roll(-xRoll);

            // Becomes the new start point, so the next move rotates from here.
            return location;
        }
    }
}
