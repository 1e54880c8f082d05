using System;
using System.IO;
using System.Reflection;


namespace BelviLix.AutoDesign.ML.Core.Utils
{
    /// <summary>
    /// Class for working with assemblies
    /// </summary>
    internal class AssemblyUtils
    {
        /// <summary>
        /// Gets the directory of assembly.
        /// </summary>
        /// <param name="assembly">Assembly for which the path is searched.</param>
        /// <returns>Directory of executable assembly</returns>
        public static string GetAssemblyDirectory(Assembly assembly = null!)
        {
            // GetCallingAssembly is resolved at run time, so the result depends on which assembly
            // made the call.
            assembly = assembly ?? Assembly.GetCallingAssembly();
            // CodeBase is a URI, so it is unescaped before being turned into a path, e.g. %20
            // becomes a space.
            var uriBuilder = new UriBuilder(assembly.CodeBase);
            var uriPath = Uri.UnescapeDataString(uriBuilder.Path);
            return Path.GetDirectoryName(uriPath)!;
        }
    }
}
