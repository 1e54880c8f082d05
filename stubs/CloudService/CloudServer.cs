// Stand-in for the cloud service of the product selection: answers the controller's requests from files under a data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    /// <summary>
    /// A local HTTP server. GET serves the file at the request's path (or "path.json"); in
    /// JSON files "{{self}}" stands for the server's own address. A GET of a folder returns its
    /// files as a ZIP (the product attachments). POST api/products returns the records
    /// api/products/ID.json of the ids asked for; any other POST is kept in Received.
    /// </summary>
    public class CloudServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private Thread thread;

        public string DataDirectory { get; }
        public string Prefix { get; }

        /// <summary>The bodies posted to other paths, by path, in order.</summary>
        public List<KeyValuePair<string, string>> Received { get; } = new List<KeyValuePair<string, string>>();

        public CloudServer(string dataDirectory, string prefix)
        {
            DataDirectory = Path.GetFullPath(dataDirectory);
            Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            listener.Prefixes.Add(Prefix);
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "CloudService" };
            thread.Start();
        }

        public void Stop()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }

        public void Dispose() => Stop();

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Write(context.Response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Trim('/');
            Console.WriteLine($"{context.Request.HttpMethod} /{path}");
            if (path.Split('/').Contains(".."))
            {
                Write(context.Response, 400, "text/plain", Encoding.UTF8.GetBytes("Bad path"));
                return;
            }

            if (context.Request.HttpMethod == "POST")
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                if (path == "api/products")
                {
                    WriteJson(context.Response, GetProducts(body));
                    return;
                }
                lock (Received)
                    Received.Add(new KeyValuePair<string, string>(path, body));
                WriteJson(context.Response, "{}");
                return;
            }

            string full = Path.Combine(DataDirectory, path.Replace('/', Path.DirectorySeparatorChar));
            if (File.Exists(full))
                WriteFile(context.Response, full);
            else if (File.Exists(full + ".json"))
                WriteFile(context.Response, full + ".json");
            else if (Directory.Exists(full) && path.Length > 0)
                Write(context.Response, 200, "application/zip", Zip(full));
            else
                Write(context.Response, 404, "text/plain", Encoding.UTF8.GetBytes("Not found: /" + path));
        }

        /// <summary>The product records of the ids in the request's "ProductIds".</summary>
        private string GetProducts(string body)
        {
            var result = new JArray();
            foreach (var id in JObject.Parse(body)["ProductIds"]?.Values<string>() ?? Enumerable.Empty<string>())
            {
                string file = Path.Combine(DataDirectory, "api", "products", id + ".json");
                if (id.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(file))
                    result.Add(JToken.Parse(ReadText(file)));
            }
            return result.ToString();
        }

        private string ReadText(string file) => File.ReadAllText(file).Replace("{{self}}", Prefix);

        private void WriteFile(HttpListenerResponse response, string file)
        {
            if (file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                WriteJson(response, ReadText(file));
            else
                Write(response, 200, "application/octet-stream", File.ReadAllBytes(file));
        }

        private static byte[] Zip(string folder)
        {
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (string file in Directory.GetFiles(folder))
                    {
                        var entry = zip.CreateEntry(Path.GetFileName(file));
                        using (var entryStream = entry.Open())
                        {
                            byte[] bytes = File.ReadAllBytes(file);
                            entryStream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                return stream.ToArray();
            }
        }

        private static void WriteJson(HttpListenerResponse response, string json) =>
            Write(response, 200, "application/json", Encoding.UTF8.GetBytes(json));

        private static void Write(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.OutputStream.Close();
        }
    }
}
