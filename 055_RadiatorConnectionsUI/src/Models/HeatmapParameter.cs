namespace RadiatorConnections.UI.Models
{
    /// <summary>
    /// Input of IWpf3DModelBuilder.CreateHeatmap; nothing in the program sets or reads a member.
    /// </summary>
    public class HeatmapParameter
    {
    }
}
