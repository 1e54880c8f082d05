using BelviLix.AutoDesign.Feedback.Models;
using System;
using System.Threading.Tasks;

namespace BelviLix.AutoDesign.Feedback.Services
{
    /// <summary>
    /// Exposes functions to send feedback collected by BelviLix AutoDesign 
    /// </summary>
    public interface IFeedbackService
    {
        /// <summary>
        /// Attempts to send feedback. Errors are handled and information is written on the log
        /// </summary>
        /// <returns>Boolean indicating that the sending was successful</returns>
        bool TrySendFeedback(Feedback.Models.Feedback feedback);

        /// <summary>
        /// Attempts to send feedback asynchronously. Errors are handled and information is written on the log
        /// </summary>
        /// <returns>Boolean indicating that the sending was successful</returns>
        Task<bool> TrySendFeedbackAsync(Feedback.Models.Feedback feedback);

        /// <summary>
        /// Utilizes the TrySendFeedback method. Informs user about successful sending with a window
        /// or about failed sending with a warning popup.
        /// </summary>
        void SendFeedback(Feedback.Models.Feedback feedback);

        /// <summary>
        /// Utilizes the TrySendFeedbackAsync method. Informs user about successful sending with a window
        /// or about failed sending with a warning popup.
        /// </summary>
        Task SendFeedbackAsync(Feedback.Models.Feedback feedback);
    }
}
