// Stand-in for the add-on's start-up in the host: offers its servers as running COM objects in the host's active-object table.
using Autodesk.AutoCAD.Runtime;

namespace PelsaVik
{
    public class Registration : IExtensionApplication
    {
        public void Initialize()
        {
            AcadStandIn.ActiveObjects.ByProgId["PelsaVik.BelviLix"] = new AddOnServer("BelviLix");
            AcadStandIn.ActiveObjects.ByProgId["PelsaVik.MagiBRX"] = new AddOnServer("MagiBRX");
        }

        public void Terminate()
        {
            AcadStandIn.ActiveObjects.ByProgId.Remove("PelsaVik.BelviLix");
            AcadStandIn.ActiveObjects.ByProgId.Remove("PelsaVik.MagiBRX");
        }
    }
}
