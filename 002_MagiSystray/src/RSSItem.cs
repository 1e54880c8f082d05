using System;
using System.Collections.Generic;
using MagiCloudCommon;
using System.ServiceModel.Syndication;
using System.Linq;
using System.Web;
using System.Reflection;

namespace MagiSystray
{
    public class RSSItem
    {
        public string Text { get; set; }
        public string Www { get; set; }
        public DateTime TimeUTC { get; set; }
        public bool IsImportant { get; set; }
        public List<string> Categories { get; set; } = new List<string>();
        private string _summary;
        public string Summary
        {
            get => _summary;
            // Each assignment recomputes SummaryAsText, so the two stay in step only when the
            // value is set through this property.
            set
            {
                _summary = value;
                // HTML is decoded, reduced to plain text and cut before the first "[…]"; a null or
                // blank summary gives an empty string. WebUtility decodes as HttpUtility does, and
                // under Mono HttpUtility swaps in the web configuration, which empties appSettings.
                SummaryAsText = !string.IsNullOrWhiteSpace(_summary) ? TrimAtEllipsisMark(X.Text.TextHelper.ToPlainText(System.Net.WebUtility.HtmlDecode(_summary))) : string.Empty;
            }
        }
        private string TrimAtEllipsisMark(string textToTrim)
        {
            if (!textToTrim.Contains("[…]")) { return textToTrim; }
            return textToTrim.Substring(0, textToTrim.IndexOf("[…]"));
        }
        public string SummaryAsText { get; set; }
        /// <summary>
        /// Copies every instance field, including auto-property backing fields, so reference fields
        /// such as Categories are shared with the source.
        /// </summary>
        public RSSItem(RSSItem item)
        {
            item.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).ToList().ForEach(f => f.SetValue(this, f.GetValue(item)));
        }
        public RSSItem() { }
    }
}
