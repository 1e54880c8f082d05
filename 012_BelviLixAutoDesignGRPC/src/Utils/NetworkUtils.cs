using System.Net;
using System.Net.Sockets;

namespace BelviLix.AutoDesign.GRPC.Utils
{
    /// <summary>
    /// Finds a free local TCP port for the GRPC server.
    /// </summary>
    internal static class NetworkUtils
    {
        /// <summary>
        /// Gives the hinted port when it is free on the loopback address, else one the system picks.
        /// A hint below 1 asks the system at once.
        /// </summary>
        public static bool TryGetFreePort(out int port, int hint)
        {
            port = -1;
            if (hint > 0 && hint <= IPEndPoint.MaxPort && TryListen(hint, out port))
            {
                return true;
            }
            return TryListen(0, out port);
        }

        private static bool TryListen(int requested, out int port)
        {
            port = -1;
            var listener = new TcpListener(IPAddress.Loopback, requested);
            try
            {
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
