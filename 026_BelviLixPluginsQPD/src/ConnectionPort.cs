/*
 * Wraps either a connection port or a connection point from the Qdraw library and reads its
 * geometry as WPF 3D types, so callers can handle both the same way. Each constructor sets one of
 * the two fields and leaves the other null, so every getter asks whichever object is present. The
 * size and shape getters check the port first and fall back to the point. If neither object is
 * present, they return a default value.
 */
using System;
using System.Windows.Media.Media3D;
using Qdraw;
using MagiQpdSrv;

namespace BelviLix.Plugins.QPD
{
    public class ConnectionPort
    {
        /// <summary>
        /// Only one of this field and connPoint is set by a constructor. Getters rely on the other
        /// being null.
        /// </summary>
        private readonly CQmdConnectionPort connPort;
        private readonly CQmdConnectionPoint connPoint;

        public ConnectionPort(CQmdConnectionPort connPort)
        {
            this.connPort = connPort;
        }

        public ConnectionPort(CQmdConnectionPoint point)
        {
            this.connPoint = point;
        }

        /// <summary>
        /// Position of connection port
        /// </summary>
        public Point3D Position
        {
            get
            {
                // Both calls are null-conditional, so only the wrapped object fills the point. If
                // the constructor was given null, the result is the origin (0, 0, 0).
                var point = new C3dPoint();
                connPort?.getPosition(ref point);
                connPoint?.getPosition(ref point);
                return new Point3D(point.x, point.y, point.z);
            }
        }

        /// <summary>
        /// Direction of connection port
        /// </summary>
        public Vector3D Direction
        {
            get
            {
                var vector = new C3dVector();
                connPort?.getDirection(ref vector);
                connPoint?.getDirection(ref vector);
                return new Vector3D(vector.dx, vector.dy, vector.dz);
            }
        }

        /// <summary>
        /// Normal of connection port
        /// </summary>
        public Vector3D Normal
        {
            get
            {
                var vector = new C3dVector();
                connPort?.getNormal(ref vector);
                connPoint?.getNormal(ref vector);
                return new Vector3D(vector.dx, vector.dy, vector.dz);
            }
        }

        /// <summary>
        /// Diameter of connection port (valid for circular ports)
        /// </summary>
        public double Diameter
        {
            get
            {
                // A port's width counts as a diameter only when the library reports the port as
                // circular. For a rectangular port the code falls through, finds connPoint null,
                // and returns 0.
                if (connPort != null)
                {
                    var connectionSize = new CConnectionSize();
                    connPort.getConnectionSize(ref connectionSize);

                    if (connectionSize.isCircular())
                    {
                        return connectionSize.width;
                    }
                }

                if (connPoint != null)
                {
                    double width = 0;
                    double height = 0;
                    double depth = 0;
                    connPoint.getSize(ref width, ref height, ref depth);
                    // Point widths are rounded to one decimal place here, so 99.96 becomes 100.0.
                    // Width and Height return point sizes unrounded.
                    return Math.Round(width, 1);
                }

                return 0;
            }
        }


        /// <summary>
        /// Height of connection port (valid for rectangular ports)
        /// </summary>
        public double Height
        {
            get
            {
                if (connPort != null)
                {
                    var connectionSize = new CConnectionSize();
                    connPort.getConnectionSize(ref connectionSize);
                    // A circular port is not rectangular, so it falls through to the point branch
                    // and, with connPoint null, returns 0.
                    if (connectionSize.isRectangular())
                    {
                        return connectionSize.height;
                    }
                }

                if (connPoint != null)
                {
                    double width = 0;
                    double height = 0;
                    double depth = 0;
                    connPoint.getSize(ref width, ref height, ref depth);
                    return height;
                }

                return 0;
            }
        }


        /// <summary>
        /// Width of connection port (valid for rectangular ports)
        /// </summary>
        public double Width
        {
            get
            {
                if (connPort != null)
                {
                    var connectionSize = new CConnectionSize();
                    connPort.getConnectionSize(ref connectionSize);

                    // Unlike Diameter, a port's width is returned only for rectangular ports. A
                    // circular port's width is available through Diameter instead.
                    if (connectionSize.isRectangular())
                    {
                        return connectionSize.width;
                    }
                }

                if (connPoint != null)
                {
                    double width = 0;
                    double height = 0;
                    double depth = 0;
                    connPoint.getSize(ref width, ref height, ref depth);
                    return width;
                }

                return 0;
            }
        }

        /// <summary>
        /// 0 for Circular, 1 for Rectangular ports
        /// </summary>
        public short Shape
        {
            get
            {
                if (connPort != null)
                {
                    var connectionSize = new CConnectionSize();
                    connPort.getConnectionSize(ref connectionSize);
                    // For ports, the shape code comes straight from the library's size object and
                    // is not checked against the 0/1 convention.
                    return connectionSize.shape;
                }

                if (connPoint != null)
                {
                    double width = 0;
                    double height = 0;
                    double depth = 0;
                    connPoint.getSize(ref width, ref height, ref depth);
                    // A point counts as circular when its height is below 0.0001. For example, a
                    // size of 100 × 0 gives 0 and a size of 100 × 50 gives 1.
                    return height < 0.0001 ? (short)0 : (short) 1;
                }

                // -1 marks a wrapper built from null, where neither object exists.
                return -1;
            }
        }

        /// <summary>
        /// ID of connection port
        /// </summary>
        public short ID
        {
            get
            {
                // There is no fallback value here. If both fields are null, calling connectionId
                // on connPoint throws a NullReferenceException.
                if (connPort == null)
                {
                    return connPoint.connectionId();
                }

                return connPort.connectionId();
            }
        }
    }
}
