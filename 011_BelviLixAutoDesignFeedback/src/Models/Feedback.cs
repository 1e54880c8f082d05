/*
 * Envelope that pairs metadata with untyped content, which is later serialized to JSON and
 * encrypted.
 */
using BelviLix.AutoDesign.Feedback.Enums;

namespace BelviLix.AutoDesign.Feedback.Models
{
    public class Feedback
    {
        public FeedbackMetaData MetaData { get; set; }
        public object Content { get; set; }
    }
}
