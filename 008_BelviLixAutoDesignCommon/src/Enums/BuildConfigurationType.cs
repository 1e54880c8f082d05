namespace BelviLix.AutoDesign.Common.Enums
{
    /// <summary>
    /// Build configuration the running assemblies were made with.
    /// </summary>
    public enum BuildConfigurationType
    {
        Debug,
        Release
    }
}
