/*
 * Static helpers for assemblies: a resolve handler that loads an assembly by simple name whatever
 * its version, plus queries for an assembly's folder, GAC state, version, title, loaded state and
 * embedded text. Most helpers take an optional assembly and fall back to
 * Assembly.GetCallingAssembly. Relative paths are resolved against the folder that
 * GetAssemblyDirectory returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace BelviLix.AutoDesign.Common.Utils {
    public class AssemblyUtils {
        /// <summary>
        /// Holds the simple names the resolve handler has already tried; the set is static, so it
        /// is shared by the whole process, and it is only ever added to.
        /// </summary>
        private static HashSet<string> HandledAssemblies = new HashSet<string>();

        /// <summary>
        /// Search assembly from the app domain and assembly lookup directories by a given assembly name.
        /// Ignore assembly version number.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static Assembly ResolveAssemblyLoadingByAnyVersion(object sender, ResolveEventArgs args) {
            String assemblyName = new Regex(",.*").Replace(args.Name, String.Empty);
            // Each name is tried only once; a later or nested request for the same name, which
            // Assembly.Load itself may raise, returns null instead of loading again.
            if (!HandledAssemblies.Contains(assemblyName)) {
                HandledAssemblies.Add(assemblyName);

                try {
                    return Assembly.Load(assemblyName);
#pragma warning disable CA1031 // Do not catch general exception types
                } catch (FileNotFoundException) {
#pragma warning restore CA1031 // Do not catch general exception types
                    // Only FileNotFoundException becomes null; other load errors propagate to the
                    // caller of the handler.
                    return null; // NOTE: AutoCAD 2021 throw's an general uncatched exception if [FileNotFoundException] was thrown here.
                }
            } else {
                return null;
            }
        }

        public static string GetAssemblyDirectory(Assembly assembly = null) {
            assembly ??= Assembly.GetCallingAssembly();
            // CodeBase is a file URI whose Path is still escaped, so unescaping turns %20 back
            // into a space before the directory is taken.
            UriBuilder uri = new UriBuilder(assembly.CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }

        public static bool IsLoadedFromGAC(Assembly assembly = null) {
            assembly ??= Assembly.GetCallingAssembly();
            return assembly.GlobalAssemblyCache;
        }

        public static Version GetVersion(Assembly assembly = null) {
            assembly ??= Assembly.GetCallingAssembly();
            return assembly.GetName().Version;
        }

        public static string GetVersionStr(Assembly assembly = null) {
            assembly ??= Assembly.GetCallingAssembly();
            return GetVersion(assembly).ToString(3);
        }

        public static string GetApplicationTitle(Assembly assembly = null) {
            assembly ??= Assembly.GetCallingAssembly();

            AssemblyName name = assembly.GetName();
            System.Reflection.Module manifestModule = assembly.ManifestModule;

            {
                string[] lines = new string[] {
                    manifestModule.FullyQualifiedName,
                    manifestModule.Name,
                    manifestModule.ScopeName,
                    manifestModule.Assembly.GetName().Name,
                    manifestModule.Assembly.GetName().FullName,
                    manifestModule.Assembly.FullName
                };
                int l = String.Join("\n", lines).Length;
            }

            return name.Name + " " + name.Version.ToString(3);
        }

        public static string EnsureFullPath(string path) {
            if (Path.IsPathRooted(path)) {
                return path; // Don't touch the IO operations if this is the case (speed/GPO issues).
            } else {
                // A relative path goes through GetFullPath with no assembly, so it is combined
                // with GetAssemblyDirectory's default folder and then normalized.
                return GetFullPath(path);
            }
        }

        public static string GetFullPath(string subpath, Assembly assembly = null) {
            return Path.GetFullPath(Path.Combine(GetAssemblyDirectory(assembly), subpath));
        }

        public static bool IsModuleLoaded(string file) {
            if (String.IsNullOrEmpty(file)) {
                throw new ArgumentNullException(nameof(file), "Parameter is null or empty!");
            }

            // Handle the path file given OR an assembly name
            string fullPath = EnsureFullPath(file);
            string assemblyName = Path.GetFileName(fullPath);
            List<Assembly> loaded = AppDomain.CurrentDomain.GetAssemblies().ToList();
            // A backslash marks the argument as a path; anything else is treated as an assembly
            // name.
            bool isFile = file.Contains('\\');
            if (isFile) {
                // Dynamic assemblies are skipped because reading their Location throws. The path
                // must exist on disk and match a loaded assembly's Location string exactly.
                return File.Exists(fullPath) && loaded.Exists(a => !a.IsDynamic && a.Location == fullPath);
            } else {
                // Compares the file-name part of the resolved path with each loaded assembly's
                // simple name, so "Foo" matches an assembly named Foo.
                return loaded.Exists(a => a.GetName().Name == assemblyName);
            }
        }

        public static string ReadEmbeddedResource(Assembly assembly, string resName, string resFolder = "Resources") {
            if (assembly == null) {
                throw new ArgumentNullException(nameof(assembly));
            }

            if (String.IsNullOrEmpty(resName)) {
                throw new ArgumentException("Resource name must be given.", nameof(resName));
            }

            string exeName = assembly.GetName().Name;
            // Manifest names join assembly, folder and file: assembly App, folder Resources and
            // file a.json give "App.Resources.a.json".
            string resource = $"{exeName}.{resFolder}.{resName}";

            using Stream stream = assembly.GetManifestResourceStream(resource);
            // A missing resource yields an empty string rather than an exception.
            if (stream == null) return string.Empty;

            using StreamReader reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }
    }
}
