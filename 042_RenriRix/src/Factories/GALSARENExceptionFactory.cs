/*
 * Builds GALSARENException objects from a ResourceCode. The error code, the user text and the log
 * text come from ResourceHandler, and the error level comes from the code's extension method. A
 * postfix is appended to both messages, while the additional log info goes only into the log
 * message. The four shorter overloads pass null for the parts they omit to the full method, and
 * none of them pass suggestReportException, so their ReportException is always null.
 */
using System;
using RenriRix.Exceptions;
using RenriRix.Handlers;
using RenriRix.Extensions;
using RenriRix.Enums;

namespace RenriRix.Factories
{
    public static class GALSARENExceptionFactory
    {
        internal static GALSARENException CreateGALSARENException(ResourceCode resCode, string additionalLogInfo = null)
            => CreateGALSARENException(resCode, null, null, additionalLogInfo);

        internal static GALSARENException CreateGALSARENException(ResourceCode resCode, string postfix, string additionalLogInfo)
            => CreateGALSARENException(resCode, postfix, null, additionalLogInfo);

        internal static GALSARENException CreateGALSARENException(ResourceCode resCode, Exception innerException, string additionalLogInfo = null)
            => CreateGALSARENException(resCode, null, innerException, additionalLogInfo);

        internal static GALSARENException CreateGALSARENException(ResourceCode resCode, string postfix, Exception innerException)
            => CreateGALSARENException(resCode, postfix, innerException, null);

        internal static GALSARENException CreateGALSARENException(ResourceCode resCode, string postfix, Exception innerException, string additionalLogInfo = null, bool? suggestReportException = null)
        {
            // Normalises both suffixes: null or "" becomes "", and anything else is trimmed and
            // prefixed with one space, so "  file.txt " becomes " file.txt" and whitespace-only
            // text becomes " ".
            postfix = UpdatePostFix(postfix);
            additionalLogInfo = UpdatePostFix(additionalLogInfo);

            var errorCode = ResourceHandler.GetErrorCode(resCode);
            var errorMessageForUser = ResourceHandler.GetTextResourceUI(resCode, true) + postfix;
            // The log text carries the postfix first and then the additional info, e.g. base + "
            // file.txt" + " retry 2".
            var errorMessageForLog = ResourceHandler.GetTextResourceLog(resCode) + postfix + additionalLogInfo;

            var errorLevel = resCode.GetErrorLevel();
            
            // The inner exception goes through a separate constructor only when one was given.
            if (innerException != null)
                return new GALSARENException(errorCode, errorMessageForUser, errorMessageForLog, errorLevel, innerException) { ReportException = suggestReportException };

            return new GALSARENException(errorCode, errorMessageForUser, errorMessageForLog, errorLevel) { ReportException = suggestReportException };
        }

        private static string UpdatePostFix(string postfix)
        {
            if (string.IsNullOrEmpty(postfix))
                postfix = string.Empty;
            else
                postfix = " " + postfix.Trim();
            return postfix;
        }
    }
}
