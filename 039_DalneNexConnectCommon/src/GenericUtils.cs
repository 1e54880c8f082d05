using System;
using System.IO;
using System.Reflection;
using RenriRix.Data;

namespace DalneNex.Connect.Common
{
    public static class GenericUtils
    {
        /// <summary>The assembly's version as major.minor.build.</summary>
        public static string GetVersionNumber(Assembly assembly)
        {
            return assembly.GetName().Version.ToString(3);
        }

        /// <summary>Writes the product's database stream to a temporary .qpd file and returns its path, or null when the product has none.</summary>
        public static string SaveDatabaseFile(ProductData productData)
        {
            var stream = productData?.QpdStream;
            if (stream == null)
                return null;
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qpd");
            using (var file = File.Create(path))
            {
                stream.Position = 0;
                stream.CopyTo(file);
            }
            return path;
        }

        public static void DeleteTempFile(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception e)
            {
                ErrorUtils.LogMessage("Temp file " + path + " not deleted: " + e.Message, Enums.ConnectErrorLevel.Warning);
            }
        }
    }
}
