using SyveRia.Adapter.Models.Args;

namespace SyveRia.Adapter.Services
{
    /// <summary>
    /// Handler for the completion of the parameter conversion.
    /// </summary>
    public delegate void OnParameterConversionCompletedHandler(object sender, OnParameterConversionCompleted args);

    /// <summary>
    /// Handler for the completion of the routing.
    /// </summary>
    public delegate void OnRoutingCompletedHandler(object sender, OnRoutingCompletedArgs args);
}
