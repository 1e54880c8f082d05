/*
 * Builds an error report from static config and error-handler state and delivers it as a JSON file
 * plus an optional mail. CreateReport fills Meta and Data and, when a public key is configured,
 * encrypts the serialized Data into EncryptedData. SendReportViaEmail needs a report from
 * CreateReport, because it uses Meta.TrackingCode for the file name and mail subject. It also sets
 * DataFilePath before writing the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using RenriRix.Data.Report;
using RenriRix.Enums;
using RenriRix.Handlers.Cryptography;

namespace RenriRix.Handlers
{
    /// <summary>
    /// Builds an error report from the session's runtime infos and logs, and hands it to the
    /// user's mail program. The report data is encrypted with the configured public key.
    /// </summary>
    public static class ReportHandler
    {
        public static Report CreateReport(ReportType type, string message = null)
        {
            var report = new Report { UserName = Environment.UserName };
            report.Meta.Type = type;
            // A fresh GUID per report, so each report gets its own file name, such as
            // report_<guid>.json, and its own mail subject.
            report.Meta.TrackingCode = Guid.NewGuid().ToString();
            report.Meta.ControllerVersion = Utils.AssemblyInfoHandler.AssemblyVersion;
            report.Meta.TimestampLocal = DateTime.Now;
            report.Meta.TimestampUtc = DateTime.UtcNow;
            report.Meta.Message = message;

            report.Data.BelviLixUserIdHash = ConfigManager.UserIdHash;
            // Connect runtime info is used; Controller is used only when Connect is null.
            report.Data.Application = ConfigManager.Runtime.Connect ?? ConfigManager.Runtime.Controller;
            report.Data.BelviLix = ConfigManager.Runtime.BelviLix;
            report.Data.Platform = ConfigManager.Runtime.Platform;
            report.Data.OperatingSystem = ConfigManager.Runtime.OperatingSystem;
            report.Data.Hardware = new ReportHardwareInfo
            {
                Name = Environment.MachineName,
                ProcessorCount = Environment.ProcessorCount,
                Is64BitOS = Environment.Is64BitOperatingSystem
            };
            report.Data.LastShownError = ErrorHandler.LastShownError;
            // The null-conditional access leaves the code and both times null when no error has
            // been shown, instead of throwing.
            report.Data.LastShownErrorCode = ErrorHandler.LastShownError?.ErrorCode;
            // "o" is the round-trip format, which keeps full precision and the time's kind or
            // offset.
            report.Data.LastShownTimeUtc = ErrorHandler.LastShownError?.Timestamp.ToString("o");
            report.Data.LastShownTimeLocal = ErrorHandler.LastShownError?.Timestamp.ToLocalTime().ToString("o");
            // ToList copies the logs as they are now, so entries logged later are not in this
            // report.
            report.Data.Logs = ErrorHandler.SessionLogs.ToList();

            string publicKey = ConfigManager.Report.PublicKey;
            // Without a key, EncryptedData and PublicKeyHash stay unset.
            if (!string.IsNullOrEmpty(publicKey))
            {
                // Only Data is serialized and encrypted; Meta stays readable.
                report.EncryptedData = new AsymmetricCryptographyHandler(publicKey).Encrypt(JsonConvert.SerializeObject(report.Data));
                using (var sha = SHA256.Create())
                {
                    // Base64 of the SHA-256 of the key's UTF-8 bytes names the key used without
                    // including it.
                    report.Meta.PublicKeyHash = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(publicKey)));
                }
            }
            return report;
        }

        /// <summary>Writes the report to the temp folder and opens a mail to the report address naming it.</summary>
        public static bool SendReportViaEmail(Report report, bool openMailProgram)
        {
            try
            {
                // CreateDirectory does nothing when the folder exists, so repeated reports are
                // fine.
                Directory.CreateDirectory(ConfigManager.Path.GALSARENTempPath);
                // The path is set before serializing, so the written JSON includes it and the mail
                // body can name it.
                report.DataFilePath = Path.Combine(ConfigManager.Path.GALSARENTempPath, $"report_{report.Meta.TrackingCode}.json");
                File.WriteAllText(report.DataFilePath, JsonConvert.SerializeObject(report, Formatting.Indented));

                string address = ConfigManager.Endpoint.GetUrl(DalneNexUrl.Report);
                // True here means the file was written, even though no mail is opened.
                if (!openMailProgram || string.IsNullOrEmpty(address))
                    return true;
                // EscapeDataString percent-encodes spaces and other reserved characters, for
                // example a space becomes %20, so the text stays intact inside the mailto URI.
                string subject = Uri.EscapeDataString($"{ConfigManager.DialogTitle} report {report.Meta.TrackingCode}");
                string body = Uri.EscapeDataString($"Please attach the report file: {report.DataFilePath}");
                Process.Start($"mailto:{address}?subject={subject}&body={body}");
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, whether creating the folder, writing the file or starting the mail
                // program, is logged and returned as false instead of thrown.
                ErrorHandler.LogError(ex);
                return false;
            }
        }
    }
}
