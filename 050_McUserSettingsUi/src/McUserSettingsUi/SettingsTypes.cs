// The user-interface style and the paths of the user settings, as SettingsParams holds them.
namespace McUserSettingsUi
{
    public enum RibbonStyle
    {
    }

    public class CPaths
    {
    }
}
