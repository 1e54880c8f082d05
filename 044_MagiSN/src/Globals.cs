/*
 * Holds process-wide instances of the registry helper, the telemetry sender and two COM objects
 * looked up by ProgID, all created once on the class's first use.
 */
using PELSAVIKLib;
using System.Runtime.InteropServices;

namespace MagiSN
{
	public class Globals
	{
		private static Registry registry = new Registry();
		private static Telemetry telemetry = new Telemetry();
		/// <summary>
		/// The "as" casts leave these fields null when the lookup yields no matching object, so
		/// callers test for null before use.
		/// </summary>
		private static PELSAVIKLib.BelviLix belviLix = AcadStandIn.ActiveObjects.ByProgId["PelsaVik.BelviLix"] as PELSAVIKLib.BelviLix;
		private static PELSAVIKLib.MagiBRX magiBrx = AcadStandIn.ActiveObjects.ByProgId["PelsaVik.MagiBRX"] as PELSAVIKLib.MagiBRX;
		public static Registry Registry { get { return registry; } }
		public static Telemetry Telemetry { get { return telemetry; } }
		public static PELSAVIKLib.BelviLix BelviLix { get { return belviLix; } }
		public static PELSAVIKLib.MagiBRX MagiBrx { get { return magiBrx; } }
	}
}
