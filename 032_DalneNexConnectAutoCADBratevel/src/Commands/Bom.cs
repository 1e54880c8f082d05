/*
 * Builds the bill of materials for the MCCALBOM command. StartPreOperation scans every object
 * handle in the drawing and keeps radiators whose manufacturer contains the module's manufacturer
 * name. It then extends each radiator's product code from its connector ids and its connection
 * set's manufacturer, and appends one row per distinct connection set. Each set row copies the
 * ConnectedTo GUID of the radiator that first reached it, which links the two rows in the output.
 * The finished list goes to productSelection.OperationData, and any exception makes the whole
 * pre-operation return false with no partial list.
 */
using Autodesk.AutoCAD.Runtime;
using System;
using DalneNex.Connect.AutoCAD.Bratevel.Settings;
using DalneNex.Connect.AutoCAD.Commands;
using System.Collections.Generic;
using DalneNex.Connect.Common.Data;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.ProductProperties;
using BelviLix.Plugins.CAD;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using AcColor = Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Colors;
using DalneNex.Connect.AutoCAD.Utils;

namespace DalneNex.Connect.AutoCAD.Bratevel.Commands
{
    // The one ACADUtils of the Connect code (031).
    using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;
    using CommonSettings = DalneNex.Connect.Common.CommonSettings;

    /// <summary>
    /// Feature data lives in the static FeatureInfo, so every Bom instance reads and writes the
    /// same object through Info.
    /// </summary>
    public sealed class Bom : InsertCommandBase
    {
        public static string CommandName => GetCommandName(typeof(Bom));
        public static ConnectFeatureInfo FeatureInfo { get; set; }
        public override string CommandsName => CommandName;
        /// <summary>
        /// AppSettings.InitializeAppSettings assigns FeatureInfo; until it has run, Info is null
        /// and the constructor's write to CollectObjectHandles throws.
        /// </summary>
        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }
        protected override string AppName => GALSARENApp.AllSettings.AppName;
        private readonly MagiComUtils magiCom;

        public Bom()
        {
            productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
            // Turns off handle collection on the shared feature info; StartPreOperation gathers
            // handles itself through ACADUtils.GetAllObjectHandles.
            Info.CollectObjectHandles = false;

            this.magiCom = MagiComUtils.GetMagiComUtilsInstance();
        }

        /// <summary>
        /// The attribute makes AutoCAD run this method for MCCALBOM; all the work stays in the base
        /// implementation.
        /// </summary>
        [CommandMethod("MCCALBOM")]
        public override void Execute()
        {
            base.Execute();
        }

