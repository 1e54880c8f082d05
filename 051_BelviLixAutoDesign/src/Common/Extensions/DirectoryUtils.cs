/*
 * Resolves and creates folders on disk: it finds an assembly's folder, builds a directory chain
 * one level at a time, prepares a named folder under the temp path, and trims a file path down to
 * its folder. GetTemp and TryEnsurePath both go through EnsurePath. EnsurePath throws on empty
 * input or a missing drive root. TryEnsurePath turns any such exception into false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace BelviLix.AutoDesign.Common.Extensions
{
    public static class DirectoryUtils
    {
        public static string GetAssemblyDirectory(Assembly assembly = null)
        {
            // With no assembly given, the assembly that called this method is used, so a call from
            // another assembly resolves that assembly's folder.
            assembly = assembly ?? Assembly.GetCallingAssembly();
            // CodeBase is a file URI whose path is percent-escaped, so it is unescaped before the
            // folder is taken; for example, a space stored as %20 becomes a space again.
            UriBuilder uri = new UriBuilder(assembly.CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }

        public static bool TryEnsurePath(string dir)
        {
            try
            {
                EnsurePath(dir);
                // Reports whether the folder really exists after the creation attempt.
                return Directory.Exists(dir);
            }
            catch (Exception)
            {
                // Null or empty input, a missing root, and IO or permission errors all end here as
                // false.
                return false;
            }
        }

        public static void EnsurePath(this string dir)
        {
            if (string.IsNullOrEmpty(dir))
            {
                throw new ArgumentNullException(nameof(dir));
            }

            // Transform to full path.
            dir = Path.GetFullPath(dir);

            // Find the root.
            var root = Path.GetPathRoot(dir);

            if (!Directory.Exists(root))
            {
                throw new DirectoryNotFoundException("Root '" + root + "' to the log file doesn't exist.");
            }

            // Parse everything after the root, i.e. "C:\" and split by backslash.
            string[] subs = dir.Substring(dir.IndexOf(root) + root.Length).Split('\\');

            // Loop through each directory and check that it exists.
            var currentPath = root;
            // For example, C:\a\b gives root C:\ and the parts a and b, so C:\a and then C:\a\b
            // are checked and created if absent; folders that already exist are left alone.
            foreach (var sub in subs)
            {
                currentPath = Path.Combine(currentPath, sub);
                if (!Directory.Exists(currentPath))
                {
                    Directory.CreateDirectory(currentPath);
                }
            }
        }

        /// <summary>
        /// Returns the named folder under the current user's temp path, creating it first; a null
        /// or empty name throws.
        /// </summary>
        public static string GetTemp(string tempFolderName)
        {
            if (string.IsNullOrEmpty(tempFolderName))
            {
                throw new ArgumentNullException(nameof(tempFolderName));
            }

            string folder = Path.Combine(Path.GetTempPath(), tempFolderName);

            EnsurePath(folder);

            return folder;
        }

        public static string GetDirectory(this string file, bool includeBackslash = true)
        {
            // The cut position comes from the last separator in the full path and is applied to
            // the string as given; for example, C:\x\f.txt gives C:\x\ when includeBackslash is
            // true and C:\x when it is false.
            return file.Substring(0, Path.GetFullPath(file).LastIndexOf(Path.DirectorySeparatorChar) + (includeBackslash ? 1 : 0));
        }

        public static void OpenDirectory(string path)
        {
            // Passes the full path of path's parent to Process.Start, so the folder that holds a
            // file is opened, not the file itself.
            Process.Start(Path.GetFullPath(Path.GetDirectoryName(path)));
        }
    }
}
