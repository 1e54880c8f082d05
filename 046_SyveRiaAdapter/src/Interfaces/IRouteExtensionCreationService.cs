using BelviLix.AutoDesign.Models;

namespace SyveRia.Adapter.Interfaces
{
    /// <summary>
    /// Service for adding route extensions to routing results.
    /// </summary>
    public interface IRouteExtensionCreationService
    {
        /// <summary>
        /// Tries to add <see cref="RouteExtension"/>s to <paramref name="result"/>.<br/>
        /// No error is raised upon problems, returning false.
        /// </summary>
        /// <param name="result">The result to add <see cref="RouteExtension"/>s to.</param>
        /// <param name="parameter">The parameters the <paramref name="result"/> was created with.</param>
        /// <returns>True upon success, false otherwise</returns>
        bool TryAddRouteExtensions(MADResult result, MADParameter parameter);

        /// <summary>
        /// Adds <see cref="RouteExtension"/>s to the <paramref name="result"/>.<br/>
        /// In case of an error an event of type <see cref="Events.OnErrorCreated"/> is generated and a <see cref="SyveRia.Adapter.Exceptions.ProcessFailedException"/> is thrown.<br/>
        /// The creator also user-logs an explanation.
        /// </summary>
        /// <param name="result">The result to add <see cref="RouteExtension"/>s to.</param>
        /// <param name="parameter">The parameters the <paramref name="result"/> was created with.</param>
        /// <exception cref="SyveRia.Adapter.Exceptions.ProcessFailedException">Added <see cref="RouteExtension"/>s cannot be validated, so neither <paramref name="result"/> should be used any more.</exception>
        void AddRouteExtensions(MADResult result, MADParameter parameter);
    }
}
