using System;
using System.IO;
using System.Reflection;

namespace RenriRix.Utils
{
    /// <summary>Version and folder of an assembly (the calling one when none is given).</summary>
    public static class AssemblyUtils
    {
        public static Version GetVersion(Assembly assembly = null)
        {
            return (assembly ?? Assembly.GetCallingAssembly()).GetName().Version;
        }

        public static string GetVersionStr(Assembly assembly = null)
        {
            return GetVersion(assembly ?? Assembly.GetCallingAssembly())?.ToString();
        }

        /// <summary>The folder the assembly was loaded from (its code base, also when shadow-copied).</summary>
        public static string GetAssemblyDirectory(Assembly assembly = null)
        {
            assembly = assembly ?? Assembly.GetCallingAssembly();
            if (Uri.TryCreate(assembly.CodeBase, UriKind.Absolute, out Uri codeBase) && codeBase.IsFile)
                return Path.GetDirectoryName(codeBase.LocalPath);
            return string.IsNullOrEmpty(assembly.Location) ? AppDomain.CurrentDomain.BaseDirectory : Path.GetDirectoryName(assembly.Location);
        }
    }

    /// <summary>The controller's own assembly: its version and folder.</summary>
    public static class AssemblyInfoHandler
    {
        public static Version AssemblyVersion => typeof(AssemblyInfoHandler).Assembly.GetName().Version;

        public static string AssemblyDirectory => AssemblyUtils.GetAssemblyDirectory(typeof(AssemblyInfoHandler).Assembly);
    }
}
