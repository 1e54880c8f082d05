/*
 * Owns the hidden tray icon and a one-shot timer that checks the RSS feed and shows new items in a
 * custom balloon. When the timer elapses, the handler checks the registry flags and the time since
 * the last check, and reads the feed if a check is due. It shows the balloon on the UI thread
 * through the synchronization context captured at construction. It then restarts the timer itself,
 * since AutoReset is off.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MagiCloudCommon;
using Hardcodet.Wpf.TaskbarNotification;
using Timer = System.Timers.Timer;

namespace MagiSystray
{
    public class ProcessIcon :  IDisposable
    {
        public TaskbarIcon NotifyIcon { get; set; }
        public Timer ShowNewsTimer { get; private set; }

        private static SynchronizationContext UIContext { get; set; }

        public void ShowSpecialBalloon(UIElement control, int? timeout = null)
        {
            NotifyIcon.ShowCustomBalloon(control, PopupAnimation.Fade, timeout);
        }
        /// <summary>
        /// Static guard against overlapping feed reads; it is cleared in finally.
        /// </summary>
        private static bool NewsInUse { get; set; }
        private void IconTimerHandler(object sender, EventArgs e)
        {
            try
            {
                if (!NewsInUse && !Registry.NewsIsBeingShown && Registry.ShowNews)
                {
                    DateTime utcNow = DateTime.UtcNow;
                    // Requires NewsLastCheckTime to be set, which startup seeds. With an
                    // 86400-second interval, the feed is read at most once a day even though the
                    // timer fires more often.
                    if (utcNow.Subtract(Registry.NewsLastCheckTime.Value).TotalSeconds >= Registry.NewsCheckIntervalSeconds)
                    {
                        NewsInUse = true;
                        var newsItems = new RSSFeedReader().ReadRSSFeed();
                        if (newsItems.Count > 0)
                        {
                            // Send blocks until the balloon is shown. If any item is important, a
                            // null timeout keeps the balloon open until it is closed. Otherwise it
                            // closes after newsShownForSeconds, which defaults to 20, giving 20000
                            // ms.
                            UIContext.Send(state => ShowSpecialBalloon(new NewsFeedControl(newsItems), newsItems.Any(i=>i.IsImportant) ? null : (int?)TimeSpan.FromSeconds(NewsShownForSeconds).TotalMilliseconds), null);
                            // The newest item's time becomes the cutoff, so the reader skips these
                            // items at the next check.
                            Registry.NewsLastShownTime = newsItems.OrderByDescending(n => n.TimeUTC).FirstOrDefault()?.TimeUTC ?? DateTime.UtcNow;
                        }
                        Registry.NewsLastCheckTime = DateTime.UtcNow;
                    }
                }
            }
            catch (Exception)
            {
                // A failed read still counts as a check, so the next attempt waits a full
                // interval.
                Registry.NewsLastCheckTime = DateTime.UtcNow;
            }
            finally
            {
                NewsInUse = false;
                (sender as Timer)?.Start();
            }
        }
        double NewsShownForSeconds => Double.Parse(ConfigurationManager.AppSettings.Get("newsShownForSeconds") ?? "20");
        /// <summary>
        /// At least 25200 seconds (seven hours); a smaller setting is raised to that value.
        /// </summary>
        double NewsTimerIntervalSeconds => Math.Max(Double.Parse(ConfigurationManager.AppSettings.Get("newsTimerIntervalSeconds") ?? "25200"), 25200);
        
        private MagiRegistry Registry { get; set; } = new MagiRegistry();
        public ProcessIcon()
        {
            NotifyIcon = new TaskbarIcon { Visibility = Visibility.Hidden };
            UIContext = SynchronizationContext.Current;
            ShowNewsTimer = new Timer { Interval = (int)(TimeSpan.FromSeconds(NewsTimerIntervalSeconds).TotalMilliseconds), Enabled = true, AutoReset = false };
            ShowNewsTimer.Elapsed += IconTimerHandler;
        }
        public void Dispose()
        {
            NotifyIcon.Dispose();
        }
    }
}
