// Stand-in for EO.WebBrowser (EssentialObjects' Chromium browser): a WebView that keeps its state and raises its events; no page is rendered.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace EO.WebBrowser
{
    public delegate void JSExtInvokeHandler(object sender, JSExtInvokeArgs e);

    public class JSExtInvokeArgs : EventArgs
    {
        public string FunctionName { get; set; }
        public object[] Arguments { get; set; }
    }

    public enum KeyCode
    {
        R = 0x52,
        F5 = 0x74
    }

    public enum ErrorCode
    {
        None = 0,
        NoError = 0,
        Failed = -2,
        Aborted = -3
    }

    public enum ConsoleMessageSeverity
    {
        Log,
        Info,
        Warning,
        Error
    }

    public enum ConsoleMessageType
    {
        Log,
        Network,
        Other
    }

    /// <summary>Command ids: the browser's own, and ids registered for user commands.</summary>
    public static class CommandIds
    {
        public const int GoBack = 1;
        public const int GoForward = 2;
        public const int Reload = 3;
        public const int ReloadNoCache = 4;
        public const int Cut = 5;
        public const int Copy = 6;
        public const int Paste = 7;
        public const int Undo = 8;
        public const int Redo = 9;
        public const int Print = 10;

        private const int FirstUserCommand = 0x10000;
        private static readonly List<string> userCommands = new List<string>();

        public static int RegisterUserCommand(string name)
        {
            lock (userCommands)
            {
                int index = userCommands.IndexOf(name);
                if (index < 0)
                {
                    userCommands.Add(name);
                    index = userCommands.Count - 1;
                }
                return FirstUserCommand + index;
            }
        }

        public static bool IsUserCommand(int commandId) => commandId >= FirstUserCommand;
    }

    public class Shortcut
    {
        public int Command { get; }
        public KeyCode Key { get; }
        public bool Control { get; }
        public bool Alt { get; }
        public bool Shift { get; }

        public Shortcut(int command, KeyCode key, bool control, bool alt, bool shift)
        {
            Command = command;
            Key = key;
            Control = control;
            Alt = alt;
            Shift = shift;
        }
    }

    public class PostDataItem
    {
        public byte[] Data { get; }

        public PostDataItem(byte[] data)
        {
            Data = data;
        }
    }

    /// <summary>The body items of a request.</summary>
    public class PostDataItems : List<PostDataItem>
    {
        /// <summary>Makes the body the given bytes.</summary>
        public void SetRawData(byte[] data)
        {
            Clear();
            Add(new PostDataItem(data));
        }
    }

    public class Request
    {
        public string Url { get; }
        public NameValueCollection Headers { get; } = new NameValueCollection();
        public PostDataItems PostData { get; } = new PostDataItems();

        public string Method { get; set; } = "GET";
        public string ContentType { get; set; }
        public string ContentEncoding { get; set; }

        public Request(string url)
        {
            Url = url;
        }
    }

    /// <summary>A navigation; the stand-in completes it at once.</summary>
    public class NavigationTask
    {
        public ErrorCode ErrorCode { get; internal set; }

        /// <summary>
        /// The action runs at once and runOnUIThread is ignored; in EO.WebBrowser the callback
        /// waits for the navigation to finish.
        /// </summary>
        public void OnDone(Action action, bool runOnUIThread)
        {
            action?.Invoke();
        }
    }

    public class MenuItem
    {
        public string Text { get; }
        public int CommandId { get; }

        public MenuItem(string text, int commandId)
        {
            Text = text;
            CommandId = commandId;
        }
    }

    public class Menu
    {
        public List<MenuItem> Items { get; } = new List<MenuItem>();
    }

    public class BeforeContextMenuEventArgs : EventArgs
    {
        public Menu Menu { get; } = new Menu();
    }

    public class CommandEventArgs : EventArgs
    {
        public int CommandId { get; set; }
        public bool Handled { get; set; }
    }

    public class LoadCompletedEventArgs : EventArgs
    {
        public int HttpStatusCode { get; set; }
    }

    public class LoadFailedEventArgs : EventArgs
    {
        public ErrorCode ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public bool ShouldShowError { get; set; } = true;
        public bool UsesDefaultMessage { get; private set; }

        public void UseDefaultMessage() => UsesDefaultMessage = true;
    }

    public class BeforeNavigateEventArgs : EventArgs
    {
        public string NewUrl { get; set; }
        public bool IsMainFrame { get; set; } = true;
        public bool Cancel { get; set; }
    }

    public class NewWindowEventArgs : EventArgs
    {
        public string TargetUrl { get; set; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageType Type { get; set; }
        public ConsoleMessageSeverity Severity { get; set; }
        public string Source { get; set; }
        public int LineNumber { get; set; }
        public string Message { get; set; }
    }

    public class CertificateErrorEventArgs : EventArgs
    {
        public string Url { get; set; }
    }

    /// <summary>The browser view: its URL, engine and events.</summary>
    public class WebView
    {
        private string url;

        public EO.WebEngine.Engine Engine { get; set; }
        public bool AllowDropLoad { get; set; }
        public Shortcut[] Shortcuts { get; set; }
        public string Html { get; private set; }

        public string Url
        {
            get => url;
            // Setting the address here only raises BeforeNavigate and then UrlChanged; nothing is
            // fetched, so no load event follows.
            set
            {
                var args = new BeforeNavigateEventArgs { NewUrl = value };
                BeforeNavigate?.Invoke(this, args);
                if (args.Cancel)
                    return;
                url = value;
                UrlChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event JSExtInvokeHandler JSExtInvoke;
        public event EventHandler<NewWindowEventArgs> NewWindow;
        public event EventHandler<BeforeNavigateEventArgs> BeforeNavigate;
        public event EventHandler UrlChanged;
        public event EventHandler<CommandEventArgs> Command;
        public event EventHandler<BeforeContextMenuEventArgs> BeforeContextMenu;
        /// <summary>
        /// These events are declared but never raised by this stub, whereas EO.WebBrowser raises
        /// them as pages load, fail, open menus or run commands.
        /// </summary>
        public event EventHandler<LoadCompletedEventArgs> LoadCompleted;
        public event EventHandler<LoadFailedEventArgs> LoadFailed;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<CertificateErrorEventArgs> CertificateError;

        public event EventHandler<ShouldForceDownloadEventArgs> ShouldForceDownload;
        public event EventHandler<BeforeDownloadEventArgs> BeforeDownload;
        public event EventHandler<DownloadEventArgs> DownloadCompleted;

        /// <summary>Functions the page's script can call by name; each raises JSExtInvoke.</summary>
        public Dictionary<string, JSExtInvokeHandler> JSExtensionFunctions { get; } = new Dictionary<string, JSExtInvokeHandler>();

        /// <summary>
        /// The handler is only stored; no page script runs here, so it is never called, unlike
        /// EO.WebBrowser, where page script calls it by name.
        /// </summary>
        public void RegisterJSExtensionFunction(string name, JSExtInvokeHandler handler)
        {
            JSExtensionFunctions[name] = handler;
        }

        /// <summary>
        /// Does nothing, unlike EO.WebBrowser, where it stops the page that is loading.
        /// </summary>
        public void StopLoad()
        {
        }

        /// <summary>Downloads the address to a temporary file; Failed when it cannot be fetched.</summary>
        public DownloadResult DownloadWithResult(string url)
        {
            var file = System.IO.Path.GetTempFileName();
            try
            {
                using (var client = new System.Net.WebClient())
                    client.DownloadFile(url, file);
                return new DownloadResult { ErrorCode = ErrorCode.NoError, FileName = file };
            }
            catch (System.Exception)
            {
                return new DownloadResult { ErrorCode = ErrorCode.Failed, FileName = file };
            }
        }

        /// <summary>
        /// Only the request's URL is used; Method, Headers and PostData are ignored, while
        /// EO.WebBrowser sends them with the navigation.
        /// </summary>
        public NavigationTask LoadRequest(Request request)
        {
            Url = request.Url;
            return new NavigationTask();
        }

        public NavigationTask LoadHtml(string html)
        {
            // The HTML is only kept, and the address is set directly, so BeforeNavigate and
            // UrlChanged are not raised; EO.WebBrowser renders it as the page.
            Html = html;
            url = "about:blank";
            return new NavigationTask();
        }
    }
}

namespace EO.WebBrowser
{
    /// <summary>The browser runtime's licence (none is checked by the stand-in).</summary>
    public static class Runtime
    {
        public static void AddLicense(string license)
        {
        }
    }

    /// <summary>A script object handed from the page to an extension function.</summary>
    public class JSRealObject
    {
        /// <summary>Calls a function of the page's object (the stand-in runs no script and returns null).</summary>
        public object InvokeFunction(string functionName, params object[] args)
        {
            return null;
        }
    }

    public class DownloadResult
    {
        public ErrorCode ErrorCode { get; set; }
        public string FileName { get; set; }
    }

    public class DownloadItem
    {
        public string MimeType { get; set; }
        public string FullPath { get; set; }
    }

    public class ShouldForceDownloadEventArgs : EventArgs
    {
        public string MimeType { get; set; }
        public bool ForceDownload { get; set; }
    }

    public class BeforeDownloadEventArgs : EventArgs
    {
        public DownloadItem Item { get; set; }
        public bool ShowDialog { get; set; } = true;
        public string FilePath { get; set; }
    }

    public class DownloadEventArgs : EventArgs
    {
        public DownloadItem Item { get; set; }
    }
}

namespace EO.Base
{
    /// <summary>The browser's worker process (the stand-in starts none).</summary>
    public static class Runtime
    {
        public static void InitWorkerProcessExecutable(string path)
        {
        }
    }
}

namespace EO.WebBrowser.DOM
{
    /// <summary>The page's document object model (nothing of it is called).</summary>
    public class Document
    {
    }
}
