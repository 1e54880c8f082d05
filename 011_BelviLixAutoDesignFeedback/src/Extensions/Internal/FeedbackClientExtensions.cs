using BelviLix.AutoDesign.Feedback.Client.Interfaces;
using BelviLix.AutoDesign.Feedback.Client.Models;
using System.Threading;
using System.Threading.Tasks;

namespace BelviLix.AutoDesign.Feedback.Extensions.Internal
{
    internal static class FeedbackClientExtensions
    {
        /// <summary>
        /// Runs the send with no synchronization context and puts the caller's context back
        /// afterwards.
        /// </summary>
        public static async Task<SendResult> SendFeedbackAsync(this IFeedbackClient client,
            string endpoint, FeedbackClientServices.MetaData meta, string content)
        {
            // Store current context
            var context = SynchronizationContext.Current;

            // Ensure the threading context is clear since async is using http
            // Revit hooks in a custom synchronization context which doesn't like the async calls
            // Not a great way to accomplish this but it works quite well overall
            SynchronizationContext.SetSynchronizationContext(null);

            // The try starts only after the context is cleared, so the finally block restores it
            // whether the send succeeds, throws or faults.
            try
            {
                // With no current context, the continuation after this await is not posted back to
                // the host's context.
                return await client.SendFeedback(endpoint, meta, content);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }
    }
}
