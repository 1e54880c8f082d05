/*
 * Flags for which DXF entity kinds the converter draws; all default to false.
 */
namespace BelviLix.Plugins.Models
{
    public class DxfConverterSettings
    {
        public bool DrawInserts { get; set; }
        public bool Draw3DFaces { get; set; }
        public bool DrawSplines { get; set; }
        public bool DrawLines { get; set; }
        public bool DrawCircles { get; set; }
    }
}
