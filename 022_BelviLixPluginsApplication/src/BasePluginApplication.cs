/*
 * Provides the shared base for plugin applications: it holds the plugin name and customer data,
 * owns a statistics collector, and offers helpers for version strings, assembly titles, error
 * boxes and update checks. Initialize opens the statistics store against the InfluxDb telemetry
 * server and Close flushes it, so AddStatistics calls belong between the two. AddStatistics
 * derives a discipline from the caller's runtime type, builds a PluginStats record and routes it
 * by action to insert or update counters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

using BelviLix.Plugins;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Extensions;
using BelviLix.Plugins.Statistics;
using BelviLix.Plugins.Updater;
using BelviLix.Plugins.Application.Models;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Application.Views;
using BelviLix.Plugins.Application;

using BelviLix.Plugins.Application.Ventilation;
using BelviLix.Plugins.Application.AHU;
using BelviLix.Plugins.Application.Hood;
using BelviLix.Plugins.Application.Piping;
using BelviLix.Plugins.Application.Shunt;

namespace BelviLix.Plugins.Application
{
    public abstract class BasePluginApplication
    {
        public string PluginName { get; set; }

        public CustomerData CustomerData { get; set; }

        public BelviLixPluginStatistics DBPluginStats { get; set; }

        /// <summary>
        /// Static, so shared by every instance in the process; set only after a check completes
        /// with no updates, so a found update or an exception leaves later calls free to check
        /// again.
        /// </summary>
        private static bool updatesChecked = false;

        public BasePluginApplication(string pluginName)
        {
            PluginName = pluginName;

            // Created here so DBPluginStats is never null after construction; Initialize and Close
            // start and flush it.
            DBPluginStats = new BelviLixPluginStatistics();
        }

        #region Public Methods

        /// <summary>
        /// Show Exception Message
        /// </summary>
        public void ShowException(Exception ex, string applicationNameVersion)
        {
            MessageBox.Show(ex.Message, applicationNameVersion);
        }

        /// <summary>
        /// Virtual so derived applications can extend start-up; an override that skips this base
        /// call leaves the statistics store uninitialized by this class.
        /// </summary>
        public virtual void Initialize()
        {
            this.DBPluginStats.InitializeStatistics(TelemetryServer.InfluxDb);
        }

        public virtual void Close()
        {
            this.DBPluginStats.FlushStatistics();
        }

        #region Statistics

        /// <summary>
        /// Repeats what Initialize does, as CloseStatsDB repeats Close.
        /// </summary>
        [Obsolete("Method not needed. To be removed.")]
        public void InitializeStatsDB()
        {
            this.DBPluginStats.InitializeStatistics(TelemetryServer.InfluxDb);
        }

        [Obsolete("Method not needed. To be removed.")]
        public void CloseStatsDB()
        {
            this.DBPluginStats.FlushStatistics();
        }

        /// <summary>
        /// CustomerData and its PlatformSettings must be set, since both this method and
        /// CreateStatistics read them; productFamilyCode becomes the record's ProductCode.
        /// </summary>
        public void AddStatistics(object callingClass, Statistics.Action action, string productFamilyCode, string productVariantCode, string productClass, string customClass)
        {
            // Discipline stays empty for a null caller or any type not listed below; a
            // ShuntApplication caller, for example, yields "Piping".
            string discipline = string.Empty;
            if (callingClass != null)
            {
                if (callingClass is VentilationApplication || callingClass is AhuPluginApplication || callingClass is HoodApplication)
                {
                    discipline = "Ventilation";
                }
                else if (callingClass is ShuntApplication || callingClass is PipingApplication)
                {
                    discipline = "Piping";
                }
            }
            PluginStats stats = CreateStatistics(action,
                                    CustomerData.PlatformSettings.PlatformId,
                                    CustomerData.PlatformSettings.PlatformVersion,
                                    productFamilyCode,
                                    productVariantCode,
                                    discipline,
                                    productClass,
                                    customClass);
            // Insert counts as an insertion; Thumbnail, Edit and RightClick count as updates; any
            // other action builds the record but stores nothing.
            switch (action)
            {
                case Statistics.Action.Insert:
                    {
                        this.DBPluginStats.AddInsertStatistics(stats);
                        return;
                    }
                case Statistics.Action.Thumbnail:
                case Statistics.Action.Edit:
                case Statistics.Action.RightClick:
                    {
                        this.DBPluginStats.AddUpdateStatistics(stats);
                        return;
                    }
                default:
                    return;
            }
        }

        #endregion

        public string GetAssemblyPluginVersion(string format)
        {
            Version ver = Assembly.GetCallingAssembly().GetName().Version;
            switch (format)
            {
                case "{0}.{1}.{2}":
                    return string.Format(format, ver.Major, ver.Minor, ver.Build);
                case "{0}{1}{2}":
                    return string.Format(format, ver.Major, ver.Minor.ToString().PadLeft(2, '0'), ver.Build.ToString().PadLeft(2, '0'));
                default:
                    return ver.ToString();
            }
        }

        public Version GetAssemblyPluginVersion()
        {
            return Assembly.GetCallingAssembly().GetName().Version;
        }

        /// <summary>
        /// The calling assembly must carry an AssemblyTitleAttribute; without one the lookup
        /// returns null and reading Title throws.
        /// </summary>
        public string GetAssemblyTitle()
        {
            return ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetCallingAssembly(), typeof(AssemblyTitleAttribute), false)).Title;
        }

        /// <summary>
        /// Does nothing in this class; derived applications override it to record the exception and
        /// comment.
        /// </summary>
        public virtual void WriteLogComment(Exception e, string comment)
        {
        }


        /// <summary>
        /// Returns true when the updater's Check reports a positive count; any exception is
        /// swallowed and reported as false.
        /// </summary>
        public virtual bool CheckForUpdates(Updater.Updater updater)
        {
            try
            {
                if (!updatesChecked)
                {
                    if(updater.Check(false) > 0)
                    {
                        return true;
                    }
                    updatesChecked = true;
                }
            }
            catch(Exception)
            {
            }

            return false;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Combines the passed action, platform and product values with manufacturer, module and
        /// application name from CustomerData and the installed application version.
        /// </summary>
        private PluginStats CreateStatistics(Statistics.Action action, string platform, string platformVersion, string productCode, string productVariantCode, string discipline, string productClass, string customClass)
        {
            PluginStats stats = new PluginStats();
            stats.Action = action;
            stats.ManufacturerName = CustomerData.ManufacturerName;
            stats.ManufacturerId = CustomerData.ManufacturerId;
            stats.ModuleName = CustomerData.ModuleName;
            stats.Platform = platform;
            stats.PlatformVersion = platformVersion;
            stats.PluginName = CustomerData.ApplicationName;
            stats.PluginVersion = InstallationInfo.GetInstance().GetApplicationVersion().ToString(); 
            stats.ProductCode = productCode;
            stats.VariantCode = productVariantCode;
            stats.Discipline = discipline;
            stats.ProductClass = productClass;
            stats.CustomClass = customClass;

            return stats;
        }
        #endregion
    }
}
