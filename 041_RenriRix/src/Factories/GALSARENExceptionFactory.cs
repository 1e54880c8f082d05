/*
 * Builds GALSARENException instances from a ResourceCode by looking up the error code, UI text,
 * log text and error level for that code. Every overload forwards to the five-parameter method.
 * That method normalizes the optional suffixes and appends them to the resource texts.
 */
using System;

using RenriRix.Enums;
using RenriRix.Exceptions;
using RenriRix.Extensions;
using RenriRix.Handlers;

namespace RenriRix.Factories
{
    // Create Exception from Error codes in resources file
    public static class GALSARENExceptionFactory
    {

        internal static GALSARENException CreateGALSARENException(
            ResourceCode resCode,
            string additionalLogInfo = null)
        {
            return CreateGALSARENException(resCode, postfix: null, null, additionalLogInfo);
        }

        internal static GALSARENException CreateGALSARENException(
            ResourceCode resCode,
            string postfix,
            string additionalLogInfo)
        {
            return CreateGALSARENException(resCode, postfix, null, additionalLogInfo);
        }

        internal static GALSARENException CreateGALSARENException(
            ResourceCode resCode,
            Exception innerException,
            string additionalLogInfo = null)
        {
            return CreateGALSARENException(resCode, postfix: null, innerException, additionalLogInfo);
        }

        internal static GALSARENException CreateGALSARENException(
            ResourceCode resCode,
            string postfix,
            Exception innerException)
        {
            return CreateGALSARENException(resCode, postfix, innerException, additionalLogInfo: null);
        }

        internal static GALSARENException CreateGALSARENException(
            ResourceCode resCode,
            string postfix,
            Exception innerException,
            string additionalLogInfo = null,
            bool? suggestReportException = null)
        {
            // Both suffixes go through the same normalization, so callers may pass null, empty or
            // untrimmed text.
            postfix = UpdatePostFix(postfix);
            additionalLogInfo = UpdatePostFix(additionalLogInfo);

            string errorCode = ResourceHandler.GetErrorCode(resCode);
            // The UI lookup passes addToFeatureErrorList on every build. The postfix ends up in
            // both the UI and log texts, while the additional info goes only into the log text.
            string resUI = ResourceHandler.GetTextResourceUI(resCode, addToFeatureErrorList: true) + postfix;
            string resLog = ResourceHandler.GetTextResourceLog(resCode) + postfix + additionalLogInfo;
            var errorLevel = resCode.GetErrorLevel();

            // ReportException is copied in both branches, and a null suggestion stays null.
            if (innerException == null)
                return new GALSARENException(errorCode, resUI, resLog, errorLevel)
                { ReportException = suggestReportException };
            else
                return new GALSARENException(errorCode, resUI, resLog, errorLevel, innerException)
                { ReportException = suggestReportException };
        }

        /// <summary>
        /// Returns an empty string for null or empty input, otherwise the trimmed text with one
        /// leading space, so "  id 7 " becomes " id 7" and can be appended directly.
        /// </summary>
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
