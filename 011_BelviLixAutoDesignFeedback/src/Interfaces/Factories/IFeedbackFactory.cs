using BelviLix.AutoDesign.Feedback.Models;
using BelviLix.AutoDesign.Models.Interfaces;

namespace BelviLix.AutoDesign.Feedback.Interfaces.Factories
{
    /// <summary>
    /// Exposes functions to create new Feedback instances with given parameters or results
    /// </summary>
    public interface IFeedbackFactory
    {
        /// <summary>
        /// Create a new Feedback instance according to given parameter
        /// </summary>
        Feedback.Models.Feedback Create(IMADParameter parameter);
        
        /// <summary>
        /// Create a new Feedback instance according to given result
        /// </summary>
        Feedback.Models.Feedback Create(IMADResult result);

        /// <summary>
        /// Create a new FeedbackMetaData instance according to given parameter
        /// </summary>
        FeedbackMetaData CreateMeta(IMADParameter parameter);        

        /// <summary>
        /// Create a new FeedbackMetaData instance according to given result
        /// </summary>        
        FeedbackMetaData CreateMeta(IMADResult result);
    }
}
