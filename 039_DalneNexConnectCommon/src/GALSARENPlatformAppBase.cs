using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using DalneNex.Connect.Common.Commands;
using DalneNex.Connect.Common.FeatureHub;
using RenriRix;
using RenriRix.Data.Config;

namespace DalneNex.Connect.Common
{
    /// <summary>
    /// Base of the platform application that loads the manufacturer modules: the configuration,
    /// the UI manager and the feature hub of the modules' features.
    /// </summary>
    public abstract class GALSARENPlatformAppBase
    {
        protected GALSARENPlatformAppBase()
        {
            IsCreated = true;
        }

        /// <summary>True once a platform application exists; modules then run under it, not standalone.</summary>
        public static bool IsCreated { get; private set; }

        /// <summary>When true the configuration is loaded in the background and the UI is built on idle.</summary>
        public bool LoadUIOnIdle { get; set; }

        protected Stopwatch InitTimer { get; } = new Stopwatch();

        protected string versionNumber;

        public UIManagerBase UIManager { get; protected set; }

        protected abstract ConfigParameter ConfigParameter { get; }

        protected abstract CommonSettings AllCommonSettings { get; }

        public CommonSettings AllSettings => AllCommonSettings;

        /// <summary>The about box is the controller's; it shows the application name set as dialog title.</summary>
        protected void InitializeAboutBox()
        {
            ConfigManager.DialogTitle = AllCommonSettings?.AppName ?? ConfigManager.DialogTitle;
        }

        /// <summary>Loads the configuration now, unless it is to be loaded on idle. False when it stays offline.</summary>
        protected bool TryInitializeConfigManager(bool loadOnIdle)
        {
            if (loadOnIdle)
                return false;
            try
            {
                return ConfigManager.Initialize(ConfigParameter) == RenriRix.Enums.ConfigLoadStatus.Online;
            }
            catch (Exception e)
            {
                ErrorUtils.HandleError(e, false);
                return false;
            }
        }

        /// <summary>Loads the configuration in the background, then updates the UI (on idle when asked).</summary>
        protected Task UpdateConfigAndUIAsync(bool onIdle)
        {
            return Task.Run(() =>
            {
                ConfigManager.Initialize(ConfigParameter);
                if (onIdle)
                    UIManager?.TryUpdateUIOnIdle();
                else
                    UIManager?.TryUpdateUI();
            });
        }

        /// <summary>Lets a toggle of the reload button rebuild the ribbon.</summary>
        protected void TryInitReloadButtonLinks()
        {
            try
            {
                var toggle = ReloadCommandLogic.ToggleReloadButton;
                if (toggle != null)
                {
                    ReloadCommandLogic.ToggleReloadButton = visible =>
                    {
                        toggle(visible);
                        UIManager?.TryUpdateUI();
                    };
                }
            }
            catch (Exception e)
            {
                ErrorUtils.HandleError(e, false);
            }
        }

        protected virtual void InitializeFeatureHub()
        {
        }

        /// <summary>Registers the features of every loaded assembly (classes of featureType with a static featureInfoPropertyName).</summary>
        protected void InitializeFeatureHub(string featureInfoPropertyName, Type featureType)
        {
            var featureAssembly = featureType.Assembly.GetName().Name;
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == featureAssembly))
                .SelectMany(ConnectModuleBase.GetLoadableTypes)
                .Where(t => ConnectModuleBase.IsFeatureClass(t, featureType));
            ConnectFeatureHub.Initialize(types, featureInfoPropertyName);
        }
    }
}
