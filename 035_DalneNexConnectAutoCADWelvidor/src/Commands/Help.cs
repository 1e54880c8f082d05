using Autodesk.AutoCAD.Runtime;
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;
using DalneNex.Connect.Common.Product;

namespace DalneNex.Connect.AutoCAD.Welvidor.Commands
{
    /// <summary>
    /// The online help: opens the selection tool on the landing page of its feature key (the button's
    /// ConnSettings.LandingPageKey), as the Generic Mollier command does.
    /// </summary>
    public class Help : CommandBase, IConnectFeature
    {
        public static string CommandName => GetCommandName(typeof(Help));

        public override string CommandsName => CommandName;

        protected override string AppName => GALSARENApp.AllSettings.AppName;

        public static ConnectFeatureInfo FeatureInfo { get; set; }

        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        public Help()
        {
            productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
        }

        [CommandMethod("GALSARENDalneNexHelp")]
        public override void Execute()
        {
            base.Execute();
        }

        public override bool StartPreOperation(params object[] parameters)
        {
            return productSelection.InitializeWithoutBelviLixCheck();
        }

        public override bool StartOperation(params object[] parameters)
        {
            productSelection.BrowseProducts();

            // Closing the page is the normal end of an information page.
            if (productSelection.BrowseResult?.Type == BrowseResultType.Canceled)
            {
                productSelection.BrowseResult.Type = BrowseResultType.Success;
            }

            return productSelection.BrowseResult?.Type == BrowseResultType.Success;
        }
    }
}
