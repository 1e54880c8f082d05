using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Numerics
{
    public interface IGeometryData
    {
      /// <summary>
      /// Repeats the type so the data can be dispatched on without its IGeometry.
      /// </summary>
      GeometryType Type { get; } 
      /// <summary>
      /// The outline of the data; extrusions and the callers that read geometry data use it.
      /// </summary>
      IPolygon2 Outline { get; }
    }
}
