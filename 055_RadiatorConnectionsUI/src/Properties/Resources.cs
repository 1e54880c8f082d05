namespace RadiatorConnections.UI.Properties
{
    /// <summary>
    /// Labels of the coordinate and cost indication. The resource file is absent, so the labels
    /// are held here in their plainest form.
    /// </summary>
    internal static class Resources
    {
        internal static string LabelUndefined => "Undefined";
        internal static string LabelReal => "Real";
        internal static string LabelIndex => "Index";
        internal static string LabelCost => "Cost";
    }
}
