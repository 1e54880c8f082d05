using System;
using System.Linq;
using System.Net.NetworkInformation;
using RenriRix.Enums;
using RenriRix.Handlers;

namespace RenriRix.Utils
{
    public static class InternetUtils
    {
        /// <summary>True when a network interface other than loopback is up.</summary>
        public static bool HasNetworkConnection()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                    n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            }
            catch (Exception)
            {
                return NetworkInterface.GetIsNetworkAvailable();
            }
        }
    }

    public static class ConnectWebUtils
    {
        /// <summary>Shows the no-internet warning when there is no network; returns whether there is one.</summary>
        public static bool CheckAndWarnIfInternetConnectionIsNotWorking()
        {
            if (InternetUtils.HasNetworkConnection())
                return true;
            ErrorHandler.ShowInfoBar(ResourceCode.WarningNoInternet, false);
            return false;
        }

        /// <summary>A URL on one of the hosts of the configured endpoints.</summary>
        public static bool IsValidConnectUrl(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                return false;
            return Enum.GetValues(typeof(DalneNexUrl)).Cast<DalneNexUrl>()
                .Select(key => ConfigManager.Endpoint.GetUrl(key))
                .Any(endpoint => Uri.TryCreate(endpoint, UriKind.Absolute, out Uri e)
                    && string.Equals(e.Host, uri.Host, StringComparison.OrdinalIgnoreCase));
        }
    }

    public static class ProcessUtils
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>Brings the process's main window to the front where the system allows it.</summary>
        public static bool BringProcessToFront(System.Diagnostics.Process process)
        {
            try
            {
                process.WaitForInputIdle(2000);
                return process.MainWindowHandle != IntPtr.Zero && SetForegroundWindow(process.MainWindowHandle);
            }
            catch (Exception ex)
            {
                ErrorHandler.LogError($"Bringing the process to front failed. {ex.Message}", ErrorLevel.INFO);
                return false;
            }
        }
    }
}
