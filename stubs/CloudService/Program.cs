// Stand-in for the cloud service: starts CloudServer on the configured address until Enter is pressed.
using System;
using System.Configuration;
using System.IO;

namespace CloudService
{
    public static class Program
    {
        /// <summary>Arguments: [data folder] [address]; defaults: the data folder beside the program and the setting Prefix.</summary>
        public static int Main(string[] args)
        {
            string dataDirectory = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            string prefix = args.Length > 1 ? args[1] : ConfigurationManager.AppSettings["Prefix"] ?? "http://127.0.0.1:58080/";
            using (var server = new CloudServer(dataDirectory, prefix))
            {
                server.Start();
                Console.WriteLine($"Cloud service stand-in serving {server.DataDirectory} at {server.Prefix}. Press Enter to stop.");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
