/*
 * Opens user guide PDFs with the shell, either from a local install folder or after downloading
 * them from a URL. Both routes build their folders from Customer and ApplicationName of
 * CustomerData.CustomerSpecificData, so CreateCustomerData must run first. OpenHelp is the shared
 * last step and throws FileNotFoundException when the resolved path is absent.
 */
using BelviLix.Plugins.Extensions;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
namespace BelviLix.Plugins.Models
{
    public static class HelpManager
    {
        [Obsolete("Use and open online help files rather than local files in setup.")]
        public static void Open(string fileName)
        {
            try
            {
                // Passes false, so the exact path is used and no close match is searched; a
                // missing file surfaces as the FileNotFoundException handled below.
                OpenHelp(GetHelpFile(fileName, false));
            }
            catch (FileNotFoundException ex)
            {
                throw new Exception("User guide could not be located.", ex);
            }
            catch (Exception ex)
            {
                throw new Exception($"Could not open the {CustomerData.CustomerSpecificData.ApplicationName} user guide.", ex);
            }
        }

        public static void OpenFromUrl(string url, string localFileName = "UserGuide.pdf")
        {
            OpenHelp(DownloadHelpFile(url, localFileName));
        }

        private static void OpenHelp(string filePath)
        {
            if (File.Exists(filePath))
            {
                // Process.Start on a document path opens it with the program associated with its
                // file type.
                Process.Start(filePath);
            }
            else
            {
                throw new FileNotFoundException($"The file {filePath} doesn't exist.");
            }
        }
        private static string GetHelpFile(string helpFileName, bool allowCloseMatches = false)
        {
            var helpFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                CustomerData.CustomerSpecificData.Customer,
                CustomerData.CustomerSpecificData.ApplicationName);
            // Joined by plain concatenation, so helpFileName needs a leading separator, for
            // example \UserGuide.pdf.
            var filePath = helpFolder + helpFileName;

            if (!allowCloseMatches)
            {
                return filePath;
            }

            if (File.Exists(filePath))
            {
                // "exact" match
                return filePath;
            }

            // The fallback takes the first .pdf whose full path contains "guide" or "help",
            // ignoring case, in the order GetFiles returns them; folder names in the path count
            // too.
            var closeMatch = Directory.GetFiles(helpFolder)
            .ToList()
            .FirstOrDefault(item => item.ToLower().EndsWith(".pdf") && (item.ToLower().Contains("guide") || item.ToLower().Contains("help")));

            if (!string.IsNullOrEmpty(closeMatch))
            {
                filePath = closeMatch;
            }

            return filePath;
        }

        // Downloads the help file into the application's temporary folder and returns its local path.
        private static string DownloadHelpFile(string url, string helpFileName)
        {
            var downloadFolder = Path.Combine(Path.GetTempPath(),
                CustomerData.CustomerSpecificData.Customer,
                CustomerData.CustomerSpecificData.ApplicationName);

            if (!Directory.Exists(downloadFolder))
            {
                // Create directory for files.
                Directory.CreateDirectory(downloadFolder);
            }

            var downloadFilepath = Path.Combine(downloadFolder, helpFileName);

            // DownloadFile blocks until done, overwrites any existing file with that name, and
            // lets network errors propagate to the caller of OpenFromUrl.
            using (WebClient myWebClient = new WebClient())
            {
                // Download the Web resource and save it.
                myWebClient.DownloadFile(url, downloadFilepath);
                return downloadFilepath;
            }
        }
    }
}
