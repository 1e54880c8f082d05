/*
 * Defines the Help command, which opens the help landing page through LandingPageCommand.
 */
using Autodesk.AutoCAD.Runtime;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;

namespace DalneNex.Connect.AutoCAD.Welvidor.Commands
{
    /// <summary>
    /// The online help.
    /// </summary>
    public class Help : LandingPageCommand, IConnectFeature
    {
        public static string CommandName => GetCommandName(typeof(Help));

        public override string CommandsName => CommandName;

        /// <summary>
        /// Static, so all Help instances share it. Info forwards to it.
        /// </summary>
        public static ConnectFeatureInfo FeatureInfo { get; set; }

        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        [CommandMethod("GALSARENDalneNexHelp")]
        public override void Execute()
        {
            // All behaviour comes from the inherited landing page flow.
            base.Execute();
        }
    }
}
