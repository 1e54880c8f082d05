/*
 * Defines the Contact command, which opens the contact landing page through LandingPageCommand.
 */
using Autodesk.AutoCAD.Runtime;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;

namespace DalneNex.Connect.AutoCAD.Welvidor.Commands
{
    /// <summary>
    /// The contact page.
    /// </summary>
    public class Contact : LandingPageCommand, IConnectFeature
    {
        public static string CommandName => GetCommandName(typeof(Contact));

        public override string CommandsName => CommandName;

        /// <summary>
        /// Static, so all Contact instances share it. Info forwards to it.
        /// </summary>
        public static ConnectFeatureInfo FeatureInfo { get; set; }

        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        [CommandMethod("GALSARENDalneNexContact")]
        public override void Execute()
        {
            // The whole behaviour is inherited from the landing page flow.
            base.Execute();
        }
    }
}
