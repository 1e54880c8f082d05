using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Models;
using Newtonsoft.Json;
using RenriRix;
using RenriRix.Data;
using RenriRix.Data.Cloud;
using RenriRix.Enums;
using RenriRix.Handlers;
using RenriRix.ViewModels;
using RenriRix.Views;

namespace DalneNex.Connect.Common.Product
{
    public enum BrowseResultType
    {
        None,
        Success,
        Canceled,
        Failed
    }

    public class BrowseResultInfo
    {
        public BrowseResultType Type { get; set; }
    }

    /// <summary>A function that the selection tool page calls; true when it handled the call.</summary>
    public delegate bool CustomFunctionInvokeHandler(string functionName, object[] arguments);

    /// <summary>
    /// The platform-neutral half of a feature's product selection: it prepares the connection info,
    /// browses the cloud selection tool for products and hands the chosen products to the
    /// platform's insert methods.
    /// </summary>
    public abstract class ProductSelectionBase
    {
        /// <summary>Functions the selection tool page calls: the chosen products, or the end of the session.</summary>
        public const string InsertProductsFunction = "insertProducts";
        public const string CloseFunction = "close";

        protected ProductSelectionBase(CommonSettings settings, ConnectFeatureInfo feature)
        {
            Settings = settings;
            FeatureInfo = feature;
        }

        public CommonSettings Settings { get; set; }

        public ConnectFeatureInfo FeatureInfo { get; }

        protected abstract ZenbeRixionInfo ConnectionInfo { get; }

        public bool Initiated { get; protected set; }

        public ProductDataSet ProductDataSet { get; set; }

        public object CustomData { get; set; }

        public object OperationData { get; set; }

        /// <summary>A request as JSON text (a module's own form); the page gets it as the operation data when no other is set.</summary>
        public string JsonData { get; set; }

        public BrowseResultInfo BrowseResult { get; set; }

        public OperationSwitchInfo SwitchInfo { get; set; }

        /// <summary>Clears the results of an earlier run; true when the settings and connection info are there.</summary>
        public virtual bool Initialize(params object[] parameters)
        {
            ProductDataSet = null;
            CustomData = null;
            BrowseResult = null;
            SwitchInfo = null;
            Initiated = Settings != null && ConnectionInfo != null;
            return Initiated;
        }

        public bool BrowseProducts(string language, ZenbeRixionInfo info, bool useToken)
        {
            return Browse(language, info, null);
        }

        public bool BrowseCustom(string language, ZenbeRixionInfo info, CustomFunctionInvokeHandler invokeHandler, bool useToken)
        {
            return Browse(language, info, invokeHandler);
        }

        private bool Browse(string language, ZenbeRixionInfo info, CustomFunctionInvokeHandler invokeHandler)
        {
            if (!Initiated || info == null)
                return false;
            info.Language = language;
            UpdateConnectionInfo();
            SetOperationData(FeatureInfo?.Key, OperationData ?? JsonData);
            if (FeatureInfo != null && FeatureInfo.ShouldGetDatasetStream)
                TryGetAndSetDatasetInfoToConnectionInfo();
            ConnectionInfoHandler.CompleteZenbeRixionInfo(info);
            var url = ConnectionInfoHandler.GetTargetUrl(info);
            BrowseResult = new BrowseResultInfo { Type = BrowseResultType.Canceled };
            ShowSelectionTool(info, url, invokeHandler);
            return BrowseResult.Type == BrowseResultType.Success;
        }

        /// <summary>
        /// Opens the selection tool in the controller's browser window until the page hands over
        /// products or closes.
        /// </summary>
        protected virtual void ShowSelectionTool(ZenbeRixionInfo info, string url, CustomFunctionInvokeHandler invokeHandler)
        {
            var window = new MainWindowView();
            var main = new MainWindowViewModel(window.Dispatcher, window);
            BrowserManager.Create(main);
            var page = new WebBrowserView();
            main.SetOrAddView(AppView.WebBrowser, page);
            var browser = new WebBrowserViewModel(window.Dispatcher, page.BrowserControl);
            browser.StartBrowsingSession((s, e) =>
            {
                if (invokeHandler != null && invokeHandler(e.FunctionName, e.Arguments))
                    BrowseResult.Type = BrowseResultType.Success;
                else if (!OnSelectionToolFunction(e.FunctionName, e.Arguments))
                    return;
                window.Close();
            }, info, url);
            window.ShowDialog();
            browser.EndBrowsingSession();
        }

        /// <summary>Takes the products the page chose (JSON of a ProductDataSet); true when the session ends.</summary>
        protected bool OnSelectionToolFunction(string functionName, object[] arguments)
        {
            if (functionName == InsertProductsFunction && arguments?.Length > 0)
            {
                ProductDataSet = JsonConvert.DeserializeObject<ProductDataSet>(Convert.ToString(arguments[0]));
                CustomData = ProductDataSet?.ProductDataList?.FirstOrDefault()?.CustomData;
                BrowseResult.Type = BrowseResultType.Success;
                return true;
            }
            return functionName == CloseFunction;
        }

