// Stand-in for the Qdraw geometry library's value types, enumerations and connection ports/points.
using System;

namespace Qdraw
{
    public enum qmdKeyWordEnum : uint
    {
        /// <summary>Class of the record that holds a Q-model in a .qmd database.</summary>
        E_QKW_QMODEL = 5395539
    }

    public enum qmdHeaderEnum : short
    {
        /// <summary>Attribute (int) of the Q-model record holding its version, e.g. 20131205.</summary>
        E_QMD_HDR_QMODELVERSION = 1
    }

    public enum calculationResolution
    {
        NormalResolution,
        HighetResolution
    }

    public class C3dPoint
    {
        public double x;
        public double y;
        public double z;
    }

    public class C3dVector
    {
        public double dx;
        public double dy;
        public double dz;
    }

    /// <summary>Size of a connection port: shape 0 is circular (width is the diameter), 1 and 2 are rectangular.</summary>
    public class CConnectionSize
    {
        public short shape;
        public double width;
        public double height;

        public bool isCircular() => shape == 0;

        public bool isRectangular() => shape == 1 || shape == 2;
    }

    /// <summary>A model parameter with its current value and description.</summary>
    public class CQmdParameter
    {
        public string id;
        public string value;
        public string desc;
    }

    /// <summary>A public variable of the model, calculated from the parameters.</summary>
    public class CQmdVariable
    {
        public string id;
        public double value;
    }

    /// <summary>A duct or pipe connection port of a model, calculated for the current parameter values.</summary>
    public class CQmdConnectionPort
    {
        public enum enumConnectionId
        {
            ConnectionIdDuctConnection = 201
        }

        readonly short id;
        readonly double[] position;
        readonly double[] direction;
        readonly double[] normal;
        readonly CConnectionSize size;

        internal CQmdConnectionPort(short id, double[] position, double[] direction, double[] normal, CConnectionSize size)
        {
            this.id = id;
            this.position = position;
            this.direction = direction;
            this.normal = normal;
            this.size = size;
        }

        public short connectionId() => id;

        public void getPosition(ref C3dPoint point) => point = Geometry.Point(position);

        public void getDirection(ref C3dVector vector) => vector = Geometry.Vector(direction);

        public void getNormal(ref C3dVector vector) => vector = Geometry.Vector(normal);

        public void getConnectionSize(ref CConnectionSize connectionSize)
        {
            connectionSize = new CConnectionSize { shape = size.shape, width = size.width, height = size.height };
        }

        /// <summary>The size in whole millimetres: shape, width (diameter) and height.</summary>
        public void getConnectionSize(ref short shape, ref short width, ref short height)
        {
            shape = size.shape;
            width = (short)Math.Round(size.width);
            height = (short)Math.Round(size.height);
        }
    }

    /// <summary>A connection or installation point of a model, calculated for the current parameter values.</summary>
    public class CQmdConnectionPoint
    {
        /// <summary>Installation points: ceiling, wall (back) and floor.</summary>
        public enum enumConnectionId
        {
            ConnectionIdCeiling = 111,
            ConnectionIdBack = 112,
            ConnectionIdFloat = 113
        }

        readonly short id;
        readonly double[] position;
        readonly double[] direction;
        readonly double[] normal;
        readonly double[] size;

        internal CQmdConnectionPoint(short id, double[] position, double[] direction, double[] normal, double[] size)
        {
            this.id = id;
            this.position = position;
            this.direction = direction;
            this.normal = normal;
            this.size = size;
        }

        public short connectionId() => id;

        public void getPosition(ref C3dPoint point) => point = Geometry.Point(position);

        public void getDirection(ref C3dVector vector) => vector = Geometry.Vector(direction);

        public void getNormal(ref C3dVector vector) => vector = Geometry.Vector(normal);

        public void getSize(ref double width, ref double height, ref double depth)
        {
            width = size[0];
            height = size[1];
            depth = size[2];
        }
    }

    /// <summary>The calculated picture model: the model's boxes for the current parameter values.</summary>
    public class C3dGmodel
    {
        internal double[][] Boxes = new double[0][];

        /// <summary>Smallest box holding every part of the model; false for a model without parts.</summary>
        public bool getBoundingBox(ref C3dPoint min, ref C3dPoint max)
        {
            if (Boxes.Length == 0)
                return false;
            min = new C3dPoint { x = double.MaxValue, y = double.MaxValue, z = double.MaxValue };
            max = new C3dPoint { x = double.MinValue, y = double.MinValue, z = double.MinValue };
            foreach (var b in Boxes)
            {
                min.x = Math.Min(min.x, Math.Min(b[0], b[3]));
                min.y = Math.Min(min.y, Math.Min(b[1], b[4]));
                min.z = Math.Min(min.z, Math.Min(b[2], b[5]));
                max.x = Math.Max(max.x, Math.Max(b[0], b[3]));
                max.y = Math.Max(max.y, Math.Max(b[1], b[4]));
                max.z = Math.Max(max.z, Math.Max(b[2], b[5]));
            }

            return true;
        }
    }

    internal static class Geometry
    {
        public static C3dPoint Point(double[] p) => new C3dPoint { x = p[0], y = p[1], z = p[2] };

        public static C3dVector Vector(double[] v) => new C3dVector { dx = v[0], dy = v[1], dz = v[2] };
    }
}
