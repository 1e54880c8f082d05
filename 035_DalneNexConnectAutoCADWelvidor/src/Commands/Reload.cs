/*
 * Registers an AutoCAD command that only runs the inherited landing-page behaviour. Its feature
 * info lives in a static property, the one ConnectModuleBase.GetFeatureInfo looks up by the name
 * FeatureInfo.
 */
using Autodesk.AutoCAD.Runtime;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Interfaces;

namespace DalneNex.Connect.AutoCAD.Welvidor.Commands
{
    /// <summary>
    /// Reloads the DalneNex data page.
    /// </summary>
    public class Reload : LandingPageCommand, IConnectFeature
    {
        /// <summary>
        /// The name is read from the CommandMethod attribute's global name, so renaming that string
        /// renames the command.
        /// </summary>
        public static string CommandName => GetCommandName(typeof(Reload));

        public override string CommandsName => CommandName;

        public static ConnectFeatureInfo FeatureInfo { get; set; }

        /// <summary>
        /// Getting or setting Info goes to the shared static property.
        /// </summary>
        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        [CommandMethod("GALSARENDalneNexReload")]
        public override void Execute()
        {
            base.Execute();
        }
    }
}
