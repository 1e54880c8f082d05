using System;

namespace DalneNex.Connect.Common.Commands
{
    /// <summary>Links to the reload button of the module that owns it: show or hide it, and ask whether it is usable.</summary>
    public static class ReloadCommandLogic
    {
        public static Action<bool> ToggleReloadButton { get; set; }

        public static Func<bool> IsReloadEnabledAndVisible { get; set; }
    }
}
