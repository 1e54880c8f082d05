using System;
using System.IO;

namespace BelviLix.Plugins.Services
{
    /// <summary>The Q-model (geometry model) of a product, as a file the add-on reads.</summary>
    public static class QbaseHandler
    {
        /// <summary>
        /// Writes the product's database stream, which holds the product's Q-model record, to a
        /// temporary .qmd file and returns its path; null when there is no stream.
        /// </summary>
        public static string GetQmodel(MemoryStream qpdStream, uint classId, string productId)
        {
            if (qpdStream == null || qpdStream.Length == 0)
                return null;
            var path = Path.Combine(Path.GetTempPath(), productId + "_" + classId + "_" + Guid.NewGuid().ToString("N") + ".qmd");
            File.WriteAllBytes(path, qpdStream.ToArray());
            return path;
        }
    }
}
