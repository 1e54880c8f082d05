// Stand-in for Hardcodet.Wpf.TaskbarNotification.TaskbarIcon: a tray icon that draws nothing; it keeps the shown balloon, its close timer and its closing handlers.
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : IDisposable
    {
        private static readonly ConditionalWeakTable<DependencyObject, TaskbarIcon> Parents = new ConditionalWeakTable<DependencyObject, TaskbarIcon>();
        private static readonly ConditionalWeakTable<UIElement, RoutedEventHandler> ClosingHandlers = new ConditionalWeakTable<UIElement, RoutedEventHandler>();
        private DispatcherTimer closeTimer;

        /// <summary>
        /// Setting Visibility has no effect in this stub, unlike Hardcodet's, where it hides or
        /// shows the tray icon.
        /// </summary>
        public Visibility Visibility { get; set; }
        private UIElement customBalloon;

        /// <summary>
        /// The animation argument is ignored and nothing is displayed here, unlike Hardcodet's,
        /// which opens the balloon in a popup using that animation.
        /// </summary>
        public void ShowCustomBalloon(UIElement balloon, PopupAnimation animation, int? timeout)
        {
            CloseBalloon();
            customBalloon = balloon;
            Parents.Remove(balloon);
            Parents.Add(balloon, this);
            if (timeout.HasValue)
            {
                closeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(timeout.Value) };
                closeTimer.Tick += delegate { CloseBalloon(); };
                closeTimer.Start();
            }
        }

        public void ResetBalloonCloseTimer()
        {
            if (closeTimer == null) return;
            closeTimer.Stop();
            closeTimer.Start();
        }

        public void CloseBalloon()
        {
            closeTimer?.Stop();
            closeTimer = null;
            var balloon = customBalloon;
            if (balloon == null) return;
            customBalloon = null;
            Parents.Remove(balloon);
            if (ClosingHandlers.TryGetValue(balloon, out var handler))
            {
                handler(this, new RoutedEventArgs());
            }
        }

        public static void AddBalloonClosingHandler(UIElement element, RoutedEventHandler handler)
        {
            var existing = ClosingHandlers.GetValue(element, e => null);
            ClosingHandlers.Remove(element);
            ClosingHandlers.Add(element, (RoutedEventHandler)Delegate.Combine(existing, handler));
        }

        public static TaskbarIcon GetParentTaskbarIcon(DependencyObject element)
        {
            return element != null && Parents.TryGetValue(element, out var icon) ? icon : null;
        }

        public void Dispose()
        {
            CloseBalloon();
        }
    }
}
