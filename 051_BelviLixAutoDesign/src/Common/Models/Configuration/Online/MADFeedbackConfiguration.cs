/*
 * Feedback settings: per-area enable flags, an endpoint key and a cloud environment, with a string
 * wrapper for the environment.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.Common.Models.Configuration.Online
{
    internal class MADFeedbackConfiguration
    {
        #region Properties

        public bool EnableFeedback { get; set; } = true;
        public bool EnableParameterFeedback { get; set; } = true;
        public bool EnableResultFeedback { get; set; } = true;
        public bool EnableActionsFeedback { get; set; } = true;

        /// <summary>
        /// Defaults to the enum member name of FeedbackAPI.
        /// </summary>
        public string EndpointKey { get; set; } = Endpoint.FeedbackAPI.ToString();

        public string EnvironmentStr
        {
            get => Environment.ToString();
            // An unparsable value falls back to default(CloudEnvironment), the enum's zero value,
            // not the Production initializer.
            set => Environment = Enum.TryParse(value, ignoreCase: true, out CloudEnvironment env) ? env : default(CloudEnvironment);
        }

        public CloudEnvironment Environment { get; set; } = CloudEnvironment.Production;

        #endregion
    }
}
