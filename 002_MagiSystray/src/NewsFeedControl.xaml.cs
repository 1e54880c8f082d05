/*
 * Code-behind for the news balloon. It exposes labels, colours, links and items for data binding,
 * using the control itself as DataContext. While the balloon is open it sets the registry's
 * news-being-shown flag, so the timer won't show another one. Clicking a news link opens it,
 * reports the click with the categories of the matching items and closes the balloon. The
 * application link opens the product page and reports that too. Moving the mouse over the control
 * restarts the balloon's auto-close countdown.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MagiSystray;
using MagiCloudCommon;
using Hardcodet.Wpf.TaskbarNotification;
using System.Windows.Navigation;


namespace MagiSystray
{
    public partial class NewsFeedControl
    {
        public string NewsText => MagiSystray.Resources.str_News;
        public string CloseText => MagiSystray.Resources.str_Close;
        public List<RSSItem> NewsLinks { get; set; }
        private MagiRegistry Registry { get; set; } = new MagiRegistry();
        public bool IsMagiCloud { get; set; }
        public string ApplicationIcon => "belvilix_logo_horizontal_white_larger.png";
        /// <summary>
        /// The colour depends on whether the registry reports the cloud application; TextColor
        /// reuses the same value.
        /// </summary>
        public string BackgroundColor => IsMagiCloud ? "#00B4C8" : "#FF6464";
        public string TextColor => BackgroundColor;        
        public string ApplicationUri => IsMagiCloud ? "https://www.vendor.example/en/cloud" : "https://www.vendor.example";
        public NewsFeedControl(List<RSSItem> newsLinks)
        {
            Registry.SetCulture();
            NewsFeedControlImpl(newsLinks);
        }
        /// <summary>
        /// Supplies one fixed sample item and, unlike the other constructor, does not call
        /// SetCulture.
        /// </summary>
        public NewsFeedControl()
        {
            NewsFeedControlImpl(new List<RSSItem>() { new RSSItem() { Www = @"http://www.vendor.example", Text = "Test news item", IsImportant = false, Categories = new List<string>() { "BelviLix" }, TimeUTC = DateTime.UtcNow } });
        }
        private void NewsFeedControlImpl(List<RSSItem> newsLinks)
        {
            IsMagiCloud = Registry.ApplicationIsMagiCloud;
            NewsLinks = newsLinks;
            // IsMagiCloud and NewsLinks are set before InitializeComponent and the DataContext
            // assignment, so the bindings read their final values.
            InitializeComponent();
            DataContext = this;
            (new MagiRegistry()).NewsIsBeingShown = true;
            // The flag is cleared whenever the balloon closes, whether by timeout, the close image
            // or a clicked link.
            TaskbarIcon.AddBalloonClosingHandler(this, delegate { (new MagiRegistry()).NewsIsBeingShown = false; });
            MouseEnter += delegate { PreventAutoClosing(); };
        }
        private void PreventAutoClosing()
        {
            TaskbarIcon taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbarIcon.ResetBalloonCloseTimer();
        }
        private void imgClose_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TaskbarIcon taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbarIcon.CloseBalloon();
        }
        private void Hyperlink_RequestNavigateIE(object sender, RequestNavigateEventArgs e)
        {
            MagiUtils.OpenWWWPage(e?.Uri);
        }
        private void NewsItemClicked(object sender, RequestNavigateEventArgs e)
        {
            NewsItemClickedImpl(e?.Uri);
        }
        private void NewsItemClickedImpl(Uri uri)
        {
            if (uri == null) return;
            MagiUtils.OpenWWWPage(uri);
            // Categories are gathered and de-duplicated from every item whose Www equals the
            // clicked URI's string form. A URI whose string differs from Www yields no categories.
            List<string> categories = NewsLinks?.Where(l => uri.ToString() == l.Www).SelectMany(l => l.Categories).Distinct().ToList();
            MagiUtils.SendNewsEvent(uri.ToString() ?? "", categories ?? new List<string>());
            TaskbarIcon.GetParentTaskbarIcon(this).CloseBalloon();
        }
        private void ApplicationLinkClicked(object sender, RequestNavigateEventArgs e)
        {
            MagiUtils.OpenWWWPage(Registry.ApplicationIsMagiCloud ? MagiSystray.Resources.str_www_magicloud_com : MagiSystray.Resources.str_www_belvilix_com);
            MagiUtils.SendApplicationPageOpenedEvent();
        }
    }
}
