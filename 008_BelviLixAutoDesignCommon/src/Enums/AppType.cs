namespace BelviLix.AutoDesign.Common.Enums
{
    /// <summary>
    /// Kind of application that runs the Common services (current, design or platform app).
    /// </summary>
    public enum AppType
    {
        Unknown,
        MADAPI,
        MADDesktop,
        MLTraining,
        MCREV,
        MCACA,
        GMEP,
        ACAD,
        Revit,
        WebAPI,
        UnitTest,
        TestApp,

        // Names other parts use for the same kinds.
        AutomaticDesign = MADDesktop,
        ML_BelviLixRadiatorConnectionScore = MLTraining
    }
}
