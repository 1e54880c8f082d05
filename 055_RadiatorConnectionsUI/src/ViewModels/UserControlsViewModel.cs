namespace RadiatorConnections.UI.ViewModels
{
    /// <summary>
    /// View model of the user controls page, over the shared state.
    /// </summary>
    public class UserControlsViewModel : ViewModelBase
    {
        public UserControlsViewModel(SharedValuesViewModel shared)
            : base(shared) { }
    }
}
