/*
 * Defines the About command, which opens the landing page of its feature through
 * LandingPageCommand.
 */
using Autodesk.AutoCAD.Runtime;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;

namespace DalneNex.Connect.AutoCAD.Welvidor.Commands
{
    /// <summary>
    /// About BelviLix Connect.
    /// </summary>
    public class About : LandingPageCommand, IConnectFeature
    {
        public static string CommandName => GetCommandName(typeof(About));

        public override string CommandsName => CommandName;

        /// <summary>
        /// Static, so every About instance shares one feature info. Info reads and writes this
        /// field.
        /// </summary>
        public static ConnectFeatureInfo FeatureInfo { get; set; }

        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        [CommandMethod("GALSARENDalneNexAbout")]
        public override void Execute()
        {
            // Everything the command does comes from the inherited landing page flow.
            base.Execute();
        }
    }
}
