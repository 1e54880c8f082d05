/*
 * Wraps a design parameter or result in a Feedback envelope whose metadata mixes runtime
 * information with values from the wrapped object. Each public Create calls the matching
 * CreateMeta overload. That overload first calls the private parameterless CreateMeta for a fresh
 * Id, timestamp and runtime fields, then fills the link, domain, type, timing and region. The two
 * hash fields stay null here; FeedbackService.SendFeedbackAsync fills them after it encrypts the
 * content.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Feedback.Enums;
using BelviLix.AutoDesign.Feedback.Interfaces.Factories;
using BelviLix.AutoDesign.Feedback.Models;
using BelviLix.AutoDesign.Models.Interfaces;
using System;

namespace BelviLix.AutoDesign.Feedback.Factories
{
    public class FeedbackFactory : IFeedbackFactory
    {
        public FeedbackFactory(IRuntimeService runtime) { Runtime = runtime; }

        private IRuntimeService Runtime { get; }

        public Models.Feedback Create(IMADParameter parameter)
        {
            FeedbackMetaData meta = CreateMeta(parameter);
            return new Models.Feedback
            {
                MetaData = meta,
                Content = parameter,
            };
        }

        public Models.Feedback Create(IMADResult result)
        {
            FeedbackMetaData meta = CreateMeta(result);
            return new Models.Feedback
            {
                MetaData = meta,
                Content = result,
            };
        }

        public FeedbackMetaData CreateMeta(IMADParameter parameter)
        {
            FeedbackMetaData meta = CreateMeta();
            meta.LinkId = parameter.Id;
            meta.DesignDomain = parameter.Options.DesignDomain.ToString();
            meta.Type = FeedbackContentType.MADParameter;
            // Falls back to the current UTC time when the parameter has no start time. EndTime
            // then copies it and Duration is never set, keeping its default of zero, so parameter
            // feedback always reports a zero-length span.
            meta.StartTime = parameter.MetaData.StartTime ?? DateTime.UtcNow;
            meta.EndTime = meta.StartTime;
            meta.TargetRegion = parameter.Options.CountryCode;
            return meta;
        }

        public FeedbackMetaData CreateMeta(IMADResult result)
        {
            FeedbackMetaData meta = CreateMeta();
            meta.LinkId = result.Id;
            meta.DesignDomain = result.MetaData.DesignDomain.ToString();
            meta.Type = FeedbackContentType.MADResult;
            meta.StartTime = result.MetaData.StartTime ?? DateTime.UtcNow;
            // A missing end time collapses to the start time. For example, a result with StartTime
            // set and EndTime null reports EndTime equal to StartTime, while its Duration is still
            // copied unchanged.
            meta.EndTime = result.MetaData.EndTime ?? meta.StartTime;
            meta.Duration = result.MetaData.Duration;
            meta.TargetRegion = result.MetaData.CountryCode;
            return meta;
        }

        private FeedbackMetaData CreateMeta()
        {
            // Type starts as None, which SendFeedbackAsync rejects, so every public overload must
            // overwrite it. DesignApp and MADAPI may be null, and then the fields read through
            // them stay null.
            return new FeedbackMetaData
            {
                Id = Guid.NewGuid().ToString("D"),
                BuildConfigurationType = Runtime.BuildConfiguration.ToString("G"),
                DesignAppType = Runtime.DesignApp?.Type.ToString("G"),
                DesignAppVersion = Runtime.DesignApp?.Version,
                DesignDomain = null,
                EncryptedContentHash = null,
                EncryptionKeyHash = null,
                MADApiVersion = Runtime.MADAPI?.Version,
                MADServiceAppVersion = Runtime.CurrentApp.Version,
                BelviLixUserIdHash = Runtime.BelviLixUserIdHash,
                SessionId = Runtime.SessionGuidStr,
                TargetRegion = null,
                Timestamp = DateTime.UtcNow,
                Type = FeedbackContentType.None
            };
        }
    }
}
