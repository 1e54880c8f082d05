/*
 * Drives an EO WebControl as the embedded browser for a connect session. The constructor binds the
 * shared engine, wires navigation, command, load and console events, and sets reload shortcuts.
 * StartBrowsingSession builds the target URL, for non-custom connections appending the connection
 * info as base64 JSON, then loads it and attaches the caller's JS extension handler;
 * EndBrowsingSession blanks the page and detaches that handler. Main-frame navigation outside
 * valid connect URLs and every new-window request go to the default browser instead.
 * UpdateTokenIfRequired reads the appended segment back and, using lastTokenUsed kept between
 * calls, swaps in a fresh token.
 */
using EO.Wpf;
using RenriRix.Data;
using RenriRix.Exceptions;
using RenriRix.Extensions;
using RenriRix.Factories;
using RenriRix.Handlers;
using RenriRix.Interfaces;
using RenriRix.Models;
using RenriRix.Resolvers;
using RenriRix.Utils;
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Threading;
using EO.WebEngine;
using RenriRix.Enums;
using Control = System.Windows.Controls.Control;
using EO.WebBrowser;
using MenuItem = EO.WebBrowser.MenuItem;
using Clipboard = System.Windows.Clipboard;

namespace RenriRix.ViewModels
{
    public class WebBrowserViewModel : ViewModelBase
    {      
        #region constants

        /// <summary>
        /// Only decides whether StartBrowsingSession logs a warning; a longer URL is still
        /// requested.
        /// </summary>
        private const int UrlMaxLengthInEO = 2000;

        #endregion

        #region private members
        protected ITokenProvider Authenticator;
        private Dispatcher Dispatcher { get; set; }
        private WebControl EOControl { get; set; }

        /// <summary>
        /// Version string and folder of the assembly holding EO's MenuItem type, put on the
        /// clipboard by the custom commands.
        /// </summary>
        protected string EODLLVersionStr { get; } = AssemblyUtils.GetVersionStr(Assembly.GetAssembly(typeof(MenuItem)));

        protected string EODLLDirPath { get; } = AssemblyUtils.GetAssemblyDirectory(Assembly.GetAssembly(typeof(MenuItem)));

        /// <summary>
        /// Read from the WebView on every access, so it reflects navigations made after the session
        /// started.
        /// </summary>
        protected string Url => EOControl.WebView.Url;

        /// <summary>
        /// Set from the connection info at session start; while false, UpdateTokenIfRequired
        /// returns URLs unchanged.
        /// </summary>
        protected bool IsBelviLixUser { get; set; }
        protected bool hasActiveSession = false;
        private JSExtInvokeHandler functionInvokeHandler = null;
        /// <summary>
        /// Token carried by the most recently built or checked URL; UpdateTokenIfRequired compares
        /// incoming tokens against it.
        /// </summary>
        private string lastTokenUsed;
        private Dictionary<CustomCommand, int> CustomCommandCodesDictionary_m;
        /// <summary>
        /// Created on first access; maps each registered custom command to the numeric id
        /// CommandIds gave it, and WebViewOnCustomCommand searches it by value to go from id back
        /// to command.
        /// </summary>
        private Dictionary<CustomCommand, int> CustomCommandCodesDictionary
        {
            get
            {
                if (CustomCommandCodesDictionary_m == null)
                {
                    CustomCommandCodesDictionary_m = new Dictionary<CustomCommand, int>();
                }

                return CustomCommandCodesDictionary_m;
            }
        }
        #endregion

        #region constructors

        /// <summary>
        /// The authenticator is read once here, so a later change to the static
        /// MagiCloudAuthenticationHandler.Authenticator is not seen by this instance.
        /// </summary>
        public WebBrowserViewModel(Dispatcher dispatcher, WebControl eoCtrl) : base(dispatcher)
        {
            Dispatcher = dispatcher;
            EOControl = eoCtrl;
            Authenticator = MagiCloudAuthenticationHandler.Authenticator;

            InitEOControl();
            AddCustomCommands();
            CreateShortcuts();
        }

