// Where the plug-in is installed and which version is installed, taken from the plug-in's assembly.
using System;
using System.IO;
using System.Reflection;

namespace BelviLix.Plugins
{
    public class InstallationInfo
    {
        static InstallationInfo instance;
        readonly Assembly assembly = typeof(InstallationInfo).Assembly;

        public static InstallationInfo GetInstance() => instance ?? (instance = new InstallationInfo());

        public string GetInstallationDirectory() => Path.GetDirectoryName(assembly.Location);

        public Version GetApplicationVersion() => assembly.GetName().Version;
    }
}
