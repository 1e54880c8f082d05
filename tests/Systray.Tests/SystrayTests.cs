/*
 * Tests the tray app's first start and its news feed reader. Both keep their settings under the
 * per-user registry key, so each test clears that key first and does not see values left by
 * another test.
 */
using System;
using System.Linq;
using MagiCloudCommon;
using MagiSystray;
using Microsoft.Win32;
using Xunit;

namespace Systray.Tests
{
    public class SystrayTests
    {
        /// <summary>
        /// With false as the second argument, a missing key is not an error, so clearing is allowed
        /// to find nothing.
        /// </summary>
        private static void ClearRegistry() => Registry.CurrentUser.DeleteSubKeyTree(MagiRegistry.KeyPath, false);

        [Fact]
        public void FirstStartSetsTheNewsTimesAndRaisesTheCheckInterval()
        {
            ClearRegistry();
            // A first start on an empty registry key, run with the app's start-up arguments.
            MagiSystraySingleInstanceManager.Main(new[] { "BelviLix", "AutoCAD", "2024", "ci:de" });
            var registry = new MagiRegistry();
            Assert.True(registry.ShowNews);
            Assert.Equal(registry.NewsLastShownTime, registry.NewsLastCheckTime);
            // 86400 seconds is one day.
            Assert.Equal(86400, registry.NewsCheckIntervalSeconds);
        }

        [Fact]
        public void FeedGivesTheItemsNewerThanTheLastShownOldestFirst()
        {
            ClearRegistry();
            // The reader receives no reference to these settings, so it can only work from what
            // the settings store holds.
            var registry = new MagiRegistry { Application = "BelviLix", Platform = "AutoCAD", NewsLastShownTime = new DateTime(2024, 2, 1, 0, 0, 0, DateTimeKind.Utc) };
            var items = new RSSFeedReader().ReadRSSFeed();
            // Only items newer than the last shown time are returned, oldest first.
            Assert.Equal(new[] { "https://www.vendor.example/news/2", "https://www.vendor.example/news/3" }, items.Select(i => i.Www));
            Assert.True(items[0].IsImportant);
            Assert.Equal(new[] { "BelviLix" }, items[1].Categories);
            Assert.Equal("Fresh product data for radiators.", items[1].SummaryAsText);
        }

        [Fact]
        public void FeedWithoutCategorySettingsForThePlatformGivesEveryItemWithACategory()
        {
            ClearRegistry();
            // The test settings name no news or sticky categories for Revit.
            new MagiRegistry { Application = "BelviLix", Platform = "Revit", NewsLastShownTime = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc) };
            var items = new RSSFeedReader().ReadRSSFeed();
            Assert.Equal(new[] { "https://www.vendor.example/news/1", "https://www.vendor.example/news/2", "https://www.vendor.example/news/3" }, items.Select(i => i.Www));
            Assert.DoesNotContain(items, i => i.IsImportant);
        }
    }
}
