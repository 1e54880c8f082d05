using System.Linq;
using System.Windows.Media.Media3D;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.Services;

namespace BelviLix.Plugins.CAD.Ventilation
{
    /// <summary>
    /// Inserts an air device package into the drawing: each device is added to the project and
    /// drawn at the package height in its system (outdoor devices in the outdoor system, the others
    /// in the exhaust system), one after the other along X; the devices form one product package,
    /// which the user then places.
    /// </summary>
    public class VentilationCADService : VentilationService
    {
        public override string InsertAirDevicePackage(AirDevicePackage package)
        {
            var magiCom = MagiComUtils.GetMagiComUtilsInstance();
            var handles = new AcadHandlesList();
            double x = 0;
            foreach (var device in package.Devices)
            {
                var variant = device.Variants.FirstOrDefault();
                bool outdoor = handles.Count == 0 && package.OutdoorSystemID != null;
                magiCom.AddDeviceToBelviLixProject(device.QpdMemoryStream, device.Class, package.UserCode, device.ID, variant?.ID ?? device.ID);
                handles.Add(magiCom.CreateAirTerminalDevice(device.Class, package.UserCode, device.ID, variant?.ID ?? device.ID,
                    MagiDefines.GetTypeDefineByQPDClassName(device.Class), outdoor ? package.OutdoorSystemID : package.ExhaustSystemID,
                    new Point3D(x, 0, package.HeightLevel), new Vector3D(1, 0, 0), new Vector3D(0, 0, 1),
                    outdoor ? package.OutdoorAirflow : package.ExhaustAirflow));
                x += 1000;
            }
            if (handles.Count == 0)
                return string.Empty;
            var others = new AcadHandlesList();
            others.AddRange(handles.Skip(1));
            magiCom.CreateProductPackage(handles[0], others, "All", "Hide", "Main", string.Empty);
            JigglerUtils.Jigg(handles, new Point3D(0, 0, package.HeightLevel), package.HeightLevel);
            return handles[0];
        }
    }
}
