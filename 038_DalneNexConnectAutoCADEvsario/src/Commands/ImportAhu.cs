using System;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;
using DalneNex.Connect.Common.Models;
using DalneNex.Connect.Common.Evsario;
using RenriRix;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common;

namespace DalneNex.Connect.AutoCAD.Evsario.Commands
{
	/// <summary>
	/// Represents a command to import an AHU (Air Handling Unit) into the AutoCAD drawing.
	/// </summary>
	public sealed class ImportAhu : InsertCommandBase, IConnectFeature
	{
		/// <summary>
		/// Initializes an instance of ImportAhu.
		/// </summary>
		public ImportAhu()
		{
			// The field is static, so each new command instance resets the project and product
			// ids. Empty strings rather than null keep the ProjectId passed to Connect non-null.
			customData = new CustomData { ProjectId = string.Empty, ProductId = string.Empty };
			// Reads GALSARENApp.AllSettings and the static FeatureInfo, so module settings must be
			// loaded before construction.
			this.productSelection = new ProductSelection(GALSARENApp.AllSettings, this.Info);
			// Fills CollectedHandles during insertion, and StartPostOperation tags the main parts
			// found among them.
			this.Info.CollectObjectHandles = true;

			this.InvokeOnFeatureCreated();
		}

		private static CustomData customData;
		/// <summary>
		/// Static and passed by ref to Connect, so the session id persists across command runs.
		/// </summary>
		private static Guid sessionId;

		/// <inheritdoc/>
		public static string CommandName => GetCommandName(typeof(ImportAhu));

		/// <inheritdoc/>
		public static ConnectFeatureInfo FeatureInfo { get; set; }

		/// <inheritdoc/>
		public override string CommandsName => CommandName;

		/// <inheritdoc/>
		public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

		/// <inheritdoc/>
		protected override string AppName => GALSARENApp.AllSettings.AppName;

		/// <inheritdoc/>
		[CommandMethod("GALSARENEvsarioImportAHU")]
		public override void Execute()
		{
			base.Execute();
		}

		/// <summary>
		/// Starts steps in the pre-operation phase of the import process. 
		/// This includes selecting an AHU product. Importing it will be done at post-operation of the import process.
		/// </summary>
		/// <param name="parameters">Additional optional parameters for pre-operation.</param>
		/// <returns>If this instance succeeded at generating the importable item and doing pre-operation.</returns>
		public override bool StartPreOperation(params object[] parameters)
		{
			var isSuccessful = false;

			if (Info.UseBelviLixDialogs.HasValue)
			{
				// Check if BelviLix is loaded. Otherwise error will be thrown when objects are about to be inserted.
				if (Info.UseBelviLixDialogs.Value == true && MCUtils.IsBelviLixLoaded(notifyUser: true) == false)
				{
					ErrorUtils.ShowErrorMessage(Resources.BelviLixNotLoaded, ConnectErrorCode.BelviLixDialogImplementation);
					return isSuccessful;
				}
			}

			isSuccessful = productSelection.Initialize();
			if (isSuccessful)
			{
				var ductValues = productSelection.SelectDucts();
				RestApiClientApp.Connect(RenriRix.ConfigManager.Endpoint.GetUrl("EvsarioMCSTRestApi"), ref sessionId, customData.ProjectId, ductValues, MCUtils.IsPlainAutoCADOrBelviLix());

				// Must follow Connect, which is when AhuUrl is read for the landing page.
				productSelection.SetCustomLandingPage(RestApiClientApp.AhuUrl, false);
			}

			return isSuccessful;
		}

		/// <summary>
		/// Starts steps in the post-operation phase of the import process. 
		/// This includes obtaining the order code for the selected product and inserting it into the AutoCAD drawing. 
		/// Additionally stores the product's custom data to the imported main parts when it is available. 
		/// </summary>
		/// <param name="parameters">Additional optional parameters for post-operation.</param>
		/// <returns>If this instance succeeded at importing the importable item or not.</returns>
		public override bool StartPostOperation(params object[] parameters)
		{
			bool isSuccessful = false;
			var customDataJson = string.Empty;

			if (productSelection.ProductDataSet != null && productSelection.ProductDataSet.HasProductDatas())
			{
				// Takes the first product with non-empty custom data. If there is none, the result
				// is null, which skips both the deserialization and the tagging below.
				customDataJson = productSelection.ProductDataSet.ProductDataList.FirstOrDefault(pd => !string.IsNullOrEmpty(pd.CustomData))?.CustomData;
				if (customDataJson != null)
				{
					// This local shadows the static field, hence the ImportAhu. prefix below.
					var customData = BelviLix.Plugins.JSonSerializeUtils.DeserializeObject<CustomData>(customDataJson);
					ImportAhu.customData.ProjectId = customData.ProjectId;
					ImportAhu.customData.ProductId = customData.ProductId;
				}
			}

			isSuccessful |= base.StartPostOperation(parameters);
			if (isSuccessful && !string.IsNullOrEmpty(customDataJson) && CollectedHandles.Count > 0)
			{
				var mainParts = BelviLix.Plugins.MagiCOM.MagiComUtils.GetMagiComUtilsInstance().FindMainParts(this.CollectedHandles, true);
				foreach (var mainPart in mainParts)
				{
					// Each main part gets two records: the manufacturer name under
					// XRecordKeyManufacturerName (both are "Evsario"), then the raw custom data
					// JSON under XRecordKey.
					XDataUtils.SetXrecord(mainPart, this.AppName, GALSARENApp.AllSettings.XRecordKeyManufacturerName, GALSARENApp.AllSettings.ManufacturerName);
					XDataUtils.SetXrecord(mainPart, this.AppName, GALSARENApp.AllSettings.XRecordKey, customDataJson);
				}
			}

			return isSuccessful;
		}
	}
}
