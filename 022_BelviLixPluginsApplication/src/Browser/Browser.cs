// Browser settings of the embedded web application: its context-menu commands, what is done with downloaded files by MIME type, and the wait cursor.
using System.Collections.Generic;

namespace BelviLix.Plugins.Application.Browser
{
    public enum CustomCommand
    {
        ClearCache,
        CopyUrl,
        CopyBrowserVersion
    }

    public enum FileRule
    {
        NotAllowed,
        Download,
        OpenInDefaultReader
    }

    /// <summary>The download rule for each MIME type; types without one are not allowed.</summary>
    public class FileHandlerSettings
    {
        public Dictionary<string, FileRule> Rules { get; } = new Dictionary<string, FileRule>();

        public FileRule GetRule(string mimeType)
        {
            return mimeType != null && Rules.TryGetValue(mimeType, out FileRule rule) ? rule : FileRule.NotAllowed;
        }
    }
}

namespace BelviLix.Plugins.Application.Cursor
{
    /// <summary>Shows the wait cursor until disposed.</summary>
    public class CursorWait : System.IDisposable
    {
        private readonly System.Windows.Input.Cursor previous;

        public CursorWait()
        {
            previous = System.Windows.Input.Mouse.OverrideCursor;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
        }

        public void Dispose()
        {
            System.Windows.Input.Mouse.OverrideCursor = previous;
        }
    }
}

namespace BelviLix.Plugins.Application.EssentialObjects.License
{
    /// <summary>
    /// The licence of the embedded browser by year, Base64 encoded. The keys are the browser maker's and are not
    /// part of this code: none is held, so the browser runs unlicensed.
    /// </summary>
    public static class EoLicense
    {
        public static string GetLicense(int year)
        {
            return string.Empty;
        }
    }
}
