namespace UnderfloorHeating.Common.Models
{
    /// <summary>
    /// How the router picks routes; the optimize modes compare candidates by total length.
    /// </summary>
    public enum RouterSetting
    {
        /// <summary>
        /// In OptimizeSerial mode, multiple routes are calculated signal threaded, ranked by their summary length and the best one is chosen.
        /// </summary>
        OptimizeSerial,

        /// <summary>
        /// In OptimizeParallel mode, multiple routes are calculated muti threaded, ranked by their summary length and the best one is chosen.
        /// </summary>
        OptimizeParallel,

        /// <summary>
        /// Create a single route without the parallel and single threaded calculations.
        /// </summary>
        SingleRoute,

        /// <summary>
        /// Use machine learning support to assist path finder in the routing process.
        /// </summary>
        WholeRouteML,

        Advanced,

        BranchAndBoundRouter,

        FullSolutionSpaceRoutingWithUnifiedRouter,

        RibkaStandardRouter,

        Thesis_2021_06_Pattern,

        TopUnderfloorHeating,
    }
}
