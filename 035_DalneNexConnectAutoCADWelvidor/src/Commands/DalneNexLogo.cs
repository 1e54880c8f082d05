/*
 * Defines the command behind the logo button, which opens its landing page through
 * LandingPageCommand.
 */
using Autodesk.AutoCAD.Runtime;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;

namespace DalneNex.Connect.AutoCAD.Welvidor.Commands
{
    /// <summary>
    /// The BelviLix Connect logo button.
    /// </summary>
    public class DalneNexLogo : LandingPageCommand, IConnectFeature
    {
        public static string CommandName => GetCommandName(typeof(DalneNexLogo));

        public override string CommandsName => CommandName;

        /// <summary>
        /// Static, so every instance of this command sees the same feature info, which Info reads
        /// and writes.
        /// </summary>
        public static ConnectFeatureInfo FeatureInfo { get; set; }

        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        [CommandMethod("GALSARENDalneNexDalneNexLogo")]
        public override void Execute()
        {
            // The command does nothing beyond the inherited landing page flow.
            base.Execute();
        }
    }
}