        /// <summary>Inserts the browsed products: a package as one, else each product after its data stream is finalized.</summary>
        public bool InsertProducts()
        {
            if (ProductDataSet == null || !ProductDataSet.HasProductDatas())
                return false;
            if (ProductDataSet.ProductPackageInfo != null)
                return InsertProduct(ProductDataSet);
            var result = true;
            foreach (var productData in ProductDataSet.ProductDataList)
            {
                FinalizeProductDataDataStream(productData);
                result &= InsertProduct(productData);
            }
            return result;
        }

        /// <summary>Inserts the hood the selection tool chose (its JSON in the custom data) in the project's first extract and supply systems.</summary>
        public bool InsertHoodProduct(List<BelviLix.Plugins.BelviLixProjectSystem> systems)
        {
            if (ProductDataSet == null || !ProductDataSet.HasProductDatas() || !(CustomData is string json))
                return false;
            InsertHood(WithSystems(JsonConvert.DeserializeObject<KitchenHood>(json), systems));
            return true;
        }

        /// <summary>Inserts a hood exported to a file earlier; nothing when no file is chosen.</summary>
        public void ImportHood(List<BelviLix.Plugins.BelviLixProjectSystem> systems)
        {
            using (var dialog = new System.Windows.Forms.OpenFileDialog { Filter = "Hood (*.mchood)|*.mchood" })
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                InsertHood(WithSystems(JsonConvert.DeserializeObject<KitchenHood>(File.ReadAllText(dialog.FileName)), systems), true);
            }
        }

        /// <summary>Writes the selected product's data (JSON) to a file with the extension given.</summary>
        public void ExportProduct<T>(string prompt, string extension) where T : SelectionToolProduct
        {
            var product = GetSelectedProductsData<T>(prompt, true)?.FirstOrDefault();
            if (product == null)
                return;
            using (var dialog = new System.Windows.Forms.SaveFileDialog { Filter = $"{extension} (*.{extension})|*.{extension}", DefaultExt = extension })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    File.WriteAllText(dialog.FileName, JsonConvert.SerializeObject(product));
            }
        }

        private static KitchenHood WithSystems(KitchenHood hood, List<BelviLix.Plugins.BelviLixProjectSystem> systems)
        {
            hood.SelectedExtractSystem = hood.SelectedExtractSystem ?? systems?.FirstOrDefault(s => s.SystemType == BelviLix.Plugins.MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT);
            hood.SelectedSupplySystem = hood.SelectedSupplySystem ?? systems?.FirstOrDefault(s => s.SystemType == BelviLix.Plugins.MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY);
            return hood;
        }

        /// <summary>Reads the dataset info from BelviLix when it is valid; false when there is none.</summary>
        protected bool GetAndSetDatasetInfoToConnectionInfoIfValid(ZenbeRixionInfo info)
        {
            using (var stream = GetBelviLixDatasetStream())
            {
                if (stream == null || stream.Length == 0 || info == null)
                    return false;
                // The stream holds the dataset's meta data as JSON; it is valid when it names a dataset.
                var datasetInfo = JsonConvert.DeserializeObject<BelviLixDatasetInfo>(System.Text.Encoding.UTF8.GetString(stream.ToArray()));
                if (datasetInfo == null || !datasetInfo.HasDatasetInfoAvailable)
                    return false;
                info.DatasetInfo = datasetInfo;
                return true;
            }
        }

        /// <summary>Sets the dataset info up front when the feature asks for it right after the stream arrives.</summary>
        protected void HandleDatasetInfoInit()
        {
            if (FeatureInfo != null && FeatureInfo.ShouldGetDatasetStream && FeatureInfo.ShouldInitDatasetMetaImmediatelyAfterReceivingStream)
                TryGetAndSetDatasetInfoToConnectionInfo();
        }

        protected abstract bool InsertProduct(ProductData productData);

        protected abstract bool InsertProduct(ProductDataSet productDataSet);

        protected abstract void InsertHood(KitchenHood hood, bool isImport = false);

        protected abstract void UpdateHood(KitchenHood oldHood, KitchenHood newHood);

        protected abstract void ReplaceHood(KitchenHood oldHood, KitchenHood newHood);

        protected abstract bool InsertVentilationCeilingProductGroup(VentCeilingProductGroup productGroup);

        protected abstract bool ImportVentCeilingProductToDrawing(List<VentilationCeilingProduct> products);

        protected abstract List<T> GetSelectedProductsData<T>(string prompt, bool singleOnly = false) where T : SelectionToolProduct;

        protected abstract KitchenHood GetSelectedHoodData(string prompt);

        protected abstract List<VentilationCeilingProduct> GetSelectedVentilationCeilingProducts(string prompt);

        protected abstract DeviceGroupArea GetKitchenDeviceGroupArea(DeviceGroupMeasure.DeviceGroupType groupType = DeviceGroupMeasure.DeviceGroupType.HoodAndEHU);

        protected abstract void FinalizeProductDataDataStream(ProductData productData);

        protected abstract void UpdateConnectionInfo();

        protected abstract void SetOperationData(string operationName, object operationData);

        protected abstract bool TryGetAndSetDatasetInfoToConnectionInfo();

        protected abstract MemoryStream GetBelviLixDatasetStream();
    }
}
