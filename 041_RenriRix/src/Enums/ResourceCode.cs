/*
 * The number of each code groups it by level in hundreds: 1xx info, 2xx warning, 3xx error and 4xx
 * fatal. The level itself is read from the name's prefix, not from the number, so the two must
 * agree. The name is also the Resources.resx key, with "<name>_Log" for the log text. For example,
 * WarningNoInternet gives the code "W201" and the text key "WarningNoInternet".
 */
namespace RenriRix.Enums
{
    /// <summary>
    /// Codes of the texts in Resources.resx. The name prefix (Info, Warning, Error, Fatal) gives
    /// the level, the number gives the error code shown and logged (see EnumExtensions).
    /// </summary>
    public enum ResourceCode
    {
        InfoDefault = 100,
        InfoOpenDefaultBrowser = 101,
        InfoOnBrowserConsole = 102,
        InfoSendReportAfterError = 103,
        InfoAskSendReportNow = 104,

        WarningDefault = 200,
        WarningNoInternet = 201,
        WarningOnBrowserConsole = 202,
        WarningPageLoadFailed = 203,
        WarningUrlMaxLengthExceeded = 204,
        WarningFailedToOpenDefaultWebBrowser = 205,
        WarningConfigLoadFailed = 206,

        ErrorDefault = 300,
        ErrorSomethingWentWrong = 301,
        ErrorOnBrowserConsole = 302,
        ErrorCompleteConnectionInfoFailed = 303,
        /// <summary>
        /// Values are explicit, so reordering members keeps the codes stable. A new member needs a
        /// number no other member has: with a duplicate, ToString may return the other name, and
        /// the prefix, code and text would then all come from it.
        /// </summary>
        ErrorQpdReferencesMissing = 310,
        ErrorRfaReferencesMissing = 311,
        ErrorMissingProductData = 312,
        ErrorQpdDownloadFailed = 313,
        ErrorQpdDownloadFailedTimeout = 314,
        ErrorQpdDownloadFailedMissingData = 315,
        ErrorQpdDownloadFailedNetworkError = 316,
        ErrorQpdDownloadFailedProxyError = 317,
        ErrorDownloadsExhausted = 318,
        ErrorZipUnzipFailed = 319,
        ErrorApplySelectionToolModifications = 320,
        ErrorFinalizeDataFailed = 321,
        ErrorCreateSizeDatabaseFailed = 322,
        ErrorCreateFamilyDatabaseFailed = 323,
        ErrorGetProductMetaData = 324,
        ErrorMetaDataHandling = 325,

        FatalDefault = 400
    }
}
