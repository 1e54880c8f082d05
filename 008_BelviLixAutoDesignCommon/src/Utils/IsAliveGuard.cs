using BelviLix.AutoDesign.Common.Interfaces.Models;

namespace BelviLix.AutoDesign.Common.Utils
{
    /// <summary>
    /// Watches a living thing at a fixed interval from the moment it is made, and raises Deceased
    /// once, when it is found no longer alive.
    /// </summary>
    public class IsAliveGuard : IDisposable
    {
        private readonly IAlive _alive;
        private readonly Timer _timer;
        private int _deceased;

        public IsAliveGuard(IAlive alive, int intervalMilliseconds)
        {
            _alive = alive ?? throw new ArgumentNullException(nameof(alive));
            _timer = new Timer(_ => Check(), null, intervalMilliseconds, intervalMilliseconds);
        }

        public event EventHandler Deceased;

        private void Check()
        {
            if (_alive.IsAlive || Interlocked.Exchange(ref _deceased, 1) == 1)
                return;
            _timer.Dispose();
            Deceased?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose() => _timer.Dispose();
    }
}
