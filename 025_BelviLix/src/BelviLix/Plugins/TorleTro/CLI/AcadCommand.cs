/*
 * Drives AutoCAD commands in the active document to install products and air devices. Installing a
 * product passes its arguments to Editor.Command in a single call. For an air device, the code
 * picks one install routine from the device's Class string and queues a command name followed by
 * one answer per prompt through SendStringToExecute. The order of the queued strings must match
 * the order in which the command asks for its inputs.
 */
using BelviLix.Plugins.Models.Ventilation;
using System.Globalization;

namespace BelviLix.Plugins.TorleTro.CLI
{
	public static class AcadCommand
	{
		public static void BelviLixInstallProduct(string databaseFile, string databaseClass, string databaseId)
		{
			var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			// Editor.Command takes the command name and its arguments in one call, whereas the
			// air-device routines queue each input as a separate string.
			doc.Editor.Command("-MAGIINSPROD", databaseFile, databaseClass, databaseId);
		}

		public static void BelviLixInstallAirDevice(AirDevice airDevice)
		{
			// Matching is exact and case-sensitive, and a Class matching none of these cases
			// installs nothing.
			switch (airDevice.Class)
			{
				case "dOutdoorType":
					BelviLixInstallOutdoorTerminalDevice(airDevice);
					break;

				case "dSupplyType":
					BelviLixInstallSupplyTerminalDevice(airDevice);
					break;

				case "dExtractType":
					BelviLixInstallExtractTerminalDevice(airDevice);
					break;

				case "dExhaustType":
					BelviLixInstallExhaustTerminalDevice(airDevice);
					break;

				case "dOtherComponentType":
					BelviLixInstallOtherDuctComponent(airDevice);
					break;
			}
		}

		public static void MagiInstallRadiator()
		{
			var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			doc.Editor.Command("MAGIRAD2");
		}

		static private void BelviLixInstallOutdoorTerminalDevice(AirDevice airDevice)
		{
			// Each string is queued rather than run at once, so these inputs run in this order as
			// answers to the command's successive prompts.
			Execute("_MAGIOUTX", false, false, false);
			Execute(airDevice.ID, false, false, false);
			Execute(airDevice.GetSelectedVariantUserCode(), false, false, false);
			Execute(airDevice.VariantSizeIndex.ToString(), false, false, false);
			Execute(InstallationDefToInstallationMode(airDevice.InstallationDefinition), false, false, false);
			Execute(0.ToString(), false, false, false);
			// Air flow is formatted with the invariant culture so the decimal separator is a dot
			// whatever the locale; the size index and collar length use the current culture.
			Execute(airDevice.GetSelectedVariant().AirFlow.ToString(CultureInfo.InvariantCulture), false, false, false);
			Execute(airDevice.GetCollarLengthFromQmodelParams().ToString(), false, false, false);
		}

		static private void BelviLixInstallSupplyTerminalDevice(AirDevice airDevice)
		{
			Execute("_MAGIDSUX", false, false, false);
			Execute(airDevice.ID, false, false, false);
			Execute(airDevice.GetSelectedVariantUserCode(), false, false, false);
			Execute(airDevice.VariantSizeIndex.ToString(), false, false, false);
			Execute(InstallationDefToInstallationMode(airDevice.InstallationDefinition), false, false, false);
			Execute(0.ToString(), false, false, false);
			Execute(airDevice.GetSelectedVariant().AirFlow.ToString(CultureInfo.InvariantCulture), false, false, false);
			Execute(airDevice.GetCollarLengthFromQmodelParams().ToString(), false, false, false);
		}

		static private void BelviLixInstallExtractTerminalDevice(AirDevice airDevice)
		{
			Execute("_MAGIDEXX", false, false, false);
			Execute(airDevice.ID, false, false, false);
			Execute(airDevice.GetSelectedVariantUserCode(), false, false, false);
			Execute(airDevice.VariantSizeIndex.ToString(), false, false, false);
			Execute(InstallationDefToInstallationMode(airDevice.InstallationDefinition), false, false, false);
			Execute(0.ToString(), false, false, false);
			Execute(airDevice.GetSelectedVariant().AirFlow.ToString(CultureInfo.InvariantCulture), false, false, false);
			Execute(airDevice.GetCollarLengthFromQmodelParams().ToString(), false, false, false);
		}

		static private void BelviLixInstallExhaustTerminalDevice(AirDevice airDevice)
		{
			Execute("_MAGIDETX", false, false, false);
			Execute(airDevice.ID, false, false, false);
			Execute(airDevice.GetSelectedVariantUserCode(), false, false, false);
			Execute(airDevice.VariantSizeIndex.ToString(), false, false, false);
			Execute(InstallationDefToInstallationMode(airDevice.InstallationDefinition), false, false, false);
			Execute(0.ToString(), false, false, false);
			Execute(airDevice.GetSelectedVariant().AirFlow.ToString(CultureInfo.InvariantCulture), false, false, false);
			Execute(airDevice.GetCollarLengthFromQmodelParams().ToString(), false, false, false);
		}

		static private void BelviLixInstallOtherDuctComponent(AirDevice airDevice)
		{
			// This command is given only the device ID and the selected variant's user code.
			Execute("_MAGIOTHX", false, false, false);
			Execute(airDevice.ID, false, false, false);
			Execute(airDevice.GetSelectedVariantUserCode(), false, false, false);
		}

		private static void Execute(string command, bool activate = false, bool wrapUpInactiveDoc = false, bool echo = false)
		{
			Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
			// The appended newline acts as Enter and ends each input. All callers pass false for
			// the three flags.
			doc.SendStringToExecute(command + "\n", activate, wrapUpInactiveDoc, echo);
		}

		static string InstallationDefToInstallationMode(string installationDef)
		{
			int installationMode;
			// Only the first character is read and matching is case-sensitive: "W2" gives "10",
			// while "w2" or any unknown letter gives "0". An empty string throws
			// IndexOutOfRangeException.
			switch (installationDef[0])
			{
				case 'C':
					installationMode = 0;
					break;
				case 'W':
					installationMode = 10;
					break;
				case 'F':
					installationMode = 20;
					break;
				case 'S':
					installationMode = 30;
					break;
				default:
					installationMode = 0;
					break;
			}
			return installationMode.ToString();
		}
	}
}
