using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MagiCloudCommon
{
    public static class MagiUtils
    {
        /// <summary>Opens the page in the default browser; a null or empty address does nothing.</summary>
        public static void OpenWWWPage(Uri uri)
        {
            if (uri != null) OpenWWWPage(uri.ToString());
        }
        public static void OpenWWWPage(string url)
        {
            if (!string.IsNullOrWhiteSpace(url)) Process.Start(url);
        }
        /// <summary>Records that a news item was opened, with the item's categories.</summary>
        public static void SendNewsEvent(string url, List<string> categories)
        {
            Trace.WriteLine($"NewsOpened: {url} [{string.Join(",", categories ?? new List<string>())}]", "MagiCloud");
        }
        /// <summary>Records that the application's web page was opened from the news balloon.</summary>
        public static void SendApplicationPageOpenedEvent()
        {
            Trace.WriteLine("ApplicationPageOpened", "MagiCloud");
        }
    }
}
