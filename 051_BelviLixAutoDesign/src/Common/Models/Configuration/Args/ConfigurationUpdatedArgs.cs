/*
 * Event data for a configuration change, carrying the load status and the configurations before
 * and after; all three are fixed at construction.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.Common.Models.Configuration.Args
{
    internal class ConfigurationUpdatedArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Values are stored as given; null configurations are not rejected.
        /// </summary>
        public ConfigurationUpdatedArgs(ConfigLoadStatus status, MADConfiguration oldConfiguration, MADConfiguration newConfiguration)
        {
            this.LoadStatus = status;
            this.OldConfiguration = oldConfiguration;
            this.NewConfiguration = newConfiguration;
        }

        #endregion


        #region Properties

        public ConfigLoadStatus LoadStatus { get; }
        public MADConfiguration OldConfiguration { get; }
        public MADConfiguration NewConfiguration { get; }

        #endregion
    }
}
