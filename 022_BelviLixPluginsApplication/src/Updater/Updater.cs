// The plug-in updater: a platform's updater tells how many updates are available.
namespace BelviLix.Plugins.Updater
{
    public abstract class Updater
    {
        /// <summary>The number of updates available; showDialog lets the updater ask the user.</summary>
        public abstract int Check(bool showDialog);
    }
}
