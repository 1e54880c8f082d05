// File helpers of the ventilation commands: the application's temp folder and the extraction of an imported product package into it.
using System.IO;
using System.IO.Compression;
using Forms = System.Windows.Forms;

namespace BelviLix.Plugins.Application.Ventilation
{
    public static class Utils
    {
        /// <summary>The application's folder in %temp%, with a trailing separator; created when missing.</summary>
        public static string GetApplicationTempPath(string applicationName)
        {
            string dir = Path.Combine(Path.GetTempPath(), applicationName) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Lets the user pick a product package (zip) and extracts it into the folder; false when cancelled or it fails.</summary>
        public static bool ExtractFile(string folder)
        {
            using (var dialog = new Forms.OpenFileDialog { Filter = "Product package (*.zip)|*.zip" })
            {
                if (dialog.ShowDialog() != Forms.DialogResult.OK)
                    return false;
                try
                {
                    using (ZipArchive archive = ZipFile.OpenRead(dialog.FileName))
                    {
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            if (string.IsNullOrEmpty(entry.Name))
                                continue;
                            string target = Path.GetFullPath(Path.Combine(folder, entry.FullName));
                            if (!target.StartsWith(Path.GetFullPath(folder)))
                                continue;
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            entry.ExtractToFile(target, true);
                        }
                    }
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
                catch (InvalidDataException)
                {
                    return false;
                }
            }
        }
    }
}
