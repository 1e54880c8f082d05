using System.Text.RegularExpressions;

namespace X.Text
{
    public static class TextHelper
    {
        /// <summary>
        /// Markup to plain text: line and paragraph breaks become line breaks, other tags are
        /// dropped, runs of spaces become one and the ends are trimmed.
        /// </summary>
        public static string ToPlainText(string html)
        {
            if (html == null) return string.Empty;
            string text = Regex.Replace(html, @"<\s*(br|/p|/div|/li)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            text = Regex.Replace(text, @"[ \t\r\f\v]+", " ");
            text = Regex.Replace(text, @" ?\n ?", "\n");
            return text.Trim();
        }
    }
}
