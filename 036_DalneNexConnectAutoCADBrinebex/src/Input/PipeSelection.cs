/*
 * Carries the result of a pipe prompt: the pipes, their spacing, the xref file they came from and
 * the editor whose UCS is used to classify them. Cancelled and Invalid build a fresh marker
 * instance on each read. Direction and RotationVector are recomputed from the first pipe every
 * time, so Pipes must be non-empty, and Editor must be set whenever TransformToWcs is true.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using DalneNex.Connect.AutoCAD.Brinebex.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalneNex.Connect.AutoCAD.Brinebex.Input
{
    public class PipeSelection
    {
        public const int DefaultDistance = 100;

        public PipeSelection()
        {
            this.Distance = DefaultDistance;
            this.XrefFile = string.Empty;
            this.IsValid = true;
        }

        /// <summary>
        /// A cancelled selection still reports IsValid as true, so callers must check IsCancelled
        /// separately.
        /// </summary>
        public static PipeSelection Cancelled
        {
            get
            {
                return new PipeSelection
                {
                    IsCancelled = true,
                };
            }
        }

        public static PipeSelection Invalid
        {
            get
            {
                return new PipeSelection
                {
                    IsValid = false,
                };
            }
        }

        public Editor Editor { get; set; }

        public List<Pipe> Pipes { get; set; }

        public int Distance { get; internal set; }

        public string XrefFile { get; set; }

        public bool IsValid { get; private set; }

        public bool IsCancelled { get; internal set; }

        /// <summary>
        /// True unless Operation is exactly an EditUnit and an xref file is set; a null Operation
        /// or a subclass of EditUnit also gives true.
        /// </summary>
        public bool TransformToWcs
        {
            get =>
                this.Operation?.GetType() != typeof(EditUnit) ||
                string.IsNullOrEmpty(this.XrefFile);
        }

        public object Operation { get; set; }

        public PipeDirection Direction
        {
            get
            {
                Line3d line = new Line3d(Pipes.First().StartPoint, Pipes.First().EndPoint);
                if (TransformToWcs)
                {
                    line.TransformBy(Editor.CurrentUserCoordinateSystem);
                }

                Vector3d direction = line.Direction;
                // Vertical only when Z strictly dominates both X and Y: a direction of (0.6, 0,
                // 0.8) is vertical, while (0.7071, 0, 0.7071) is a tie and stays horizontal.
                if (Math.Abs(direction.Z) > Math.Abs(direction.X) && Math.Abs(direction.Z) > Math.Abs(direction.Y))
                {
                    return PipeDirection.Vertical;
                }

                return PipeDirection.Horizontal;
            }
        }

        /// <summary>
        /// Axis crossed with the pipe direction in BrinebexUtils.GetSideVector: Z for horizontal
        /// pipes, X for vertical ones.
        /// </summary>
        public Vector3d RotationVector
        {
            get
            {
                if (this.Direction == PipeDirection.Horizontal)
                {
                    return Vector3d.ZAxis;
                }

                return Vector3d.XAxis;
            }
        }

        public enum PipeDirection
        {
            Horizontal,
            Vertical,
        }
    }
}
