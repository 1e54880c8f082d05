namespace BelviLix.AutoDesign.ServiceApp.Module
{
    /// <summary>
    /// Maintains the static values of the module
    /// </summary>
    internal static class StaticValues
    {
        /// <summary>
        /// Prefix for every module-scoped resource key and error code; changing it orphans all
        /// registered module keys.
        /// </summary>
        internal const string CurrentModuleAbbreviation = "SAPP";
    }
}
