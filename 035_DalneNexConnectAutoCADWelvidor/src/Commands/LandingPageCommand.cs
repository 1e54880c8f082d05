using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.Common.Product;

namespace DalneNex.Connect.AutoCAD.Welvidor.Commands
{
    /// <summary>
    /// A Welvidor information command: opens the selection tool on the landing page of its feature key (the
    /// button's ConnSettings.LandingPageKey), as the Generic Mollier command does. Each command keeps its own
    /// static FeatureInfo, which the feature hub reads from the command type.
    /// </summary>
    public abstract class LandingPageCommand : CommandBase
    {
        protected override string AppName => GALSARENApp.AllSettings.AppName;

        protected LandingPageCommand()
        {
            productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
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
