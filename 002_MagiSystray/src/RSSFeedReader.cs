/*
 * Downloads the registry's RSS feed and turns it into news items to display. The configuration
 * keys for category filters and sticky categories are chosen by application and platform. An item
 * is kept only if it is newer than the last shown time and, when filters exist, carries a category
 * that matches one case-insensitively. Sticky categories mark items as important. Any load or
 * parse error yields an empty list.
 */
using System;
using System.Collections.Generic;
using MagiCloudCommon;
using System.ServiceModel.Syndication;
using System.Xml;
using System.Linq;
using System.Configuration;

namespace MagiSystray
{
    public class RSSFeedReader
    {
        private List<string> CategoryFilters => ConfigurationManager.AppSettings.Get(Registry.ApplicationIsMagiCloud ? "magicloudNewsCategories" : (Registry.PlatformIsAutoCAD ? "belvilixAcadNewsCategories" : "belvilixRevitNewsCategories"))?.Split(',')?.Where(c => !string.IsNullOrWhiteSpace(c))?.Select(c => c.Trim())?.ToList();
        private List<string> StickyCategories => ConfigurationManager.AppSettings.Get(Registry.ApplicationIsMagiCloud ? "magicloudStickyNewsCategories" : (Registry.PlatformIsAutoCAD ? "belvilixAcadStickyNewsCategories" : "belvilixRevitStickyNewsCategories"))?.Split(',')?.Where(c => !string.IsNullOrWhiteSpace(c))?.Select(c => c.Trim())?.ToList();
        /// <summary>
        /// Union of both lists without duplicates. If both are missing or empty, every category
        /// passes, though an item with no categories at all is still dropped.
        /// </summary>
        private List<string> AllCategoryFilters => (CategoryFilters ?? new List<string>()).Union(StickyCategories ?? new List<string>()).ToList();
        /// <summary>
        /// Categories named exactly "mc4w" (case-sensitive) are left out of each item's Categories
        /// but still count for filtering.
        /// </summary>
        private List<string> IgnoredCategories => new List<string>(){"mc4w"};
        /// <summary>
        /// Throws if the setting is missing or not a number. Because the query runs inside
        /// ReadRSSFeed's try block, that error is caught there and gives an empty list.
        /// </summary>
        private int MaxNewsCountToBeShown => Int32.Parse(ConfigurationManager.AppSettings.Get("maxNewsCountToBeShown"));
        private MagiRegistry Registry { get; set; } = new MagiRegistry();
        public List<RSSItem> ReadRSSFeed()
        {
            var newsItems = new List<RSSItem>();
            try
            {
                using (var xmlReader = XmlReader.Create(Registry.RSSFeedURL))
                {
                    var newsFeed = SyndicationFeed.Load(xmlReader);
                    if (newsFeed != null)
                    {
                        var lastShownTime = Registry.NewsLastShownTime;
                        newsItems = FilterFeedItems(newsFeed.Items, lastShownTime);
                    }
                }
            }
            catch (Exception)
            {
            }
            return newsItems;
        }
        public List<RSSItem> FilterFeedItems(IEnumerable<SyndicationItem> items, DateTime lastShownTime)
        {
            // Only each item's first link is used. After sorting oldest first, the earliest
            // MaxNewsCountToBeShown items are kept: with a limit of 3 and five new items, the two
            // newest are left for a later check.
            return items.Where(
                    i => lastShownTime.CompareTo(i.PublishDate.DateTime) < 0 &&
                    i.Categories.Any(c => (AllCategoryFilters?.Count ?? 0) <= 0 || AllCategoryFilters.Any(f => String.Compare(c.Name, f, true) == 0))
                ).Select(n => new RSSItem() {
                    Www = n.Links.ElementAt(0).Uri.ToString(),
                    Text = n.Title.Text,
                    TimeUTC = n.PublishDate.DateTime,
                    IsImportant = n.Categories.Any(c => StickyCategories?.Any(sc => String.Compare(c.Name, sc, true) == 0) ?? false),
                    Summary = n.Summary?.Text ?? string.Empty,
                    Categories = n.Categories.Where(c=>!IgnoredCategories.Contains(c.Name)).Select(c=>c.Name).ToList()
                })
            .OrderBy(i=>i.TimeUTC).Take(MaxNewsCountToBeShown).ToList();
        }
    }
}
