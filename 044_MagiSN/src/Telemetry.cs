/*
 * Sends a telemetry event for an AutoCAD command, describing it through attribute paths queried
 * from the BelviLix and MagiBRX objects. Initialize must run first to create the client; otherwise
 * AddCommand builds the event data but sends nothing. Release closes the client.
 */
using MagiTelemetry.Lib;
using MagiTelemetry.Lib.Classes;
using PELSAVIKLib;
using System;

namespace MagiSN
{
	public class Telemetry
	{
		private ITelemetryClient telemetryClient = null;

		public void Initialize()
		{
			// Whether telemetry is on is read from the TelemetryEnabled value under the current
			// user's BelviLix key, with true as the default.
			var telemetryEnabler = MagiTelemetryEnabler.FromRegistry(Globals.Registry.GetAppKeyName("HKEY_CURRENT_USER", "BelviLix"), "TelemetryEnabled", true);
			telemetryClient = MagiTelemetryClient.CreateClient("YOUR-TELEMETRY-APP-ID", Server.Telespan, telemetryEnabler);
		}

		public void Release()
		{
			if (telemetryClient != null)
				telemetryClient.Close();
		}

		public void AddCommand(string commandName)
		{
			// Each object that is present produces its own event, so when both are loaded one
			// command can be reported twice.
			if (Globals.BelviLix != null)
			{
				string appId = Globals.BelviLix.getPartAttString(null, "/special/command[" + commandName + "]/app/id");
				// An unknown command or app returns from the whole method here, so the MagiBRX
				// branch below is skipped as well.
				if (string.IsNullOrEmpty(appId))
					return;

				string appName = Globals.BelviLix.getPartAttString(null, "/app[" + appId + "]/name/long");
				if (string.IsNullOrEmpty(appName))
					return;

				// Removes the "BelviLix " prefix, e.g. "BelviLix Ventilation" becomes "Ventilation".
				if (appName.StartsWith("BelviLix "))
					appName = appName.Substring("BelviLix ".Length);
				// AcadName may be null for AutoCAD versions that Utils does not map, and Automated
				// is always the string "False".
				var data = new { AppName = appName, AcadName = Utils.AcadName(), Is64Bit = Environment.Is64BitOperatingSystem ? "yes" : "no", MarketArea = GetAppMarketArea(appId), Language = Globals.BelviLix.getPartAttString(null, "/app/language/name"), Version = Globals.BelviLix.getPartAttString(null, "/app/version"), CommandName = commandName, Description = Globals.BelviLix.getPartAttString(null, "/special/command[" + commandName + "]/description"), Automated = "False" };
				if (telemetryClient != null)
					telemetryClient.SendEvent("MCACACommand", data);
			}
			if (Globals.MagiBrx != null)
			{
				string appId = Globals.MagiBrx.getPartAttString(null, "/special/command[" + commandName + "]/app/id");
				if (string.IsNullOrEmpty(appId))
					return;

				string appName = Globals.MagiBrx.getPartAttString(null, "/app[" + appId + "]/name/long");
				if (string.IsNullOrEmpty(appName))
					return;

				if (appName.StartsWith("BelviLix "))
					appName = appName.Substring("BelviLix ".Length);
				var data = new { AppName = appName, AcadName = Utils.AcadName(), Is64Bit = Environment.Is64BitOperatingSystem ? "yes" : "no", MarketArea = GetAppMarketArea(appId), Language = Globals.MagiBrx.getPartAttString(null, "/app/language/name"), Version = Globals.MagiBrx.getPartAttString(null, "/app/version"), CommandName = commandName, Description = Globals.MagiBrx.getPartAttString(null, "/special/command[" + commandName + "]/description"), Automated = "False" };
				if (telemetryClient != null)
					telemetryClient.SendEvent("MCACACommand", data);
			}
		}

		/// <summary>
		/// Maps app id "1" to "hpv" and "2" to "e" as the project branch name. It then reads that
		/// branch's current market-area index and returns the name stored at that index; any other
		/// id gives an empty string.
		/// </summary>
		private static string GetAppMarketArea(string appId)
		{
			string name = string.Empty;
			if (appId == "1")
				name = "hpv";
			else if (appId == "2")
				name = "e";
			else
				return string.Empty;
			
			// BelviLix is queried first whenever it is present, so even for a MagiBRX event the
			// market area comes from BelviLix if both exist.
			if (Globals.BelviLix != null)
			{
				string currentIndex = Globals.BelviLix.getPartAttString(null, "/project/" + name + "/marketarea/current/index");
				return Globals.BelviLix.getPartAttString(null, "/project/" + name + "/marketarea[" + currentIndex + "]/name");
			}
			if (Globals.MagiBrx != null)
			{
				string currentIndex = Globals.MagiBrx.getPartAttString(null, "/project/" + name + "/marketarea/current/index");
				return Globals.MagiBrx.getPartAttString(null, "/project/" + name + "/marketarea[" + currentIndex + "]/name");
			}
			return string.Empty;
		}
	}
}
