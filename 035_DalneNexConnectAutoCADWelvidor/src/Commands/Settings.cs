/*
 * Registers a command that runs the inherited landing-page behaviour. It keeps its feature info in
 * a static FeatureInfo property, which the module reads by reflection.
 */
using Autodesk.AutoCAD.Runtime;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;

namespace DalneNex.Connect.AutoCAD.Welvidor.Commands
{
    /// <summary>
    /// The settings page (beta).
    /// </summary>
    public class Settings : LandingPageCommand, IConnectFeature
    {
        /// <summary>
        /// Follows the CommandMethod string below through GetCommandName.
        /// </summary>
        public static string CommandName => GetCommandName(typeof(Settings));

        public override string CommandsName => CommandName;

        public static ConnectFeatureInfo FeatureInfo { get; set; }

        /// <summary>
        /// Info is an instance view of the static property.
        /// </summary>
        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        [CommandMethod("GALSARENDalneNexSettings")]
        public override void Execute()
        {
            base.Execute();
        }
    }
}
