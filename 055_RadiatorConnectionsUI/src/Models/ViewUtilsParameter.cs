namespace RadiatorConnections.UI.Models
{
    /// <summary>
    /// Input of IWpf3DModelBuilder.CreateUtilities; nothing in the program sets or reads a member.
    /// </summary>
    public class ViewUtilsParameter
    {
    }
}
