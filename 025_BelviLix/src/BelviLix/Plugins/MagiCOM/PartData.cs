// Connection data that MagiComUtils writes into a connection stub and reads back from a part, and the sizes of a pipe or duct series.
using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.MagiCOM
{
    /// <summary>A connection of a stub to create: placement, shape (0 round, 1 rectangular) and size in mm.</summary>
    public interface IBelviLixConnectionStub
    {
        Point3D Position { get; }
        Vector3D Direction { get; }
        Vector3D Normal { get; }
        int ShapeID { get; }
        double Diameter { get; }
        double Width { get; }
        double Height { get; }
    }

    /// <summary>A connection read from a part: placement, shape id (0 round) and size in mm.</summary>
    public class PartConnectionData
    {
        public Point3D Position { get; set; }
        public Vector3D Direction { get; set; }
        public Vector3D Normal { get; set; }
        public int ShapeId { get; set; }
        public int Diameter { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class MagiProjPipeSerieSize
    {
        public MagiProjPipeSerieSize(string name)
        {
            Name = name;
        }

        public string Name { get; protected set; }

        /// <summary>The size as shown to the user.</summary>
        public string Title => Name;
    }

    /// <summary>Unit ids of the add-on's product database, as the project's unit groups give them.</summary>
    public class QpdUnit
    {
        public enum UnitId
        {
            UnitQvLs = 1,
            UnitQvLmin = 2,
            UnitQvLh = 3,
            UnitQvM3S = 4,
            UnitQvM3H = 5,
            UnitDpPa = 10,
            UnitDpKpa = 11,
            UnitDpBar = 12,
            UnitDpMbar = 13,
            UnitTc = 20,
            UnitTk = 21
        }
    }
}

namespace BelviLix.Plugins.MagiCOM
{
    using System.Windows.Media.Media3D;

    /// <summary>A connection of a product model, placed and sized before it is written into a connection stub.</summary>
    public class BelviLixConnectionStub : IBelviLixConnectionStub
    {
        /// <summary>The connection's number in the product model.</summary>
        public short Id { get; set; }
        public MagiDefines.EWA_SystemType SysType { get; set; }
        public Point3D Position { get; set; }
        public Vector3D Direction { get; set; }
        public Vector3D Normal { get; set; }
        public int ShapeID { get; set; }
        public double Diameter { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>True when the connection points up (its direction has a positive Z).</summary>
        public bool IsUpwardDirection() => Direction.Z > 0;
    }
}
