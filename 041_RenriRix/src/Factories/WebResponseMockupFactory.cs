/*
 * Produces a real WebResponse with a chosen status and body by having a short-lived local
 * HttpListener serve a single request and then requesting it over loopback.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace RenriRix.Factories
{
    public static class WebResponseMockupFactory
    {
        public static WebResponse Create(HttpStatusCode httpStatus, MemoryStream responseObject)
        {
            // Create a temporary listener on port 0, so a random free port is chosen.
            TcpListener tcpListener = new TcpListener(IPAddress.Loopback, port: 0);
            tcpListener.Start();
            // The port number is read before the probe listener stops and is then reused for the
            // HttpListener prefix.
            int port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            tcpListener.Stop();

            // Prepare
            string uri = "http://localhost:" + port + "/";
            HttpListener listener = new HttpListener();

            listener.Prefixes.Add(uri);

            listener.Start();

            try
            {
                // The callback answers only the first request. ToArray copies the whole stream
                // whatever its position.
                listener.BeginGetContext((ar) =>
                {
                    HttpListenerContext context = listener.EndGetContext(ar);
                    HttpListenerResponse response = context.Response;
                    response.StatusCode = (int)httpStatus;
                    if (responseObject != null)
                    {
                        byte[] buffer = responseObject.ToArray();
                        response.OutputStream.Write(buffer, 0, buffer.Length);
                    }
                    response.Close();
                }, null);

                // Execute
                try
                {
                    WebRequest request = WebRequest.Create(uri);

                    request.Timeout = 30000;
                    return request.GetResponse();
                }
                catch (WebException wex)
                {
                    // Error statuses make GetResponse throw, so the response carried by the
                    // exception is returned instead. It is null when no response arrived, as after
                    // the 30 second timeout.
                    return wex.Response;
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