        #endregion

        #region public methods

        private void InitEOControl()
        {
            // Every view model attaches to the engine held by BrowserManager rather than creating
            // its own.
            EOControl.WebView.Engine = BrowserManager.EOEngine;
            EOControl.WebView.Engine.AllowRestart = true;
            // Both drop flags are off so a file dragged onto the control neither drops nor loads
            // as a page.
            EOControl.AllowDrop = false;
            EOControl.WebView.AllowDropLoad = false;

            // add event handlers
            EOControl.WebView.NewWindow += WebViewOnNewWindow;
            EOControl.WebView.BeforeNavigate += WebViewOnBeforeNavigate;
            EOControl.WebView.UrlChanged += WebViewOnUrlChanged;

            // command
            EOControl.WebView.Command += WebViewOnCommand;
            EOControl.WebView.BeforeContextMenu += WebViewOnBeforeContextMenu;

            // load
            EOControl.WebView.LoadCompleted += WebViewOnLoadCompleted;
            EOControl.WebView.LoadFailed += WebViewOnLoadFailed;

            // exception handling
            EOControl.WebView.ConsoleMessage += WebViewOnConsoleMessage;
            EOControl.WebView.CertificateError += WebViewOnCertificateError;
        }

        public void StartBrowsingSession(JSExtInvokeHandler invokeHandler, ZenbeRixionInfo connInfo, string url, string json = "", bool base64AsParam = false)
        {
            if (hasActiveSession)
            {
                return;
            }
            // default: the same with subsequent launches
            string rawUri = url;

            if (!connInfo.IsCustom)
            {
                IsBelviLixUser = connInfo.IsBelviLixUser();
                if (IsBelviLixUser)
                {
                    // The token is fetched fresh and remembered so UpdateTokenIfRequired can tell
                    // whether a URL still carries it.
                    connInfo.Token = Authenticator.GetToken();
                    lastTokenUsed = connInfo.Token;
                }

                var builder = new AngularUriBuilder(url);
                var connJson = JsonConvert.SerializeObject(connInfo);

                if (!string.IsNullOrWhiteSpace(json))
                {
                    // override the connectInfo values from settings with the ones from code
                    // if the same parameters are specified
                    var jObjInfo = JObject.FromObject(connInfo);
                    var jObjPar = JObject.Parse(json);
                    // Properties given in json replace same-named ones from connInfo, and arrays
                    // are joined without repeats, so [1,2] merged with [2,3] becomes [1,2,3].
                    jObjInfo.Merge(jObjPar, new JsonMergeSettings
                    {
                        MergeArrayHandling = MergeArrayHandling.Union
                    });

                    connJson = JsonConvert.SerializeObject(jObjInfo);
                }

                string guid;
                // The same base64 text is used either as a query parameter or as a bare path
                // segment; only the bare form is what UpdateTokenIfRequired later reads as the
                // last segment.
                if (base64AsParam)
                {
                    guid = $"?connectParams={Convert.ToBase64String(Encoding.UTF8.GetBytes(connJson))}";
                }
                else
                {
                    guid = Convert.ToBase64String(Encoding.UTF8.GetBytes(connJson));
                }


                rawUri = builder.ToString();

                // Joins with exactly one slash: "…/app" and "…/app/" both become
                // "…/app/<segment>".
                rawUri += rawUri.EndsWith("/") ? guid : "/" + guid;
            }

            // here we check that the url which will be used is longer than the max allowed length
            // (from Chromium) and log the info
            if (rawUri.Length > UrlMaxLengthInEO)
            {
                ErrorHandler.LogError(GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.WarningUrlMaxLengthExceeded,
                    $"({rawUri.Length} > {UrlMaxLengthInEO})",
                    $"URL length ({rawUri.Length}) exceeds the maximum length of {UrlMaxLengthInEO} character (Chrome/Chromium/EO)."));
            }

