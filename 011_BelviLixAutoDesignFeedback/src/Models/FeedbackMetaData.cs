/*
 * Mutable metadata for one feedback item. FeedbackFactory fills the identity, runtime and timing
 * fields, FeedbackService.SendFeedbackAsync adds the two hash fields, and FeedbackService.GetMeta
 * copies everything into the client's MetaData model before sending.
 */
using BelviLix.AutoDesign.Feedback.Enums;
using System;

namespace BelviLix.AutoDesign.Feedback.Models
{
    public class FeedbackMetaData
    {
        public string Id { get; set; }

        public string LinkId { get; set; }

        public FeedbackContentType Type { get; set; }

        public string DesignAppType { get; set; }

        public string DesignDomain { get; set; }

        public Version DesignAppVersion { get; set; }

        public Version MADApiVersion { get; set; }

        public Version MADServiceAppVersion { get; set; }

        public string BuildConfigurationType { get; set; }

        public string SessionId { get; set; }

        public string BelviLixUserIdHash { get; set; }

        /// <summary>
        /// Set to UtcNow when the factory builds the record, separate from StartTime.
        /// </summary>
        public DateTime Timestamp { get; set; }

        public DateTime StartTime { get; set; }
        
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Sent as whole milliseconds; GetMeta drops any fraction.
        /// </summary>
        public TimeSpan Duration { get; set; }

        public string TargetRegion { get; set; }

        public string EncryptionKeyHash { get; set; }

        public string EncryptedContentHash { get; set; }

        private object AdditionalMetaData { get; set; }

    }
}
