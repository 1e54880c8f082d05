using System.Drawing;
using RenriRix.Data;

namespace DalneNex.Connect.Common.Views
{
    /// <summary>A ribbon button of a feature; its enabled and visible state follow the feature info.</summary>
    public class Button
    {
        private string buttonName;

        /// <summary>The ribbon item name; the feature key's button name unless a module sets it.</summary>
        public string ButtonName { get => buttonName ?? ButtonUtils.FeatureKeyToButtonName(FeatureKey); set => buttonName = value; }

        public string ButtonText { get; set; }

        public string FeatureKey { get; set; }

        public string FeatureGroupKey { get; set; }

        public string FeatureStackKey { get; set; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }

        public string ClassName { get; set; }

        public Image Image { get; set; }

        public Image LargeImage { get; set; }

        public Image ToolTipImage { get; set; }

        public ButtonHelp Help { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsVisible { get; set; }

        public bool UseBelviLixDialogs { get; set; }

        public virtual ZenbeRixionInfo ConnInfo => null;
    }
}
