/*
 * Gives each plugin button its own ConnectionSettings, created in the constructor. That object is
 * exposed through the base ConnInfo property, so shared code reads the AutoCAD connection defaults
 * together with this button's feature key.
 */
using BelviLix.Plugins;
using BelviLix.Plugins.CAD.ACAD;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.Services;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Views;
using RenriRix.Data;
using RenriRix.Enums;
using RenriRix.Data.Common;
using Autodesk.AutoCAD.EditorInput;
using System.Windows.Media.Media3D;

using BelviLix.Plugins.CAD.Ventilation;
namespace DalneNex.Connect.AutoCAD
{
    public class AutoCADButton : Button
    {
        public string CommandName { get; set; }

        public AutoCADButton()
        {
            ConnSettings = new ConnectionSettings();
        }

        private ConnectionSettings connSettings;

        /// <summary>The button's connection; it names the button's feature unless a module named one.</summary>
        public ConnectionSettings ConnSettings
        {
            get
            {
                // Filled on every read while the key is still empty, so a FeatureKey assigned
                // after construction is still picked up; a key already present is kept.
                if (connSettings != null && connSettings.FeatureKey == null)
                    connSettings.FeatureKey = FeatureKey;
                return connSettings;
            }
            set => connSettings = value;
        }

        public override ZenbeRixionInfo ConnInfo
        {
            get
            {
                return ConnSettings;
            }
        }
    }
}