        public override bool StartPreOperation(params object[] parameters)
        {
            try
            {
                // A failed selection setup stops before any drawing objects are read.
                if (!productSelection.Initialize(parameters))
                    return false;

                List<BomItem> items = new List<BomItem>();
                foreach (string handle in ACADUtils.GetAllObjectHandles())
                {
                    // The match is a case-sensitive substring test, so any manufacturer text that
                    // contains ManufacturerName counts, for example one with extra words after it.
                    string manufacturer = magiCom.GetPartAttribute<string>(handle, "/part/product/manufacturer");
                    // collect all objects of the manufacturer
                    if (!string.IsNullOrEmpty(manufacturer) && manufacturer.Contains(GALSARENApp.AllSettings.ManufacturerName))
                    {
                        string type = magiCom.GetPartAttribute<string>(handle, "/part/qpdclass/name");
                        if (type.Equals("hRadiatorType")) // if radiator
                        {
                            // Size is built as H-B from the QModel parameters, e.g. H "600" and B
                            // "1000" give "600-1000".
                            QModelParameters qmp = new QModelParameters(magiCom.GetPartAttribute<string>(handle, "/part/geometry/qmodel/parameters"));
                            string panelHeight = qmp.GetQModelParam("H");
                            string panelWidth = qmp.GetQModelParam("B");

                            // ConnectedTo gets a fresh GUID per radiator; connection-set rows copy
                            // it later as their link key.
                            items.Add(new BomItem
                            {
                                Type = BomItem.Radiator,
                                Manufacturer = magiCom.GetPartAttribute<string>(handle, "/part/product/manufacturer"),
                                SystemName = magiCom.GetPartAttribute<string>(handle, "/part/system/name"),
                                ProductCode = magiCom.GetPartAttribute<string>(handle, "/part/productcode"),
                                ProductSize = panelHeight + "-" + panelWidth,
                                Power = magiCom.GetPartAttribute<int>(handle, "/part/p_heating/w"),
                                ConnectedTo = Guid.NewGuid().ToString("D"),
                                Handle = handle
                            });
                        }
                    }
                }

                // Maps connection-set handle to the GUID of the first radiator that found it, so a
                // set reached from two radiators is listed only once.
                Dictionary<string, string> connectedSetHandleGuidPairs = new Dictionary<string, string>();
                // Determine product positions based on connector ID.
                foreach (BomItem item in items)
                {
                    string handle = item.Handle;
                    // A count of 0 leaves the radiator's product code unchanged.
                    int connectorAmount = magiCom.GetPartAttribute<int>(handle, "count(/part/connection)");
                    if (connectorAmount != 0)
                    {
                        string connectorPosition = string.Empty;
                        string connectionSpec = string.Empty;
                        // Only the last connector whose id falls in 301 to 308 decides the
                        // position; ids outside that range keep the earlier value, e.g. ids 301
                        // then 999 still give "VS".
                        for (int i = 0; i < connectorAmount; i++)
                        {
                            int connectorId = magiCom.GetPartAttribute<int>(handle, "/part/connection[" + i.ToString() + "]/connectionpointid");
                            switch (connectorId)
                            {
                                // vertical stem
                                case 301:
                                case 302:
                                    connectorPosition = "VS";
                                    break;
                                // horizontal stem
                                case 303:
                                case 304:
                                    connectorPosition = "HS";
                                    break;
                                // vertical bottom
                                case 305:
                                case 306:
                                    connectorPosition = "VB";
                                    break;
                                // horizontal bottom
                                case 307:
                                case 308:
                                    connectorPosition = "HB";
                                    break;
                            }

                            // Get connections and add it after radiator in list
                            string connectedSetHandle = magiCom.GetRadiatorConnectionSetHandle(handle);
                            // The lookup takes only the radiator handle, so if it returns the same
                            // handle on a later connector, ContainsKey skips it. The spec letter
                            // is set only inside this branch, so a radiator whose set was already
                            // claimed by an earlier radiator gets no letter.
                            if (!string.IsNullOrEmpty(connectedSetHandle) && !connectedSetHandleGuidPairs.ContainsKey(connectedSetHandle))
                            {
                                connectedSetHandleGuidPairs.Add(connectedSetHandle, item.ConnectedTo);
                                string connSetManuf = magiCom.GetPartAttribute<string>(connectedSetHandle, "/part/product/manufacturer");
                                // Lowercase substring tests are checked in order, and the first
                                // match picks D, M or T; with no match the spec stays empty.
                                if (connSetManuf.ToLower().Contains("danfoss"))
                                    connectionSpec = "D";
                                else if (connSetManuf.ToLower().Contains("mma"))
                                    connectionSpec = "M";
                                else if (connSetManuf.ToLower().Contains("imi"))
                                    connectionSpec = "T";
                            }
                        }

                        // E.g. code "C22" with position VS and spec D becomes "C22-VS2D"; with a
                        // spec but no position it becomes "C22D".
                        if(!string.IsNullOrEmpty(connectorPosition))
                            item.ProductCode = item.ProductCode + "-" + connectorPosition + "2";

                        if (!string.IsNullOrEmpty(connectionSpec))
                            item.ProductCode += connectionSpec;
                    }
                }

                // Set rows are appended after the radiator loop, so all of them follow every
                // radiator row in the list.
                foreach (KeyValuePair<string, string> guidPair in connectedSetHandleGuidPairs)
                {
                    items.Add(new BomItem
                    {
                        Type = BomItem.ConnectionSet,
                        Manufacturer = magiCom.GetPartAttribute<string>(guidPair.Key, "/part/product/manufacturer"),
                        SystemName = magiCom.GetPartAttribute<string>(guidPair.Key, "/part/system/name"),
                        ProductCode = magiCom.GetPartAttribute<string>(guidPair.Key, "/part/productcode"),
                        ProductSize = ProductSizes(guidPair.Key),
                        ConnectedTo = guidPair.Value,
                        Handle = guidPair.Key
                    });
                }

                // The base command reads the rows from OperationData after this returns true.
                productSelection.OperationData = items;
                return true;
            }
            catch
            {
                // Any failed attribute read, including a null class name or manufacturer, ends
                // here as false.
                return false;
            }
        }

        /// <summary>
        /// Reads each connection's duct diameter. Equal values give a single number, and mixed
        /// values give the distinct diameters joined with "/", e.g. 15, 15, 22 gives "15/22". A
        /// part with no connections passes TrueForAll on the empty list and returns "0".
        /// </summary>
        private string ProductSizes(string handle)
        {
            List<int> connectors = new List<int>();
            int connAmount = magiCom.GetPartAttribute<int>(handle, "count(/part/connection)");
            for (int i = 0; i < connAmount; i++)
                connectors.Add(magiCom.GetPartAttribute<int>(handle, "/part/connection[" + i.ToString() + "]/ductsize/diameter"));

            string size = string.Empty;
            if (connectors.TrueForAll(connectorSize => connectorSize.Equals(connectors.FirstOrDefault())))
                size = connectors.FirstOrDefault().ToString();
            else
            {
                // count tracks the position so that the last distinct value gets no trailing
                // slash.
                int count = 1;
                List<int> distinctConnectors = connectors.Distinct().ToList();
                foreach (int connSize in distinctConnectors)
                {
                    if (count == distinctConnectors.Count)
                        size += connSize.ToString();
                    else
                        size +=  connSize.ToString() + "/";
                    count++;
                }
            }

            return size;
        }
    }

}
