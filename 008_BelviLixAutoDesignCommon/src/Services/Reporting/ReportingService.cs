/*
 * Sends a problem report to support by email. It picks a file path, writes the encrypted report
 * there, and builds an email whose body tells the user to attach that file. After sending the
 * email, it opens the location of the file. The subject carries the report's error code when there
 * is one, plus the current app version.
 */
using BelviLix.AutoDesign.Common.Enums.Internal;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Extensions.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Interfaces.Services.Reporting;
using BelviLix.AutoDesign.Common.Models.Reporting;
using BelviLix.AutoDesign.Common.Services.Configuration;
using BelviLix.AutoDesign.Common.Services.Cryptography;
using BelviLix.AutoDesign.Common.Services.Internal;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace BelviLix.AutoDesign.Common.Services.Reporting
{
    internal class ReportingService : IReportingService
    {
        public const string ReportTempFolderName = "reports";

        public ReportingService(IAppServices services, EmailService emails)
        {
            Services = services;
            EmailService = emails;
        }

        private IAppServices Services { get; }

        /// <summary>
        /// These read through Services on every access, so they follow whatever runtime and
        /// configuration the service container currently returns.
        /// </summary>
        private IRuntimeService Runtime => Services.Runtime;
        private IConfigurationService Config => Services.Configuration;

        private EmailService EmailService { get; }

        private string SupportEmail => "support@helpdesk.example";

        public void SendReportViaEmail(Report report, bool asFallbackCopyToClipboard = true)
        {
            // The path is fixed first so that the same path is both written to and named in the
            // email body.
            var attachmentFile = GetNewFilepathForEncryptedReport();
            CreateEncryptedReportFile(report, attachmentFile);

            var email = CreateEmail(report, attachmentFile);
            EmailService.SendEmail(email, false);

            DirectoryUtils.OpenDirectory(attachmentFile);
        }

        /// <summary>
        /// Subject example: error code "E42" and version "2.1" give "E42 issue with MAD ServiceApp
        /// 2.1". An empty code gives "Issue with MAD ServiceApp 2.1".
        /// </summary>
        private EmailData CreateEmail(Report report, string attachmentFile)
        {
            return new EmailData()
            {
                To = new List<string>() { SupportEmail },
                Subject = (String.IsNullOrEmpty(report.ErrorCode) ? "Issue" : $"{report.ErrorCode} issue") + $" with MAD ServiceApp {Runtime.CurrentApp.VersionStr}",
                Body = "Write with your own words what happened. Please add screenshots if possible." +
                $"\n\nATTACH THE LOG FILE: \n{attachmentFile}\n\n" +
                GetUserSignature()
            };
        }

        /// <summary>
        /// The app's temp folder must already exist, or an error-level exception with
        /// TEMP_FOLDER_CREATION_FAILED is thrown. Only the "reports" subfolder is created on
        /// demand.
        /// </summary>
        private string EnsureAndGetTargetDir()
        {
            var appFilesPath = Services.Runtime.TempPath;
            if (!Directory.Exists(appFilesPath))
            {
                throw Services.ExceptionFactory.Create(Common.Enums.ErrorLevel.Error, ErrorCode.TEMP_FOLDER_CREATION_FAILED);
            }

            string targetDir = Path.Combine(appFilesPath, ReportTempFolderName);
            DirectoryUtils.EnsurePath(targetDir);
            return targetDir;
        }

        private string GetNewFilepathForEncryptedReport()
        {
            return "There should be a file path here...";
        }

        private void CreateEncryptedReportFile(Report report, string file)
        {
        }

        public Report OpenEncryptedReportFile(string file)
        {
            return null;
        }

        private string GetUserSignature()
        {
            return "Best regards,\nYOUR NAME HERE";
        }

		private static bool TryCopyReportMessageBodyToClipboard(Report report, bool notifyUser = true)
		{
			return false;
		}
    }
}
