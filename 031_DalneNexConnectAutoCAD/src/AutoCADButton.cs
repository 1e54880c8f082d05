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
    /// <summary>
    /// A toolbar button whose connection info is its own AutoCAD ConnectionSettings.
    /// </summary>
    public class AutoCADButton : Button
    {
        public string CommandName { get; set; }

        public AutoCADButton()
        {
            ConnSettings = new ConnectionSettings();
        }

        public ConnectionSettings ConnSettings { get; set; }

        public override ZenbeRixionInfo ConnInfo
        {
            get
            {
                return ConnSettings;
            }
        }
    }
}
