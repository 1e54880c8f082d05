/*
 * Hooks a content view implements to react when navigation starts and completes.
 */
namespace BelviLix.AutoDesign.ServiceApp.Interfaces
{
    public interface INavigationContentView
    {
        void OnNavigating();

        void OnNavigated();
    }
}
