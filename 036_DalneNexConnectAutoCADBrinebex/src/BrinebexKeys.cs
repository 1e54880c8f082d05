// The Brinebex feature and help keys, the application name and the ribbon tab, as AppSettings names them.
namespace DalneNex.Connect.AutoCAD.Brinebex
{
    /// <summary>
    /// Each value is a feature key; ButtonUtils.FeatureKeyToButtonName would turn the first into
    /// "BelviLixConnect_BrinebexMCSTInsertUnit".
    /// </summary>
    public static class FeatureKeys
    {
        public const string Brinebex_Insert_Unit = "BrinebexMCSTInsertUnit";
        public const string Brinebex_Edit_Unit = "BrinebexMCSTEditUnit";
        public const string Brinebex_View_Unit = "BrinebexMCSTViewUnit";
        public const string Brinebex_Add_UnitText = "BrinebexMCSTAddUnitText";
        public const string Brinebex_BOM = "BrinebexMCSTBom";
    }

    /// <summary>
    /// Each help key is its feature key with "Help" appended; keep the pairs in step when adding a
    /// feature.
    /// </summary>
    public static class HelpKeys
    {
        public const string Brinebex_Insert_Unit_Help = "BrinebexMCSTInsertUnitHelp";
        public const string Brinebex_Edit_Unit_Help = "BrinebexMCSTEditUnitHelp";
        public const string Brinebex_View_Unit_Help = "BrinebexMCSTViewUnitHelp";
        public const string Brinebex_Add_UnitText_Help = "BrinebexMCSTAddUnitTextHelp";
        public const string Brinebex_BOM_Help = "BrinebexMCSTBomHelp";
    }

    public static class AppNames
    {
        /// <summary>
        /// The display name of this module.
        /// </summary>
        public const string Connect_Brinebex = "BelviLix Connect Brinebex";
    }

    public static class Constants
    {
        /// <summary>
        /// The ribbon tab the module's buttons are grouped under.
        /// </summary>
        public const string TabName = "BelviLix Connect";
    }
}
