/*
 * Compares the calling assembly's version with the version text that the configured PluginUpdate
 * endpoint returns, on a worker task. Initialize must run first; otherwise CurrentVersion stays
 * null and no update is ever reported.
 */
using System;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using RenriRix;

namespace DalneNex.Connect.Common
{
    /// <summary>
    /// Checks whether a newer plug-in version is published: the configuration's "PluginUpdate"
    /// endpoint answers with the latest version number.
    /// </summary>
    public class UpdateChecker
    {
        public Version CurrentVersion { get; private set; }

        public Version LatestVersion { get; private set; }

        public void Initialize()
        {
            // GetCallingAssembly gives the assembly of the method that called Initialize, not this
            // class's own assembly.
            CurrentVersion = Assembly.GetCallingAssembly().GetName().Version;
        }

        public Task<bool> TryCheckForUpdateAsync()
        {
            return Task.Run(() =>
            {
                try
                {
                    var url = ConfigManager.Endpoint.GetUrl("PluginUpdate");
                    // When no endpoint is configured, no request is made and the result is false.
                    if (url == null)
                        return false;
                    using (var client = new WebClient())
                        LatestVersion = Version.Parse(client.DownloadString(url).Trim());
                    var newer = CurrentVersion != null && LatestVersion > CurrentVersion;
                    if (newer)
                        ErrorUtils.LogMessage($"A newer version {LatestVersion} is available.");
                    return newer;
                }
                catch (Exception e)
                {
                    ErrorUtils.LogMessage("Update check failed: " + e.Message, Enums.ConnectErrorLevel.Warning);
                    return false;
                }
            });
        }
    }
}
