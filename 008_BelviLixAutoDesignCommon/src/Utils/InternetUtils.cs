/*
 * Static network helpers: an availability check, DNS lookups, a ping-based reachability test and
 * parsing of host and port from loosely formed URLs. CanConnectToHost chains them through GetHost,
 * HasNetworkConnection, DnsHasHost and Ping. Each Try method turns any exception into false plus a
 * null or -1 result.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace BelviLix.AutoDesign.Common.Utils {
    public static class InternetUtils {
        /// <summary>
        /// Matches four dot-separated numbers from 0 to 255. It has no anchors, so it also finds an
        /// address inside longer text.
        /// </summary>
        public const string IPAddressRegex = @"((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)";

        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);

        /// <summary>
        /// When true, HasNetworkConnection, and through it CanConnectToHost, report offline without
        /// touching the network.
        /// </summary>
        internal static Boolean ForceOffline { get; set; } = false;

        /// <summary>
        /// Interval time for anything network related
        /// </summary>
        public static int TimeoutMilliseconds = 10000;

        /// <summary>
        /// Perform a quick interface index check whether there are a network interface that is marked as Up.
        /// </summary>
        /// <returns></returns>
        public static Boolean HasNetworkConnection() {
            if (ForceOffline) {
                return false;
            }

            // Both the .NET interface check and the WinINet state must agree, and the native call
            // is skipped when no interface is up.
            return NetworkInterface.GetIsNetworkAvailable() && InternetGetConnectedState(out _, 0);
        }

        public static Boolean DnsHasHost(string host) {
            return DnsHasHost(host, out _);
        }

        public static Boolean DnsHasHost(string host, out IPAddress[] addresses) {
            // A lookup that succeeds but returns no addresses still counts as no host.
            return TryGetIPs(host, out addresses) && addresses != null && addresses.Length > 0;
        }

        public static Boolean TryGetIPs(string host, out IPAddress[] addresses) {
            try {
                addresses = GetIPs(host);
                return true;
            } catch (Exception) {
                addresses = null;
            }

            return false;
        }

        public static IPAddress[] GetIPs(string host) {
            return Dns.GetHostAddresses(host);
        }

        public static Boolean CanConnectToHost(string host) {
            if (String.IsNullOrEmpty(host)) {
                throw new ArgumentNullException(nameof(host), "Argument is null or empty.");
            }
            host = GetHost(host);

            IPAddress[] ips;
            if (HasNetworkConnection() && DnsHasHost(host, out ips)) {
                Boolean reachable = false;

                foreach (IPAddress ip in ips) {
                    Ping ping = new Ping();
                    // Each address waits up to TimeoutMilliseconds, and the loop stops at the
                    // first success, so three dead addresses can take about 30 seconds.
                    PingReply reply = ping.Send(ip, InternetUtils.TimeoutMilliseconds);
                    reachable |= reply.Status == IPStatus.Success;
                    if (reachable) break;
                }

                return reachable;
            }
            return false;
        }

        public static Boolean TryGetHost(string url, out string host) {
            try {
                host = GetHost(url);
                return true;
            } catch (Exception) {
                host = null;
            }

            return false;
        }

        public static string GetHost(string url) {
            if (String.IsNullOrEmpty(url)) {
                throw new ArgumentNullException(nameof(url), "Argument is null or empty.");
            }

            // Backslashes, file URIs and about:blank count as local, so a Windows path gives
            // "localhost".
            if (url.Contains('\\') || url.Contains("file://") || url.Contains(@"about:blank")) {
                return "localhost";
            }
            // A wildcard domain is returned as the pattern matched it, not through Uri, so
            // "*.example.com/path" gives "*.example.com".
            if (url.StartsWith(@"*.")) {
                Match match = Regex.Match(url, @"\*\.([a-zA-Z][a-zA-Z0-9\-]*\.)+[a-zA-Z0-9]*");
                if (match != null && match.Success) {
                    return match.Value;
                }
            }
            if (!url.ToLower().StartsWith("http")) {
                url = "http://" + url;
            }

            Uri uri = new Uri(url);
            return uri.Host;
        }

        public static Boolean TryGetPort(string url, out int port) {
            try {
                port = GetPort(url);
                // A URL with no port gets -1 from GetPort, which is reported as false.
                return (port >= 0);
            } catch (Exception) {
                port = -1;
            }

            return false;
        }

        public static int GetPort(string url) {
            string host = GetHost(url);
            string portPattern = @":[0-9]*";

            // The host is escaped so it matches literally in the pattern.
            string hostPortRegex = Regex.Escape(host) + portPattern;
            Match match = Regex.Match(url, hostPortRegex);
            if (match != null && match.Success) {
                // For "example.com:8080/x" the outer match is "example.com:8080", and the inner
                // ":8080" minus its colon parses to 8080. A bare colon leaves an empty string,
                // which Int32.Parse rejects.
                return Int32.Parse(Regex.Match(match.Value, portPattern).Value.Remove(0, 1));
            }

            return -1;
        }
    }
}
