/*
 * Base class for the AutoCAD connect module. LoadModule creates and initializes the settings
 * object under AutoCAD's product culture, registers the features found in the calling assembly and
 * then marks the module as loaded. InitializeModuleUIOnStartup creates the AutoCADUI helper and
 * builds the ribbon UI when a ribbon exists. TryUpdateModuleUI, the ribbon item-initialized
 * handler and IsRibbonTabVisible all use that helper, so it must be created first. A check on item
 * names and texts decides which ribbon items cause the UI to be rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls.Primitives;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using Microsoft.Win32;
using BelviLix.Plugins.CAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.AutoCAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins;
using BelviLix.Plugins.Models;
using Autodesk.AutoCAD.DatabaseServices;
using RibbonItem = Autodesk.Windows.RibbonItem;
using RibbonPanelSource = Autodesk.Windows.RibbonPanelSource;
using RibbonTab = Autodesk.Windows.RibbonTab;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;
using RenriRix.Data;
using DalneNex.Connect.Common.Product;
using DalneNex.Connect.Common.Enums;
using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;
using BelviLix.AutoDesign.Common.Utils;

namespace DalneNex.Connect.AutoCAD
{
    public abstract class GALSARENAppBase : ConnectModuleBase, IConnectModule
    {
        /// <summary>
        /// Set while the item-initialized handler rebuilds the UI, so an event raised during that
        /// rebuild does not start a second one.
        /// </summary>
        protected bool handlingItemInitializedEvent;

        /// <summary>
        /// Created by InitializeModuleUIOnStartup and null until then; every other member that uses
        /// it depends on that call.
        /// </summary>
        protected AutoCADUI acadUI;

        protected string versionNumber;

        public abstract bool InitializeOnStartup(bool checkForUpdates);

        public override void LoadModule<T>(bool checkForUpdates, out T appSettings, params object[] parameters)
        {
            versionNumber = ACADUtils.GetAutoCADYear().ToString();

            // The culture comes from the running AutoCAD product's language ID, not from the
            // BelviLix language used for the UI methods below.
            var language = AutoCADCommonSettings.GetCultureInfoFromLangID(SystemObjects.DynamicLinker.ProductLcid);

            using (new CultureSettings(language))
            {
                // T must have a public parameterless constructor. Both its creation and its
                // Initialize call run inside the culture scope.
                appSettings = (T) Activator.CreateInstance(typeof(T));

                appSettings.Initialize(checkForUpdates);
            }

            // GetCallingAssembly returns the assembly of the code that called LoadModule, so
            // features are collected from that module's assembly and not from this one.
            InitializeFeatureListForModule(Assembly.GetCallingAssembly());

            // This line is reached only if nothing above threw, so a failed load leaves IsLoaded
            // unchanged.
            IsLoaded = true;
        }

        private void InitializeFeatureListForModule(Assembly assembly)
        {
            InitializeFeatureListForModule<IConnectFeature>(assembly);
        }

        public bool InitializeModuleUIOnStartup(ApplicationSettings allSettings)
        {
            try
            {
                using (new CultureSettings(MCUtils.GetBelviLixLanguage()))
                {
                    acadUI = new AutoCADUI(allSettings.AutoCADSettings);
                    // Without a ribbon the helper is still created but no UI is built. A later
                    // TryUpdateModuleUI or item-initialized event can build it.
                    if (Autodesk.Windows.ComponentManager.Ribbon != null)
                    {
                        acadUI.CreateUI();
                    }
                }
            }
            catch (System.Exception e)
            {
                ErrorUtils.HandleError(e, ConnectErrorCode.InitializeUIFail, true);

                return false;
            }

            return true;
        }

        public abstract bool InitializeModuleUIOnStartup(List<ConnectFeatureInfo> featureInfos = null);

        public bool TryUpdateModuleUI()
        {
            try
            {
                using (new CultureSettings(MCUtils.GetBelviLixLanguage()))
                {
                    // If InitializeModuleUIOnStartup has not run, acadUI is null; the exception
                    // this causes is caught below and the method returns false.
                    acadUI.CreateUI();
                }
                    
                return true;
            }
            catch (System.Exception)
            {
            }

            return false;
        }

        public void Terminate()
        {
        }

        protected virtual void ComponentManagerItemInitialized(object sender, RibbonItemEventArgs args)
        {
            // Only ribbon items whose name or text matches the cloud or connect keywords trigger a
            // rebuild. The flag blocks re-entry while CreateUI is running.
            if (ContainsMagiCloudOrBelviLixCloudOrBelviLixConnect(args) && !handlingItemInitializedEvent)
            {
                handlingItemInitializedEvent = true;
                if (ComponentManager.Ribbon != null)
                {
                    acadUI.CreateUI();
                }
                handlingItemInitializedEvent = false;
            }
        }

        public static bool ContainsMagiCloudOrBelviLixCloudOrBelviLixConnect(RibbonItemEventArgs args)
        {
            // A null event args or item gives false. Otherwise a match on either the item's Name
            // or its Text is enough.
            return args?.Item != null && (ContainsMagiCloudOrBelviLixCloudOrBelviLixConnect(args.Item.Name) ||
                                          ContainsMagiCloudOrBelviLixCloudOrBelviLixConnect(args.Item.Text));
        }

        public static bool ContainsMagiCloudOrBelviLixCloudOrBelviLixConnect(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Lowercasing and removing spaces lets display text such as "Belvi Lix Connect"
                // match "belvilixconnect". Null or empty input returns false.
                value = value.ToLower().Replace(" ", "");

                return value.Contains("magicloud") || value.Contains("belvilixcloud") || value.Contains("belvilixconnect");
            }

            return false;
        }

        protected GALSARENAppBase()
        {
        }

        public override bool IsRibbonTabVisible()
        {
            // Passes true to the helper and needs acadUI to exist, so it may only be called after
            // the startup UI initialization.
            return acadUI.RibbonTabsExist(true);
        }
    }
}