            var req = new Request(rawUri);
            // The user agent carries the controller version so the server side can see which
            // client is calling.
            req.Headers.Set("User-Agent", $"RenriRix {connInfo.ControllerVersion}");
            // Each posted item's raw value is added to the request body in list order; a null or
            // empty list sends no body.
            if (connInfo.PostDatas != null && connInfo.PostDatas.Count > 0)
            {
                foreach (var pd in connInfo.PostDatas)
                {
                    req.PostData.Add(new PostDataItem(pd.Raw));
                }
            }

            // Adds the proxy address to the log line, or "?" when the active proxy has no full
            // address; without a proxy nothing is added.
            string proxyLogStr = (ConfigManager.Proxy.UseProxy ? $" through proxy: '" + (ConfigManager.Proxy.ActiveProxyInfo.TryGetFullAddress(out var addr) ? addr : "?") + "'" : string.Empty);
            ErrorHandler.LogError($"Navigating to: '{rawUri}'" + proxyLogStr, ErrorLevel.INFO);

            var task = EOControl.WebView.LoadRequest(req);
            // The load runs asynchronously; this callback only logs the final error code once the
            // task finishes.
            task.OnDone(
                () =>
                {
                    ErrorHandler.LogError($"Navigation result {task.ErrorCode}.", ErrorLevel.INFO);
                },
                false
            );

            // The delegate is kept in a field so EndBrowsingSession can detach the same instance
            // it attached.
            functionInvokeHandler = invokeHandler;
            EOControl.WebView.JSExtInvoke += functionInvokeHandler;
        }

        public void EndBrowsingSession()
        {
            // clear WebView space completely
            ClearPage();
            // Unsubscribing here stops page script calls from reaching the caller's handler once
            // the page is blank.
            EOControl.WebView.JSExtInvoke -= functionInvokeHandler;
        }
        #endregion

        #region browserEvents

        /// <summary>
        /// The page's own context menu is discarded and replaced by a single Reload entry.
        /// </summary>
        private void WebViewOnBeforeContextMenu(object sender, BeforeContextMenuEventArgs beforeContextMenuEventArgs)
        {
            var menu = beforeContextMenuEventArgs.Menu;
            menu.Items.Clear();

            #region Reload

            menu.Items.Add(new MenuItem(Resources.BrowserReload, CommandIds.Reload));

            #endregion
        }

        #region commands

        /// <summary>
        /// Ids registered as user commands go to WebViewOnCustomCommand. Back, forward and any id
        /// not listed are marked handled and so swallowed, while reload without cache, clipboard
        /// edits, undo, redo and print are left unhandled for EO to carry out.
        /// </summary>
        private void WebViewOnCommand(object sender, CommandEventArgs commandEventArgs)
        {
            if (CommandIds.IsUserCommand(commandEventArgs.CommandId))
            {
                WebViewOnCustomCommand(sender, commandEventArgs);
            }
            else
            {
                switch (commandEventArgs.CommandId)
                {
                    #region handled commands

                    case CommandIds.GoBack:
                    case CommandIds.GoForward:
                        commandEventArgs.Handled = true;
                        break;

                    #endregion

                    #region unhandled commands

                    case CommandIds.ReloadNoCache:
                    case CommandIds.Cut:
                    case CommandIds.Copy:
                    case CommandIds.Paste:
                    case CommandIds.Undo:
                    case CommandIds.Redo:
                    case CommandIds.Print:
                        break;

                    #endregion

                    default:
                        commandEventArgs.Handled = true;
                        break;
                }
            }
        }

