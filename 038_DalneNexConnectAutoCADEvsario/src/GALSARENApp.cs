using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;

using RenriRix;
using RenriRix.Data;

using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.AutoCAD.Evsario.Commands;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;

namespace DalneNex.Connect.AutoCAD.Evsario
{
	#region Application

	/// <summary>
	/// Represents AutoCAD Evsario Dalnenex Connect application.
	/// </summary>
	public class GALSARENApp : GALSARENAppBase, IConnectModule
	{
		#region Properties

		/// <summary>
		/// Gets the static settings for the application.
		/// </summary>
		public static AppSettings AllSettings { get; private set; }

		/// <summary>
		/// Gets the key used to identify the API client.
		/// </summary>
		public override string Key { get; protected set; } = "Evsario";

		#endregion

		#region Methods

		/// <summary>
		/// Initializes an instance of GALSARENApp.
		/// </summary>
		public void Initialize()
		{
			if (this.IsStandalone == false)
			{
				// Not standalone, so initialization is done by the host application.
				return;
			}

			var success = this.InitializeOnStartup(checkForUpdates: true);
			if (success)
			{
				this.InitializeModuleUIOnStartup();
			}
		}

		/// <inheritdoc/>
		public override bool InitializeOnStartup(bool checkForUpdates)
		{
			try
			{
				this.LoadModule<AppSettings>(checkForUpdates, out AppSettings settings);
				// Settings to static member. Button images might lost if they won't.
				GALSARENApp.AllSettings = settings;
			}
			catch (Exception e)
			{
				ErrorUtils.HandleError(e, Common.Enums.ConnectErrorLevel.Error, Common.Enums.ConnectErrorCode.ModuleStartupFailed, notifyUser: true);
				// A startup failure is shown to the user, and returning false makes Initialize
				// skip building the UI.
				return false;
			}

			return true;
		}

		/// <inheritdoc/>
		public override bool InitializeModuleUIOnStartup(List<ConnectFeatureInfo> featureInfos = null)
		{
			// Null keeps the button data set in AppSettings.InitializeAppSettings.
			if (featureInfos != null)
			{
				GALSARENApp.AllSettings.ApplyFeatureInfosToButtons(featureInfos);
			}

			// Reads AllSettings, so InitializeOnStartup must have succeeded first. Initialize only
			// calls this when it did.
			return base.InitializeModuleUIOnStartup(GALSARENApp.AllSettings);
		}

		/// <inheritdoc/>
		public override bool TryUpdateModuleFeaturesAndUI(List<ConnectFeatureInfo> featureInfos)
		{
			this.ApplyChanges(featureInfos);
			// AppSettings.ApplyFeatureInfosToButtons() applies feature info data to settings buttons.
			// It should be done before updating UI with settings data below.
			GALSARENApp.AllSettings.ApplyFeatureInfosToButtons(featureInfos);
			return this.TryUpdateModuleUI();
		}

		#endregion
	}

	#endregion

	#region ApplicationSettings

	/// <summary>
	/// Container for application settings.
	/// </summary>
	public class AppSettings : ApplicationSettings
	{
		#region Methods

		/// <inheritdoc/>
		public override void Initialize(bool checkForUpdates, params object[] parameters)
		{
			this.InitializeAppSettings(checkForUpdates);
		}

		/// <summary>
		/// Initializes an instance of AppSettings.
		/// </summary>
		/// <param name="checkForUpdates">Has this instance check for update (in case this instance is needed) or load data from local disk.</param>
		public void InitializeAppSettings(bool checkForUpdates)
		{
			// Runs first so the assignments below replace the values it sets.
			this.InitializeApplicationSettings(checkForUpdates);
			// Override base values.
			this.ManufacturerName = "Evsario";
			// The assembly version is part of this name, and ImportAhu passes AppName to
			// SetXrecord, so that value changes with each release.
			this.AppName = "Evsario BelviLix Connect " + GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly());
			this.AppType = Common.CommonSettings.ApplicationType.AddIn;
			// Built after ManufacturerName is set, so it is "BelviLixConnectEvsario". ImportAhu
			// stores the custom data JSON under this key.
			this.XRecordKey = $"BelviLixConnect{this.ManufacturerName}";
			this.XRecordKeyManufacturerName = this.ManufacturerName;
			this.PlainUseSupported = false;

			var importAhuFeatureInfo = new ConnectFeatureInfo
			{
				IsEnabled = false,
				IsVisible = false,
				IsEnabledByDefault = false,
				Key = "EvsarioMCSTImportAHU",
				HelpKey = null,
				UseBelviLixDialogs = true,
				UseToken = true,
				CommandType = typeof(Evsario.Commands.ImportAhu),
			};
			// Must be assigned before the UI settings below, which read ImportAhu.FeatureInfo.Key.
			// ImportAhu.Info reads and writes this same static, so every command instance shares
			// it.
			Evsario.Commands.ImportAhu.FeatureInfo = importAhuFeatureInfo;

			// UI
			var mainIcon = Evsario.Properties.Resources.Evsario;
			var uiSettings = new AutoCADUISettings()
			{
				TabName = "BelviLix Connect",
				TabNames = new List<string>() { "BelviLix Connect", },
				PanelName = this.ManufacturerName,
				AssemblyName = Assembly.GetExecutingAssembly().Location,
				Buttons = new List<AutoCADButton>()
				{
					new AutoCADButton()
					{
						CommandName = Commands.ImportAhu.CommandName,
						FeatureKey = Commands.ImportAhu.FeatureInfo.Key,
						ButtonName = ButtonUtils.FeatureKeyToButtonName(Evsario.Commands.ImportAhu.FeatureInfo.Key),
						ButtonText = "Import AHU",
						ToolTip = "Search air handling unit with Evsario BelviLix Selection Tool and import selected unit to project.",
						LongDescription = string.Empty,
						ClassName = typeof(Commands.ImportAhu).FullName,
						ToolTipImage = mainIcon,
						Image = Evsario.Properties.Resources.Evsario_AHU_16x16,
						LargeImage = Evsario.Properties.Resources.Evsario_AHU_32x32,
						ConnSettings = new ConnectionSettings()
						{
							PluginVersion = GenericUtils.GetVersionNumber(Assembly.GetExecutingAssembly()),
							LandingPageKey = Commands.ImportAhu.FeatureInfo.Key,
							FeatureKey = Commands.ImportAhu.FeatureInfo.Key,
						}
					},
				},
			};
			// Must be assigned before ApplyFeatureInfosToButtons below, which reads
			// AutoCADSettings.Buttons.
			this.AutoCADSettings = uiSettings;

			// Let's do button images come from connect feature info data. 
			this.ApplyFeatureInfosToButtons();
		}

		private void ApplyFeatureInfosToButtons()
		{
			// Holds only ImportAhu's info, matching the one button defined above.
			var featureInfos = new List<ConnectFeatureInfo> { Evsario.Commands.ImportAhu.FeatureInfo };
			ButtonUtils.ApplyOnlyDataChanges(this.AutoCADSettings.Buttons, featureInfos);
		}

		#endregion
	}

	#endregion
}
