namespace DalneNex.Connect.Common.Enums
{
    /// <summary>Codes that tell which step of the Connect code failed, written to the log with the message.</summary>
    public enum ConnectErrorCode
    {
        None = 0,
        InitializeFail,
        InitializeUIFail,
        FailedToInitializeModule,
        ModuleLoadFailed,
        ModuleStartupFailed,
        CommandStartup,
        BelviLixNotLoaded,
        BelviLixApiVersionNotAvailable,
        BelviLixDialogImplementation,
        Compatibility_BelviLixNotLoaded,
        DatasetGetStreamFail,
        PreOperation_Canceled,
        PreOperation_Failed,
        Operation_Canceled,
        Operation_Failed,
        PostOperation_Canceled,
        PostOperation_Failed,
        ProductCannotBeInserted
    }

    public enum ConnectErrorLevel
    {
        Debug,
        Information,
        Warning,
        Error
    }

    /// <summary>The steps of a feature run, reported in order through FeatureInvokeEventArgs.</summary>
    public enum FeatureStep
    {
        Start,
        PreOperation,
        Operation,
        PostOperation
    }

    public enum FeatureStatus
    {
        Success,
        Error
    }

    public enum PluginPlatform
    {
        AutoCAD
    }

    public enum RibbonLoadingState
    {
        NotStarted,
        LoadStarted,
        Done
    }
}