        private void WebViewOnCustomCommand(object sender, CommandEventArgs commandEventArgs)
        {
            // Id 0 is ignored before the lookup.
            if (commandEventArgs.CommandId == 0) return;

            // An id not in the map yields the default pair, whose default key then decides which
            // case runs.
            var commandPair = CustomCommandCodesDictionary.FirstOrDefault(kvp => kvp.Value == commandEventArgs.CommandId);

            switch (commandPair.Key) // internal CustomCommand
            {
                #region handled commands

                case CustomCommand.CopyURL:
                    Clipboard.SetText(this.Url);
                    commandEventArgs.Handled = true;
                    break;

                // A clipboard text that the Uri constructor rejects is reported as a warning in
                // the info bar; this case does not mark the command handled.
                case CustomCommand.NavigateToUrlFromClipboard:
                    try
                    {
                        EOControl.WebView.Url = new Uri(Clipboard.GetText()).ToString();
                    }
                    catch (Exception)
                    {
                        ErrorHandler.HandleError(EnumExtensions.GetErrorCode(ResourceCode.ErrorDefault), "Clipboard value is not a valid URL!", ErrorLevel.WARNING, false, MessageViewMethod.ForceInfoBar);
                    }

                    break;

                case CustomCommand.CopyEODLLVersion:
                    Clipboard.SetText(EODLLVersionStr);
                    commandEventArgs.Handled = true;
                    break;

                case CustomCommand.CopyEODLLDirectoryPath:
                    Clipboard.SetText(EODLLDirPath);
                    commandEventArgs.Handled = true;
                    break;

                case CustomCommand.CopyRunDirectoryPath:
                    Clipboard.SetText(AssemblyInfoHandler.AssemblyDirectory);
                    commandEventArgs.Handled = true;
                    break;

                case CustomCommand.CopyTempDirectoryPath:
                    Clipboard.SetText(ConfigManager.Path.GALSARENTempPath);
                    commandEventArgs.Handled = true;
                    break;

                #endregion

                // Commands without a case throw rather than being silently ignored.
                case CustomCommand.Unknown:
                    throw new NotImplementedException($"Command {commandEventArgs.CommandId} is not listed.");

                default:
                    throw new NotImplementedException($"Unhandled command {commandPair.ToString()}.");
            }
        }

        #endregion

        /// <summary>
        /// Every URL change is logged and triggers an internet connectivity check.
        /// </summary>
        private void WebViewOnUrlChanged(object sender, EventArgs eventArgs)
        {
            var url = EOControl.WebView.Url;
            ErrorHandler.LogError("Navigating to: " + url, ErrorLevel.INFO);
            ConnectWebUtils.CheckAndWarnIfInternetConnectionIsNotWorking();
        }

        private void WebViewOnLoadCompleted(object sender, LoadCompletedEventArgs loadCompletedEventArgs)
        {
            ErrorHandler.LogError($"Load completed with result: HTTP {loadCompletedEventArgs.HttpStatusCode}", ErrorLevel.INFO);
        }

