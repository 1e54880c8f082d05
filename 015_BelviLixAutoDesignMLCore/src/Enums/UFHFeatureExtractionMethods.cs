namespace BelviLix.AutoDesign.ML.Core.Enums
{
    /// <summary>
    /// Methods of feature extraction
    /// </summary>
    public enum UFHFeatureExtractionMethods
    {
        /// <summary>
        /// Hand picked
        /// </summary>
        HandPickedFeature,
    }
}
