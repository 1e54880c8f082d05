using Autodesk.AutoCAD.Runtime;
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;

namespace DalneNex.Connect.AutoCAD.Welvidor.Commands
{
    /// <summary>
    /// The generic product search: browses the products of every manufacturer in the selection
    /// tool and inserts the chosen ones (the InsertCommandBase pipeline).
    /// </summary>
    public class Search : InsertCommandBase, IConnectFeature
    {
        public static string CommandName => GetCommandName(typeof(Search));

        public override string CommandsName => CommandName;

        protected override string AppName => GALSARENApp.AllSettings.AppName;

        public static ConnectFeatureInfo FeatureInfo { get; set; }

        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        public Search()
        {
            productSelection = new ProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
        }

        [CommandMethod("GALSARENDalneNexSearch")]
        public override void Execute()
        {
            base.Execute();
        }
    }
}
