namespace BelviLix.AutoDesign.Common.Interfaces.Services.Internal
{
    /// <summary>
    /// The Common module's own service set (ModuleServices), built by ModuleServicesFactory.
    /// </summary>
    internal interface IModuleServices : IModuleServicesCommon
    {
    }
}
