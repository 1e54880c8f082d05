/*
 * Event data for a configuration reload. It pairs the load status with the configuration before
 * and after, all fixed at construction.
 */
using BelviLix.AutoDesign.Common.Enums;
using System;

namespace BelviLix.AutoDesign.Common.Models.Configuration.Args
{
    public class ConfigurationUpdatedArgs : EventArgs
    {
        public ConfigurationUpdatedArgs(ConfigLoadStatus status, MADConfiguration oldConfiguration, MADConfiguration newConfiguration)
        {
            LoadStatus = status;

            OldConfiguration = oldConfiguration;

            NewConfiguration = newConfiguration;
        }

        public ConfigLoadStatus LoadStatus { get; }

        public MADConfiguration OldConfiguration { get; }

        public MADConfiguration NewConfiguration { get; }
    }
}
