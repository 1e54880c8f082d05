/*
 * Inserts roof cowls, accepting one to three selected products, as a product-selection step
 * wrapped around the base insert command. The pre-operation fills the selection with the project's
 * ventilation systems. After the base insert succeeds, the post-operation deserializes the first
 * available product CustomData. It then marks every main part found among the collected handles
 * with the manufacturer xrecord and the accessory user variables. Exceptions in either operation
 * become a false result.
 */
using Autodesk.AutoCAD.DatabaseServices;
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common.Conversions;
using DalneNex.Connect.Common.Product;
using RenriRix.Data;
using System;
using System.Linq;

namespace DalneNex.Connect.AutoCAD.FenmeRen.Commands
{
    public sealed class InsertRoofCowl : InsertCommandBase
    {
        public static string CommandName => GetCommandName(typeof(InsertRoofCowl));

        public override string CommandsName => CommandName;

        public static DalneNex.Connect.Common.Data.ConnectFeatureInfo FeatureInfo { get; set; }

        /// <summary>
        /// The instance property is only a view of the static FeatureInfo, so all InsertRoofCowl
        /// objects share it.
        /// </summary>
        public override DalneNex.Connect.Common.Data.ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        protected override string AppName => GALSARENApp.AllSettings.AppName;

        public InsertRoofCowl()
        {
            // Depends on InsertRoofCowl.FeatureInfo being set already, because Info is
            // dereferenced on the line after next.
            productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
            Info.CollectObjectHandles = true;
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("GALSARENFenmeRenInsertRoofCowl")]
        public override void Execute()
        {
            base.Execute();
        }

        public override bool StartPreOperation(params object[] parameters)
        {
            bool result = false;

            try
            {
                // Operation data is prepared only after Initialize succeeds; a false Initialize or
                // a thrown exception both leave result false.
                if (productSelection.Initialize(parameters))
                {
                    ConnectionInfo.CreateSizeDatabase = true;

                    productSelection.OperationData = Conversions.VentilationSystems(MCUtils.GetVentilationSystems());

                    result = true;
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }

        public override bool StartPostOperation(params object[] parameters)
        {
            bool result;

            try
            {
                if (productSelection.Initiated == false)
                    return false;

                if (productSelection.ProductDataSet == null || !productSelection.ProductDataSet.HasProductDatas())
                    return false;

                // Allows one to three products; for example, four selected products throw here,
                // and the catch returns false without running the base insert.
                if (productSelection.ProductDataSet.ProductDataList.Count == 0 || productSelection.ProductDataSet.ProductDataList.Count > 3)
                    throw new System.Exception();

                result = base.StartPostOperation(parameters);

                if (result)
                {
                    if (CollectedHandles?.Count > 0)
                    {
                        CustomData customDataDeserialized = null;
                        // If no product carries CustomData, this is null and no accessories are
                        // written, but the manufacturer xrecord is still set.
                        var customData = productSelection.ProductDataSet.ProductDataList.FirstOrDefault(pd => !string.IsNullOrEmpty(pd.CustomData))?.CustomData;
                        if (!string.IsNullOrEmpty(customData))
                        {
                            customDataDeserialized = Newtonsoft.Json.JsonConvert.DeserializeObject<CustomData>(customData);
                        }

                        // Only the handles returned as main parts are tagged; other collected
                        // handles receive nothing.
                        System.Collections.Generic.List<string> mainPartHandles = BelviLix.Plugins.MagiCOM.MagiComUtils.GetMagiComUtilsInstance().FindMainParts(CollectedHandles, true);
                        foreach (string handle in mainPartHandles)
                        {
                            XDataUtils.SetXrecord(handle, AppName, GALSARENApp.AllSettings.XRecordKeyManufacturerName, GALSARENApp.AllSettings.ManufacturerName);
                            if (customDataDeserialized != null && customDataDeserialized.Accessories != null && customDataDeserialized.Accessories.Count > 0)
                            {
                                // The same Variable-to-Product map is applied to every main part.
                                // Duplicate Variable keys throw, which turns the result into false
                                // after insertion has already happened.
                                var userVarsAndAccessories = customDataDeserialized.Accessories.ToDictionary(accessory => accessory.Variable, accessory => accessory.Product);
                                MCUtils.SetUserVariables(handle, userVarsAndAccessories);
                            }
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }
    }
}
