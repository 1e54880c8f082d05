/*
 * Enumerations shared across the controller: message severity and display, content kinds, the
 * insert lifecycle, configuration endpoint keys, feature results and settings keys. Most members
 * take implicit values from 0 in declaration order. Inserting a member in the middle therefore
 * renumbers the members after it wherever the number is stored or compared. ErrorLevel alone fixes
 * its numbers explicitly. Both namespace blocks compile into the same namespace.
 */
namespace RenriRix.Enums
{
    /// <summary>Severity of a logged or shown message; the order matters (INFO lowest, FATAL highest).</summary>
    public enum ErrorLevel
    {
        /// <summary>
        /// EnumExtensions.GetDefaultResourceCode maps each level to its *Default resource code. Any
        /// other value falls to InfoDefault.
        /// </summary>
        INFO = 0,
        WARNING = 1,
        ERROR = 2,
        FATAL = 3
    }

    /// <summary>How a message reaches the user.</summary>
    public enum MessageViewMethod
    {
        None,
        DefaultForLevel,
        PreferInfoBar,
        ForceInfoBar,
        PreferDialog,
        ForceDialog
    }

    /// <summary>Kind of content downloaded from the cloud for a product.</summary>
    public enum ContentType
    {
        /// <summary>
        /// Unknown is 0, so an unset ContentType reads as Unknown.
        /// </summary>
        Unknown,
        QPD,
        MRV,
        RFA,
        ZIP
    }

    public enum FeatureMode
    {
        Normal,
        Beta,
        Hidden
    }

    /// <summary>
    /// NotStarted is 0, so an unset state reads as not started. InsertStateChangeEventArgs carries
    /// the transitions between these states.
    /// </summary>
    public enum InsertState
    {
        NotStarted,
        InsertStarted,
        InsertFinished,
        InsertCancelled,
        InsertFailed,
        InsertServicesMissing
    }

    public enum InsertType
    {
        Unknown,
        QpdFamily,
        QpdFamilyWithLod,
        QpdVariant,
        QpdVariantWithLod,
        RfaToProject
    }

    public enum BelviLixApiResultType
    {
        Unknown,
        Success,
        UserCanceled,
        UnexpectedError
    }

    public enum ReportType
    {
        Issue,
        Feedback
    }

    /// <summary>Application kinds named in reports and metrics.</summary>
    public enum AppType
    {
        Unknown,
        GALSARENAutoCAD,
        BelviLixAutoCAD,
        BelviLixRevit,
        Autocad,
        AutoCAD,
        Revit,
        Bricscad
    }

    public enum ClosingActionType
    {
        HIDE,
        KEEPOPEN,
        CLOSE
    }

    public enum AppView
    {
        WebBrowser,
        Settings,
        MultiInsert,
        TalleLorHelp
    }

    /// <summary>Keys of the endpoints listed in the cloud configuration.</summary>
    public enum DalneNexUrl
    {
        /// <summary>
        /// MetricsHandler reads the Telemetry key. When the configuration has no URL for it, no
        /// metric is sent.
        /// </summary>
        DalneNexSearch,
        DalneNexHelp,
        DalneNexSettingsHelp,
        DalneNexMultiInsertHelp,
        TalleLorHelp,
        QpdApi,
        Telemetry,
        Report
    }

    public enum FunctionEndStatus
    {
        /// <summary>
        /// This is the starting value of ControllerFeatureHandler.Status, and it is sent unchanged
        /// if the caller never sets a result.
        /// </summary>
        NotSet,
        Success,
        PartialSuccess,
        NoSuccess,
        Failed
    }

    public enum CustomCommand
    {
        Unknown,
        CopyURL,
        NavigateToUrlFromClipboard,
        CopyEODLLVersion,
        CopyEODLLDirectoryPath,
        CopyRunDirectoryPath,
        CopyTempDirectoryPath
    }

    public enum SettingsSubView
    {
        Proxy
    }

    public enum ConfigLoadStatus
    {
        NotLoaded,
        Online,
        Offline
    }

    public enum ProductPackageType
    {
        /// <summary>
        /// None is 0, so a ProductPackageInfo read from JSON without "Type" has None.
        /// </summary>
        None,
        BatchAdd,
        Package
    }
}

namespace RenriRix.Enums
{
    /// <summary>The user settings kept by SettingsManager.</summary>
    public enum Setting
    {
        /// <summary>
        /// SettingsManager reads the JSON key named by ToString, here "RecentlyUsedCommands".
        /// Renaming the member changes the key that is read.
        /// </summary>
        RecentlyUsedCommands
    }
}
