using BelviLix.AutoDesign.Feedback.Client.Interfaces;
using BelviLix.AutoDesign.Feedback.Enums;

namespace BelviLix.AutoDesign.Feedback.Interfaces.Factories
{
    /// <summary>
    /// Exposes functions to create new FeedbackClient instances.
    /// </summary>
    public interface IFeedbackClientFactory
    {
        /// <summary>
        /// Creates a new FeedbackClient using given client scheme
        /// </summary>
        IFeedbackClient CreateFeedbackClient(FeedbackClientScheme clientScheme);
    }
}
