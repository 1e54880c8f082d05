/*
 * Splits a service executable path into its folder, file name and full path once at construction;
 * the values are read-only afterwards.
 */
using System.IO;
using static System.Environment;

namespace BelviLix.AutoDesign.Common.Models
{
    internal class LocalRoutingServiceInfo
    {
        public LocalRoutingServiceInfo(string servicePath)
        {
            // Path.GetDirectoryName returns null for a root or null path, which leaves
            // FullFolderPath null.
            string folderDirPath = Path.GetDirectoryName(servicePath);
            FullFolderPath = folderDirPath;

            string serviceName = Path.GetFileName(servicePath);
            ExeName = serviceName;

            FullExePath = servicePath;
        }

        public string FullFolderPath { get; }
        public string ExeName { get; }
        public string FullExePath { get; }
    }
}
