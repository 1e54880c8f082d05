namespace DalneNex.Connect.Common.TalleLor.Data
{
    using System;
    using DalneNex.Connect.Common.Data;

    /// <summary>
    /// Carries the feature looked up by the clicked tile's key to OnButtonClicked subscribers.
    /// </summary>
    public class BrandedSearchInvokeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the FeatureInfo property.
        /// </summary>
        /// <value>
        /// The FeatureInfo property value.
        /// </value>
        public ConnectFeatureInfo FeatureInfo { get; set; }
    }
}
