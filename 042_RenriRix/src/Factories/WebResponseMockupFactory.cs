/*
 * Produces a real WebResponse with a chosen status code and body by serving one request from a
 * local HttpListener. A free loopback port is found by binding a TcpListener to port 0 and
 * releasing it. The listener then answers the first incoming request asynchronously, the method
 * sends that request itself, and the listener is stopped before returning.
 */
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace RenriRix.Factories
{
    public static class WebResponseMockupFactory
    {
        public static WebResponse Create(HttpStatusCode httpStatus, MemoryStream responseObject)
        {
            // Create a random TCP/IP port, that is used by webRequest
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string listenerPrefix = "http://localhost:" + port + "/";
            var httpListener = new HttpListener();
            httpListener.Prefixes.Add(listenerPrefix);
            httpListener.Start();

            try
            {
                httpListener.BeginGetContext((ar) =>
                {
                    // Only one context is accepted, so each listener serves exactly one response.
                    HttpListenerContext context = httpListener.EndGetContext(ar);
                    HttpListenerRequest request = context.Request;
                    HttpListenerResponse response = context.Response;
                    response.StatusCode = (int)httpStatus;
                    if (responseObject != null)
                    {
                        // ToArray copies the whole stream regardless of its current Position.
                        var bytes = responseObject.ToArray();
                        response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    response.Close();
                }, null);

                var req = WebRequest.Create(listenerPrefix);
                req.Timeout = 30000;
                // Success statuses return here, while error statuses make GetResponse throw.
                return req.GetResponse();
            }
            catch (WebException e)
            {
                // The thrown WebException carries the served response with its status and body,
                // but it is null if no response arrived, such as after the 30 second timeout.
                return e.Response;
            }
            finally
            {
                httpListener.Stop();
            }
        }
    }
}
