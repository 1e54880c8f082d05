/*
 * Opens a URL in the default browser: both TryLaunchInDefaultBrowser overloads call
 * LaunchInDefaultBrowser, which validates and logs the URL, starts it through the shell and brings
 * any returned process to the front. Exceptions become a default-browser warning passed to
 * ErrorHandler, and the internal overload also records the outcome on a ControllerFeatureHandler.
 */
using System;
using System.Diagnostics;
using EO.WebBrowser;
using EO.WebBrowser.DOM;
using Microsoft.Win32;
using RenriRix.Data;
using RenriRix.Enums;
using RenriRix.Factories;
using RenriRix.Handlers;
using EO.WebEngine;

namespace RenriRix.Utils
{
	public static class WebBrowserUtils
	{
		internal static bool TryLaunchInDefaultBrowser(string url, FeatureData launchFeature)
		{
			using (var errorHandler = new ControllerFeatureHandler(launchFeature))
			{
				try
				{
					var result = LaunchInDefaultBrowser(url);

					// Status is set before the handler is disposed; an exception marks it Failed
					// instead.
					errorHandler.Status = result ? FunctionEndStatus.Success
											   : FunctionEndStatus.NoSuccess;
				}
				catch (Exception ex)
				{
					errorHandler.Status = FunctionEndStatus.Failed;
					var galsarenEx = GALSARENExceptionFactory.CreateGALSARENException(
						ResourceCode.WarningFailedToOpenDefaultWebBrowser, ex);
					ErrorHandler.HandleError(galsarenEx);
				}

				// PartialSuccess also counts as a launch.
				return errorHandler.Status == FunctionEndStatus.Success
					|| errorHandler.Status == FunctionEndStatus.PartialSuccess;
			}
		}

		public static bool TryLaunchInDefaultBrowser(string url)
		{
			var success = false;

			try
			{
				success = LaunchInDefaultBrowser(url);
			}
			catch (Exception ex)
			{
				var galsarenEx = GALSARENExceptionFactory.CreateGALSARENException(
					ResourceCode.WarningFailedToOpenDefaultWebBrowser, ex);
				ErrorHandler.HandleError(galsarenEx);
			}

			return success;
		}

		static bool LaunchInDefaultBrowser(string url)
		{
			// Null, empty or about:blank URLs throw here; the wrappers catch this and return
			// false.
			if (string.IsNullOrEmpty(url) || url.StartsWith("about:blank"))
			{
				throw new ArgumentNullException(nameof(url));
			}

			ErrorHandler.ShowInfoBar(ResourceCode.InfoOpenDefaultBrowser, true);
			ErrorHandler.LogError(
				$"The link to be opened in default web browser is: {url}.", ErrorLevel.INFO);

			Process newProcess;
			var success = TryOpenInDefaultWebBrowser(url, out newProcess);

			// Process.Start on a URL may return null when no new process starts; success then
			// stays true, but nothing is brought forward.
			if (success && newProcess != null)
			{
				ProcessUtils.BringProcessToFront(newProcess);
			}

			return success;
		}

		static bool TryOpenInDefaultWebBrowser(string url, out Process process)
		{
			try
			{
				process = Process.Start(url);
				// Success only means that Start did not throw.
				return true;
			}
			catch (Exception ex)
			{
				process = null;
				ErrorHandler.LogError(ex);
			}

			return process != null;
		}

		static bool TryOpenInInternetExplorer(string url, out Process process)
		{
			try
			{
				process = Process.Start("IExplore.exe", url);
			}
			catch (Exception ex)
			{
				process = null;
				ErrorHandler.LogError(ex);
			}

			return process != null;
		}

		static bool TryOpenInEdge(string url, out Process process)
		{
			try
			{
				process = Process.Start("microsoft-edge:" + url);
				if (process is null)
				{
					// Without a returned process, the newest running MicrosoftEdgeCP process by
					// start time is used.
					foreach (var p in Process.GetProcessesByName("MicrosoftEdgeCP"))
					{
						if (process is null || p.StartTime > process.StartTime)
						{
							process = p;
						}
					}
				}
			}
			catch (Exception ex)
			{
				process = null;
				ErrorHandler.LogError(ex);
			}

			return process != null;
		}

		[Obsolete("doesn't recognize Edge")]
		public static string GetSystemDefaultBrowser()
		{
			string name = string.Empty;
			RegistryKey regKey = null;
			try
			{
				regKey = Registry.ClassesRoot.OpenSubKey("HTTP\\shell\\open\\command", false);
				name = regKey.GetValue(null).ToString().ToLower().Replace("\"", "");
				// For example, c:\apps\browser.exe -- %1 (quotes removed, lowercased) is cut after
				// the last .exe, leaving c:\apps\browser.exe.
				if (!name.EndsWith("exe"))
				{
					name = name.Substring(0, name.LastIndexOf(".exe") + 4);
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.LogError(ex);
			}
			finally
			{
				regKey?.Close();
			}

			return name;
		}
	}
}
