/*
 * Loads the geometry model of a shunt as a memory stream, trying sources in a fixed order: the
 * QModel bytes, then the base64 text, then a .qmd file on disk. On disk it first looks for .qmd
 * files below the running assembly's folder. It falls back to the configured temp folder only when
 * none exist there.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BelviLix.Plugins.Models.Shunt;

namespace BelviLix.Plugins.Models.Extensions
{
    /// <summary>
    /// Extension class for shunt.
    /// </summary>
    public static class ShuntExtensions
    {
        /// <summary>
        /// Gets the modelstream.
        /// </summary>
        public static MemoryStream GetModelStream(this Shunt.Shunt shunt)
        {
            if (shunt.QModel != null)
            {
                return new MemoryStream(shunt.QModel);
            }

            if (!string.IsNullOrEmpty(shunt.GeometryModelBase64Encoded))
            {
                return new MemoryStream(Convert.FromBase64String(shunt.GeometryModelBase64Encoded));
            }

            bool geometryModelFilesAreRemote = true;
            string modelFilePath = string.Empty;
            DirectoryInfo directoryInfo = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            // Recursive search. If any .qmd file exists here, the temp folder is skipped even when
            // none of those files matches the shunt's ID, and the method then throws.
            FileInfo[] availableModelFiles = directoryInfo.GetFiles("*.qmd", SearchOption.AllDirectories);

            // If no geom files in the local plugin structure, check the temp folder where the geoms are installed on update.
            if (!availableModelFiles.Any() && !string.IsNullOrEmpty(CustomerData.CustomerSpecificData.AppTempPath))
            {
                // Also indicate that we are using files that are locally stored.
                geometryModelFilesAreRemote = false;
                DirectoryInfo tempGeomDirInfo = new DirectoryInfo(CustomerData.CustomerSpecificData.AppTempPath);
                // Matches files that start with the ID, with any extension; more than one hit
                // throws.
                availableModelFiles = tempGeomDirInfo.GetFiles(shunt.GeometryModelID + "*");
                if (availableModelFiles.Length > 1)
                {
                    throw new Exception("Ambiguous geometry model information.");
                }
            }

            foreach (FileInfo fi in availableModelFiles)
            {
                // A file from the temp folder is used directly. Local files must be named ID +
                // ".qmd", ignoring case.
                if (!geometryModelFilesAreRemote ||
                    (fi.Name.Equals(shunt.GeometryModelID + ".qmd", StringComparison.CurrentCultureIgnoreCase) &&
                     fi.Name.ToUpper().Contains(shunt.GeometryModelID.ToUpper())))
                {
                    modelFilePath = fi.FullName;
                    break;
                }
            }

            if (string.IsNullOrEmpty(modelFilePath))
            {
                throw new Exception("No geometry model data.");
            }

            byte[] data;
            // The whole file is copied into memory so the file handle is released before
            // returning.
            using (FileStream fileStream = new FileStream(modelFilePath, FileMode.Open, FileAccess.Read))
            {
                data = new byte[fileStream.Length];
                fileStream.Read(data, 0, (int)fileStream.Length);
            }

            return new MemoryStream(data);
        }
    }
}
