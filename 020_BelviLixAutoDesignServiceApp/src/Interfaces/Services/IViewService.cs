using System.Windows.Controls;

namespace BelviLix.AutoDesign.ServiceApp.Interfaces.Services
{
    /// <summary>
    /// Views are stored by key, and keys are matched without regard to case.
    /// </summary>
    public interface IViewService
    {
        /// <summary>
        /// The (initial) main view of the app.
        /// </summary>
        object MainView { get; }

        /// <summary>
        /// Checks if a view with the desired key exists
        /// </summary>
        /// <param name="key">The key of the desired view</param>
        /// <returns>True if a view with the key exists</returns>
        bool HasView(string key);

        /// <summary>
        /// Adds the desired view to the <see cref="IViewService"/>. A view can 
        /// only be added to the internal dictionary if the specified key doesn't already exist.
        /// </summary>
        /// <param name="key">The key used as ID</param>
        /// <param name="view">The view</param>
        void AddView(string key, Page view);

        /// <summary>
        /// Gets the desired view by key
        /// </summary>
        /// <param name="key">Key of the desired view. The key is case insensitive</param>
        /// <returns>Desired view</returns>
        Page GetView(string key);

        /// <summary>
        /// Gets the current DataContext of the desired view. Returns null if the
        /// view can not be resolved or if it has no DataContext.
        /// </summary>
        /// <param name="key">The desired key</param>
        /// <returns>The DataContext object</returns>
        object GetViewModel(string key);

        /// <summary>
        /// Gets the current DataContext of the desired view. Returns null if the
        /// view can not be resolved or if it has no DataContext.
        /// </summary>
        /// <typeparam name="T">The type of DataContext</typeparam>
        /// <param name="key">The desired key</param>
        /// <returns>The DataContext object</returns>
        T GetViewModel<T>(string key);

        /// <summary>
        /// Attempts to navigate to the desired view using the internal <see cref="NavigationService"/>
        /// </summary>
        /// <param name="key">Key of the desired view</param>
        void NavigateToView(string key);

        /// <summary>
        /// Attempts to show the view using the internal <see cref="NavigationService"/>
        /// by using the <see cref="NavigationService.Navigate"/> method.
        /// </summary>
        /// <param name="key"></param>
        void Show(string key);

        /// <summary>
        /// Attempts to show the main view using <see cref="Show(string)"/>
        /// </summary>
        void Show();

        /// <summary>
        /// Attempts to show the desired view as modal dialog.
        /// The internal <see cref="NavigationService"/> will be used.
        /// </summary>
        /// <param name="key"></param>
        void ShowDialog(string key);

        /// <summary>
        /// Attempts to show the main view as modal dialog using <see cref="ShowDialog(string)"/>.
        /// It is not allowed to show multiple modal dialogs. 
        /// Any subsequent calls of this method will have no effect.
        /// </summary>
        void ShowDialog();

        /// <summary>
        /// Closes the currently showing modal dialog (if any).
        /// </summary>
        void Close();

        /// <summary>
        /// Attempts to hide the main view, this is an alias for <see cref="Close"/>
        /// </summary>
        void Hide();
    }
}
