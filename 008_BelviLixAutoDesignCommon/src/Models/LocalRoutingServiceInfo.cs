/*
 * Splits a service executable path into folder, file name and full path; for example
 * "C:\svc\router.exe" gives "C:\svc" and "router.exe".
 */
using System.IO;

namespace BelviLix.AutoDesign.Common.Models
{
    public class LocalRoutingServiceInfo
    {
        public LocalRoutingServiceInfo(string servicePath)
        {
            var path = Path.GetDirectoryName(servicePath);

            FullFolderPath = path;
            ExeName = Path.GetFileName(servicePath);
            FullExePath = servicePath;
        }

        public string FullFolderPath { get; }
        public string ExeName { get; }
        public string FullExePath { get; }
    }
}
