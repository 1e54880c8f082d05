namespace RadiatorConnections.UI.ViewModels
{
    /// <summary>
    /// Base of the page view models: each reads and writes the state shared by all views.
    /// </summary>
    public class ViewModelBase
    {
        public ViewModelBase(SharedValuesViewModel shared)
        {
            Shared = shared;
        }

        public SharedValuesViewModel Shared { get; }
    }
}
