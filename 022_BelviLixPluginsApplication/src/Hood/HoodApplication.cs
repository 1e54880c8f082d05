/*
 * Inserts a hood product in three steps: the connection module builds a hood from the plugin
 * version, the application name and the supply and extract system maps; the shared service inserts
 * it; and a successful insert is logged as a statistic. HoodConnModule and HoodService are not
 * assigned here, so a derived class must set both before CommandInsert runs.
 */
using BelviLix.Plugins.Application.ConnectionModule;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Hood;
using BelviLix.Plugins.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace BelviLix.Plugins.Application.Hood
{
    public abstract class HoodApplication : BasePluginApplication
    {
        #region Constants and Fields

        /// <summary>
        /// Static, so one service is shared by every instance of every derived hood application.
        /// </summary>
        protected static HoodService HoodService;
        protected HoodConnectionModule HoodConnModule;

        #endregion

        /// <summary>
        ///     Base constructor for hood application.
        /// </summary>
        /// <param name="pluginName">Name of the plugin so that common implementaions can
        /// be added from there.</param>
        public HoodApplication(string pluginName)
            : base(pluginName)
        {
        }

        /// <summary>
        ///     Insert command for hood application.
        /// </summary>
        public virtual void CommandInsert(Version pluginVersion, Dictionary<long, string> supplySystems,
            Dictionary<long, string> extractSystems)
        {
            var hood = HoodConnModule.StartInsertOperation(pluginVersion, CustomerData.ApplicationName, supplySystems, extractSystems);

            if (hood != null)
            {
                var insertedProductCode = HoodService.InsertHood(hood);

                // First() throws if HoodModules is empty; the first module's code is logged as the
                // requested code and the service's return as the inserted code.
                if (insertedProductCode != null)
                    AddStatistics(this, Plugins.Statistics.Action.Inserted, hood.HoodModules.First().ProductCode, insertedProductCode, hood.StatisticsProductClass(), hood.StatisticsCustomClass());
            }
        }
    }
}