        /// <summary>
        /// EO's default error page text is used but not displayed. A warning is raised only when
        /// the error is not Aborted and the connectivity check returns false, with a detail string
        /// of the form "(&lt;code name&gt; &lt;code number&gt;: &lt;message&gt;)".
        /// </summary>
        private void WebViewOnLoadFailed(object sender, LoadFailedEventArgs loadFailedEventArgs)
        {
            loadFailedEventArgs.UseDefaultMessage();
            loadFailedEventArgs.ShouldShowError = false;

            // no connection for webpage (timeout error), other (local) networks might be up,
            // see if the general internet connection is down as well (thus no other,
            // more machine specific problems are present)
            if (loadFailedEventArgs.ErrorCode != ErrorCode.Aborted && !ConnectWebUtils.CheckAndWarnIfInternetConnectionIsNotWorking())
            {
                const string errorStrPattern = "({0} {1}: {2})";
                var errorStr = string.Format(errorStrPattern, loadFailedEventArgs.ErrorCode, (int)loadFailedEventArgs.ErrorCode, loadFailedEventArgs.ErrorMessage);

                ErrorHandler.HandleError(GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.WarningPageLoadFailed, errorStr, loadFailedEventArgs.ErrorMessage), true, MessageViewMethod.DefaultForLevel);
            }
        }

        /// <summary>
        /// Subframe navigations are never checked; only main-frame URLs must pass
        /// IsValidConnectUrl.
        /// </summary>
        private void WebViewOnBeforeNavigate(object sender, BeforeNavigateEventArgs beforeNavigateEventArgs)
        {
            if (!beforeNavigateEventArgs.IsMainFrame)
            {
                return;
            }

            // prevent the Web Browser from navigating to a foreign domain
            if (!string.IsNullOrEmpty(beforeNavigateEventArgs.NewUrl) && !beforeNavigateEventArgs.NewUrl.StartsWith("about:blank") && !ConnectWebUtils.IsValidConnectUrl(beforeNavigateEventArgs.NewUrl))
            {
                // Empty URLs and about:blank pages stay allowed; any other rejected URL is
                // cancelled here and handed to the system's default browser.
                ErrorHandler.LogError("Navigation to not supported domain blocked, opening in default web browser instead...", ErrorLevel.INFO);
                beforeNavigateEventArgs.Cancel = true;

                // on specific occasions opening in embedded web page is not possible,
                // thus we simply open it in an external web browser
                WebBrowserUtils.TryLaunchInDefaultBrowser(beforeNavigateEventArgs.NewUrl);
            }
        }

        /// <summary>
        /// No window is created in the control; the requested target is handed to the default
        /// browser.
        /// </summary>
        private void WebViewOnNewWindow(object sender, NewWindowEventArgs newWindowEventArgs)
        {
            ErrorHandler.LogError("New window popup request blocked, opening in default web browser instead...", ErrorLevel.INFO);
          
            // open external links in default web browser
            WebBrowserUtils.TryLaunchInDefaultBrowser(newWindowEventArgs.TargetUrl);
        }
        #endregion

        #region events

        /// <summary>
        /// The console severity picks both the resource code and the level; FATAL or an unmapped
        /// level throws. Levels at or above ShowWebErrorLevel in the ErrorLevel ordering are shown
        /// to the user with the message appended, lower ones are only logged with the full details
        /// string.
        /// </summary>
        private void WebViewOnConsoleMessage(object sender, ConsoleMessageEventArgs consoleMessageEventArgs)
        {
            var logStr = $"{"An error occurred on EO Web Browser context."} Type='{consoleMessageEventArgs.Type.ToString()}' Severity='{consoleMessageEventArgs.Severity.ToString()}' Source='{consoleMessageEventArgs.Source}' Line='{consoleMessageEventArgs.LineNumber.ToString()}' Message='{consoleMessageEventArgs.Message}'";
            var consoleMsgErrorLevel = consoleMessageEventArgs.Severity.ToErrorLevel();

            ResourceCode resourceCode;

            switch (consoleMsgErrorLevel)
            {
                case ErrorLevel.INFO:
                    resourceCode = ResourceCode.InfoOnBrowserConsole;
                    break;

                case ErrorLevel.WARNING:
                    resourceCode = ResourceCode.WarningOnBrowserConsole;
                    break;

                case ErrorLevel.ERROR:
                    resourceCode = ResourceCode.ErrorOnBrowserConsole;
                    break;

                case ErrorLevel.FATAL:
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (consoleMsgErrorLevel >= ConfigManager.ShowWebErrorLevel)
            {
                ErrorHandler.HandleError(ResourceHandler.GetErrorCode(resourceCode), ResourceHandler.GetTextResourceUI(resourceCode, true) + " " + consoleMessageEventArgs.Message, logStr, consoleMsgErrorLevel, false, MessageViewMethod.DefaultForLevel);
            }
            else
            {
                ErrorHandler.LogError(GALSARENExceptionFactory.CreateGALSARENException(resourceCode, logStr));
            }
        }

        /// <summary>
        /// The error is only logged; nothing here changes how EO proceeds with the certificate.
        /// </summary>
        private void WebViewOnCertificateError(object sender, CertificateErrorEventArgs certificateErrorEventArgs)
        {
            ErrorHandler.LogError($"A certificate error occurred! (Url='{certificateErrorEventArgs.Url}')", ErrorLevel.ERROR);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Registers each command in the array with CommandIds by its name and stores the returned
        /// id for the reverse lookup in WebViewOnCustomCommand.
        /// </summary>
        private void AddCustomCommands()
        {
            foreach (var command in new CustomCommand[0])
            {
                var commandCode = CommandIds.RegisterUserCommand(command.ToString());
                CustomCommandCodesDictionary.Add(command, commandCode);
            }
        }

        /// <summary>
        /// Plain F5 and R with the first modifier flag set map to Reload; the three other F5 and R
        /// entries with different modifier flags map to ReloadNoCache.
        /// </summary>
        private void CreateShortcuts()
        {
            EOControl.WebView.Shortcuts = new[]
            {
                new Shortcut(CommandIds.Reload, KeyCode.F5, false, false, false),
                new Shortcut(CommandIds.Reload, KeyCode.R, true, false, false),
                new Shortcut(CommandIds.ReloadNoCache, KeyCode.F5, true, false, false),
                new Shortcut(CommandIds.ReloadNoCache, KeyCode.F5, false, false, true),
                new Shortcut(CommandIds.ReloadNoCache, KeyCode.R, true, false, true)
            };
        }

        /// <summary>
        /// This callback is used to parse the token (which belongs to the user logged in),
        /// but return also an URL with a new token if it is necessary.
        /// </summary>
        public bool TryUpdateTokenIfRequired(ref string url)
        {
            // Any failure, such as a last segment that is not base64 or JSON that yields no
            // object, is logged as a warning; url is then null and false is returned, so callers
            // must check the result before using url.
            try
            {
                url = UpdateTokenIfRequired(url);
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.LogError("Updating authentication token failed. " + e?.ToString(), ErrorLevel.WARNING);
                url = null;
                return false;
            }
        }

        /// <summary>
        /// Takes the text after the last '/' as base64 connection info, and the whole URL when
        /// there is no slash. If lastTokenUsed is "t1" and the URL carries "t1", a fresh token "t2"
        /// is fetched, re-encoded into that segment and remembered; if the URL carries "t0", it is
        /// returned unchanged and "t0" becomes lastTokenUsed.
        /// </summary>
        public string UpdateTokenIfRequired(string url)
        {
            if (! this.IsBelviLixUser)
            {
                return url;
            }

            int guidParamStart = url.LastIndexOf('/') + 1;
            var guid = url.Substring(url.LastIndexOf('/') + 1);
            var connInfoStr = Encoding.UTF8.GetString(Convert.FromBase64String(guid));

            // parse token and connection info from the request params
            ZenbeRixionInfo receivedConnInfo = JsonConvert.DeserializeObject<ZenbeRixionInfo>(connInfoStr);

            if (receivedConnInfo.Token == lastTokenUsed)
            {
                // token does not refresh automatically if we stay on the same page,
                // thus we have to always check it, and create a new request for EO
                // if the token has been changed (because of the refresh)
                receivedConnInfo.Token = Authenticator.GetToken();
                connInfoStr = JsonConvert.SerializeObject(receivedConnInfo);
                guid = Convert.ToBase64String(Encoding.UTF8.GetBytes(connInfoStr));

                // generate urlRequest

                // replace the last segment, the encoded connection info
                url = url.Substring(0, guidParamStart) + guid;
            }

            // update
            lastTokenUsed = receivedConnInfo.Token;
            return url;
        }

        /// <summary>
        /// Loading a minimal empty document replaces the session page rather than leaving the
        /// previous content visible.
        /// </summary>
        private void ClearPage()
        {
            EOControl.WebView.LoadHtml("<!DOCTYPE html><HTML></HTML>");
            ErrorHandler.LogError("Web page cleared.", ErrorLevel.INFO);
        }

        #endregion
    }
}
