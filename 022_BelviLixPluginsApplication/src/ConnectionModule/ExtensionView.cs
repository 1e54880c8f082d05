/*
 * Hosts a plugin web app inside a WPF Essential Objects web control and connects it to the host
 * through JavaScript extension functions, download rules and a trimmed context menu, while
 * BaseConnectionModule offers overridable helpers for TLS, platform ids, error dialogs and data
 * validation. InitRuntime must run first: it sets up the worker process, a new engine with its
 * cache folder and the custom menu commands. The Register and AddEventHandler methods then attach
 * handlers to the view. The static initialized flag is shared by all instances, and
 * ClearBrowserEngineCache resets it so the next InitRuntime call builds a fresh engine.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using BelviLix.Plugins.Application.Browser;
using BelviLix.Plugins.Application.Cursor;
using BelviLix.Plugins.Application.EssentialObjects.License;
using BelviLix.Plugins.Models;
using static BelviLix.Plugins.Models.CustomerData;
using EOBrowser = EO.WebBrowser;
using EOEngine = EO.WebEngine;
using EOWPF = EO.Wpf;
using EOBase = EO.Base;
using Timer = System.Timers.Timer;
using TimerEventArgs = System.Timers.ElapsedEventArgs;
using ElapsedEventHandler = System.Timers.ElapsedEventHandler;

namespace BelviLix.Plugins.Application.ConnectionModule
{
	public class ExtensionView
	{
		private const string PluginInsertFuncName   = "MCPluginWebAppInsertProduct";
		private const string WebAppLoadedKey        = "JsWebAppLoaded";
		private const string WebAppLoadedFunc       = "MCPluginWebAppLoaded";
		private const string WebAppInsertKey        = "JsWebAppInsert";
		private const string WebAppInsertFunc       = "MCPluginInsertProduct";

		private readonly string manufacturerName;
		private readonly string pluginAppName;
		private readonly string pluginVersion;
		private readonly string browserWpName;
		private readonly string pluginInsertFunc;

		/// <summary>
		/// Version of the assembly that holds the EO browser types, formatted with all four
		/// components; HandleUserCommand copies it for the CopyBrowserVersion command.
		/// </summary>
		private readonly string browserVersion = Assembly.GetAssembly(typeof(EOBrowser.MenuItem)).GetName().Version.ToString(4);

		private readonly EOWPF.WebControl                                   eoWebControl;
		/// <summary>
		/// Filled by AddCustomCommands with the integer id the browser assigns to each custom
		/// command, and read both ways: by command when building the menu, and by id when a command
		/// fires.
		/// </summary>
		private readonly Dictionary<CustomCommand,int>                      customCommandsDictionary = new Dictionary<CustomCommand, int>();
		/// <summary>
		/// Pairs an internal key with the JavaScript function name registered for it, so the shared
		/// WebAppJsExtInvokeHandler can map an incoming function name back to the action to take.
		/// </summary>
		private readonly List<KeyValuePair<string, string>>                 webAppFunctions = new List<KeyValuePair<string, string>>();
		/// <summary>
		/// Invoked with a bool and a string, so the delegate passed to SetWebAppInsert must accept
		/// exactly those two arguments.
		/// </summary>
		private Delegate                                                    insertCallBack;
		private FileHandlerSettings                                         fileHandlerSettings = new FileHandlerSettings();

		/// <summary>
		/// Static, so it is shared across instances: after one instance initializes, InitRuntime
		/// returns at once for every other instance until ClearBrowserEngineCache clears it.
		/// </summary>
		private static bool                                                 browserRuntimeInitialized;
		private bool                                                        clearBrowserCache;
		private static string                                               pluginApplicationName;
		/// <summary>
		/// Set when a download is forced under the OpenInDefaultReader rule; together with
		/// fileToOpen it decides whether DownloadCompleted starts the file.
		/// </summary>
		private bool                                                        openFile;
		private string                                                      fileToOpen;

		private Timer                                                       timer;

		private EOBrowser.JSRealObject WebAppObject { get; set; }

		private object[] webAppInputs;

		public bool ReInitialize { get; set; }

		public ExtensionView(EOWPF.WebControl eoWebControl, string manufacturerName, string pluginAppName, string pluginVersion, string browserWpName)
		{
			this.eoWebControl = eoWebControl;
			this.manufacturerName = manufacturerName;
			this.pluginAppName = pluginAppName;
			this.pluginVersion = pluginVersion;
			this.browserWpName = browserWpName;
			this.pluginInsertFunc = PluginInsertFuncName;
		}
		
		public ExtensionView(EOWPF.WebControl eoWebControl, string manufacturerName, string pluginAppName, string pluginVersion, string browserWpName, string pluginInsertFunc = PluginInsertFuncName)
		{
			this.eoWebControl = eoWebControl;
			this.manufacturerName = manufacturerName;
			this.pluginAppName = pluginAppName;
			this.pluginVersion = pluginVersion;
			this.browserWpName = browserWpName;
			this.pluginInsertFunc = pluginInsertFunc;
		}

		#region public interface

		public static Dictionary<string, string> GetNamesAndValuesForPostRequest(string requestData)
		{
			string[] separators     = { "&" };
			// Splits on '&' and drops empty pieces, then splits each piece at its first '=';
			// "a=1&b=2" gives a→1, b→2. A piece without '=' gets an empty value, and a repeated
			// name makes Add throw.
			string[] pairs          = requestData.Split(separators, StringSplitOptions.None).Where(str => !string.IsNullOrEmpty(str)).ToArray();
			Dictionary<string, string> namesAndValues = new Dictionary<string, string>();

			for (int i = 0; i < pairs.Length; i++)
			{
				int equalsIndex = pairs[i].IndexOf('=');
				namesAndValues.Add(equalsIndex < 0 ? pairs[i] : pairs[i].Substring(0, equalsIndex), equalsIndex < 0 ? string.Empty : pairs[i].Substring(equalsIndex + 1));
			}

			return namesAndValues;
		}

		/// <summary>
		/// Returns true only when the user picked "Clear cache" from the context menu since the
		/// last call. It then stops the engine and clears the static flag so the next InitRuntime
		/// creates a new engine. ReInitialize tells the caller to set the view up again.
		/// </summary>
		public bool ClearBrowserEngineCache()
		{
			if (!clearBrowserCache)
				return false;

			clearBrowserCache = false;
			eoWebControl.WebView.Engine.Stop(true);
			browserRuntimeInitialized = false;
			ReInitialize = true;
			return true;
		}

		public void InitRuntime()
		{
			if (browserRuntimeInitialized)
				return;

			// Kept in a static field because HandleUserCommand uses it as the message box caption.
			pluginApplicationName = pluginAppName;

			EOBase.Runtime.InitWorkerProcessExecutable(Path.Combine(Path.GetTempPath(), browserWpName));
			EOBrowser.Runtime.AddLicense(Encoding.UTF8.GetString(Convert.FromBase64String(EoLicense.GetLicense(2023))));

			// A fresh GUID as the engine name gives each initialization its own engine instead of
			// reusing one created earlier.
			eoWebControl.WebView.Engine = EOEngine.Engine.Create(Guid.NewGuid().ToString());

			EOWPF.WebControl  webControl = eoWebControl;
			// The cache lives under the common application data folder, in a manufacturer
			// subfolder and then a plugin subfolder; the trailing separator makes the value a
			// directory path.
			webControl.WebView.Engine.Options.CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), manufacturerName, pluginAppName) + Path.DirectorySeparatorChar;

			AddCustomCommands();
			// context menu item event
			eoWebControl.WebView.BeforeContextMenu += WebViewBeforeContextMenu;
			eoWebControl.WebView.Command += WebViewContextMenuCommand;

			browserRuntimeInitialized = true;
		}
		
		public void RegisterWebAppExtensionFunctionWebAppLoaded(string functionName = WebAppLoadedFunc)
		{
			webAppFunctions.Add(new KeyValuePair<string, string>(WebAppLoadedKey, functionName));
			// All registered functions share one handler, which tells them apart through the name
			// stored in webAppFunctions; if the same name is registered twice, Find returns the
			// first entry.
			eoWebControl.WebView.RegisterJSExtensionFunction(functionName, WebAppJsExtInvokeHandler);
		}
		
		public void RegisterWebAppExtensionFunctionWebInsert(string functionName = WebAppInsertFunc)
		{
			webAppFunctions.Add(new KeyValuePair<string, string>(WebAppInsertKey, functionName));
			eoWebControl.WebView.RegisterJSExtensionFunction(functionName, WebAppJsExtInvokeHandler);
		}
		
		public void AddEventHandlerWebAppExtInvoke()
		{
			eoWebControl.WebView.JSExtInvoke += WebAppJsExtInvokeHandler;
		}

		public void AddEventHandlerShouldForceDownload()
		{
			eoWebControl.WebView.ShouldForceDownload += WebViewShouldForceDownloadHandler;
		}

		public void AddEventHandlerDownloadCompleted()
		{
			eoWebControl.WebView.DownloadCompleted += WebViewDownloadCompletedHandler;
		}

		public void AddEventHandlerWebViewLoadFailed()
		{
			eoWebControl.WebView.LoadFailed += WebViewLoadFailedEventHandler;
		}

		public void AddEventHandlerNewWindow()
		{
			eoWebControl.WebView.NewWindow += WebViewNewWindowEventHandler;
		}

		public void AddEventHandlerBeforeDownload()
		{
			eoWebControl.WebView.BeforeDownload += WebViewBeforeDownloadHandler;
		}

		public void AddEventHandlersForFileHandling()
		{
			AddEventHandlerNewWindow();
			AddEventHandlerShouldForceDownload();
			AddEventHandlerBeforeDownload();
			AddEventHandlerDownloadCompleted();
		}

		public void SetWebAppInsert(Delegate handlerMethod)
		{
			insertCallBack = handlerMethod;
		}

		public void SetWebAppInputs(object[] webAppInputs)
		{
			this.webAppInputs = webAppInputs;
		}

		public void SetFileHandlerSettings(FileHandlerSettings settings)
		{
			this.fileHandlerSettings = settings;
		}

		/// <summary>
		/// Builds a POST request whose body is chosen by content type and encoding. Each pair is
		/// written as '&amp;', key, '=', value, so the body starts with '&amp;'; for example a→1,
		/// b→2 gives "&amp;a=1&amp;b=2".
		/// </summary>
		public EOBrowser.Request GeneratePostRequest(string url, string contentType, string contentEncoding, Dictionary<string, string> namesAndValues)
		{
			string contentTypeField = contentType;
			// Only the exact string "UTF-8" gets the charset suffix; for any other spelling the
			// content type is used unchanged.
			if (contentEncoding.Equals("UTF-8"))
				contentTypeField += ";charset=utf-8;";

			EOBrowser.Request request = new EOBrowser.Request(url)
			{
				Method = "POST",
				ContentType = contentTypeField,
				ContentEncoding = contentEncoding
			};

			// Fixed 4000-byte buffer for the UTF-8 form body; Array.Copy throws if the encoded
			// pairs need more room than that.
			byte[] dataBytes = new byte[4000];
			if (contentType.Equals("application/x-www-form-urlencoded"))
			{
				if (contentEncoding.Equals("UTF-8"))
				{
					byte[] separatorBytes       = Encoding.UTF8.GetBytes("&");
					byte[] equalsSeparatorBytes = Encoding.UTF8.GetBytes("=");

					int pos = 0;
					foreach (KeyValuePair<string, string> kvp in namesAndValues)
					{
						Array.Copy(separatorBytes, 0, dataBytes, pos, separatorBytes.Length);
						pos += separatorBytes.Length;

						byte[] keyBytes = Encoding.UTF8.GetBytes(kvp.Key);
						// Keys and values are converted to UTF-8 bytes first and then
						// percent-encoded, so a non-ASCII character becomes several %XX escapes.
						byte[] encodedKeyBytes = WebUtility.UrlEncodeToBytes(keyBytes, 0, keyBytes.Length);
						Array.Copy(encodedKeyBytes, 0, dataBytes, pos, encodedKeyBytes.Length);
						pos += encodedKeyBytes.Length;

						Array.Copy(equalsSeparatorBytes, 0, dataBytes, pos, equalsSeparatorBytes.Length);
						pos += equalsSeparatorBytes.Length;

						byte[] valueBytes = Encoding.UTF8.GetBytes(kvp.Value);
						byte[] encodedValueBytes = WebUtility.UrlEncodeToBytes(valueBytes, 0, valueBytes.Length);
						Array.Copy(encodedValueBytes, 0, dataBytes, pos, encodedValueBytes.Length);
						pos += encodedValueBytes.Length;
					}

					// Drops the buffer's unused zero bytes after pos; since UTF-8 and URL encoding
					// write no zero bytes for ordinary text, what remains is the encoded body.
					dataBytes = dataBytes.Where(b => b != 0).ToArray();
				}
				else
				{
					string dataStr = string.Empty;

					foreach (KeyValuePair<string, string> kvp in namesAndValues)
					{
						dataStr += "&";
						dataStr += kvp.Key;
						dataStr += "=";
						dataStr += kvp.Value;
					}

					// For other encodings the pairs are joined without URL encoding and converted
					// with ASCII, so characters outside ASCII are turned into '?'.
					dataBytes = Encoding.ASCII.GetBytes(dataStr);
				}
			}

			request.PostData.SetRawData(dataBytes);

			return request;
		}

		public void LoadRequest(EOBrowser.Request request)
		{
			eoWebControl.WebView.LoadRequest(request);
		}

		/// <summary>
		/// Downloads the url into a temporary file while a wait cursor shows, then returns the
		/// file's text read with the given encoding and deletes the file. On an empty url, a
		/// download error or any exception the result is empty; errorCode stays Failed unless the
		/// download itself reports a code.
		/// </summary>
		public string DownloadWithResult(string url, Encoding encoding, out EOBrowser.ErrorCode errorCode)
		{
			errorCode = EOBrowser.ErrorCode.Failed;
			try
			{
				if (string.IsNullOrEmpty(url))
					return string.Empty;

				EOBrowser.DownloadResult result;
				using (new CursorWait())
				{
					result = eoWebControl.WebView.DownloadWithResult(url);
				}

				errorCode = result.ErrorCode;

				if (errorCode != EOBrowser.ErrorCode.NoError)
					return string.Empty;

				string response = File.ReadAllText(result.FileName, encoding);
				File.Delete(result.FileName);

				return response;
			}
			catch
			{
				return string.Empty;
			}
		}

		public void EmptyPage()
		{
			// Replaces the current page with a minimal empty HTML document.
			eoWebControl.WebView.LoadHtml("<!DOCTYPE html><HTML></HTML>");
		}
		#endregion
		#region event handlers

		private void WebAppJsExtInvokeHandler(object sender, EOBrowser.JSExtInvokeArgs e)
		{
			try
			{
				// Maps the called function name to its key; when no entry matches, Find returns a
				// default pair whose key is null, so the switch falls to the default case.
				switch (webAppFunctions.Find(kvp => kvp.Value.Equals(e.FunctionName)).Key)
				{
					case WebAppLoadedKey:
						// The page passes its own JavaScript object as the first argument; it is
						// stored so the timer can later call the insert function on it.
						WebAppObject = (EOBrowser.JSRealObject)(e.Arguments[0]);
						// The insert function is not called right away but from a one-shot timer
						// 500 ms later, with the inputs set through SetWebAppInputs.
						SetTimer();
						break;
					case WebAppInsertKey:
						// Hands the product text sent by the page to the host, with true marking
						// success.
						insertCallBack.DynamicInvoke(true, e.Arguments[0] as string);
						break;
					default:
						throw new Exception($"Unknown event function name: {e.FunctionName}.");
				}
			}
			catch (Exception)
			{
				// Any failure, including an unknown function name or a bad argument cast, is
				// reported to the host as false with an empty string.
				insertCallBack.DynamicInvoke(false, string.Empty);
			}
		}

		private void WebViewLoadFailedEventHandler(object sender, EOBrowser.LoadFailedEventArgs e)
		{
			e.UseDefaultMessage();
		}

		private void WebViewShouldForceDownloadHandler(object sender, EOBrowser.ShouldForceDownloadEventArgs e)
		{
			if (fileHandlerSettings == null)
			{
				MessageBox.Show("Error: File handler settings not specified by the plugin.", pluginAppName, MessageBoxButton.OK, MessageBoxImage.Error);
				eoWebControl.WebView.StopLoad();
				return;
			}

			// OpenInDefaultReader forces the download and marks the file to be opened afterwards;
			// any other rule except NotAllowed forces a plain download; NotAllowed leaves
			// ForceDownload as it is.
			FileRule fileRule = fileHandlerSettings.GetRule(e.MimeType);
			if (fileRule == FileRule.OpenInDefaultReader)
			{
				e.ForceDownload = true;
				openFile = true;
			}
			else if (fileRule != FileRule.NotAllowed)
			{
				e.ForceDownload = true;
			}
		}

		private void WebViewBeforeDownloadHandler(object sender, EOBrowser.BeforeDownloadEventArgs e)
		{
			if (fileHandlerSettings == null)
			{
				MessageBox.Show("Error: File handler settings not specified by the plugin.", pluginAppName, MessageBoxButton.OK, MessageBoxImage.Error);
				eoWebControl.WebView.StopLoad();
				return;
			}

			FileRule fileRule = fileHandlerSettings.GetRule(e.Item.MimeType);
			if (fileRule == FileRule.OpenInDefaultReader)
			{
				// The save extension comes from the registry's MIME database, not from the
				// suggested name; if none is registered, the user is asked where to save and
				// fileToOpen stays unset, so nothing opens afterwards.
				string extension = GetRegisteredExtension(e.Item.MimeType);
				if (!string.IsNullOrEmpty(extension))
				{
					e.ShowDialog = false;
					// Keeps the suggested base name and puts the file in the plugin's temp folder
					// with the registry extension; for example "report.tmp" with a type registered
					// as ".pdf" becomes "report.pdf" in that folder.
					e.FilePath = Ventilation.Utils.GetApplicationTempPath(pluginAppName) + Path.GetFileNameWithoutExtension(e.FilePath) + extension;
					fileToOpen = e.FilePath;
				}
				else
				{
					e.ShowDialog = true;
				}
			}
			else if (fileRule != FileRule.NotAllowed)
			{
				e.ShowDialog = true;
			}
		}

		private void WebViewDownloadCompletedHandler(object sender, EOBrowser.DownloadEventArgs e)
		{
			if (!openFile)
				return;

			// Opens the file only when the finished download's path matches the remembered one,
			// ignoring case; clearing fileToOpen means it opens only once.
			if (fileToOpen == null || !string.Equals(e.Item.FullPath, fileToOpen, StringComparison.OrdinalIgnoreCase))
				return;

			fileToOpen = null;
			Process.Start(e.Item.FullPath);
		}

		private static string GetRegisteredExtension(string mimeType)
		{
			// A backslash is rejected because it would reach registry subkeys outside the
			// content-type entry.
			if (string.IsNullOrEmpty(mimeType) || mimeType.IndexOf('\\') >= 0)
				return null;

			using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"MIME\Database\Content Type\" + mimeType.Trim()))
			{
				string extension = key?.GetValue("Extension") as string;
				// The value must start with a dot and contain no characters invalid in file names,
				// because it is appended straight to a file path.
				if (string.IsNullOrEmpty(extension) || !extension.StartsWith(".") || extension.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
					return null;

				return extension;
			}
		}

		private void WebViewNewWindowEventHandler(object sender, EOBrowser.NewWindowEventArgs e)
		{
			// Pages that try to open a new window load the target in this same view instead.
			eoWebControl.WebView.LoadRequest(new EOBrowser.Request(e.TargetUrl));
		}

		private void WebViewBeforeContextMenu(object sender, EOBrowser.BeforeContextMenuEventArgs eventArgs)
		{
			// Replaces the whole default menu with the two custom items; the dictionary lookups
			// throw unless InitRuntime has filled it through AddCustomCommands.
			eventArgs.Menu.Items.Clear();
			eventArgs.Menu.Items.Add(new EOBrowser.MenuItem("Clear cache", customCommandsDictionary[CustomCommand.ClearCache]));
			eventArgs.Menu.Items.Add(new EOBrowser.MenuItem("Copy URL", customCommandsDictionary[CustomCommand.CopyUrl]));
		}

		private void AddCustomCommands()
		{
			List<CustomCommand> commands = new List<CustomCommand>
			{
				CustomCommand.ClearCache,
				CustomCommand.CopyUrl
			};

			foreach (CustomCommand command in commands)
			{
				int commandId = EOBrowser.CommandIds.RegisterUserCommand(command.ToString());  // Register an user command with the specified name and returns a unique integer ID.
				customCommandsDictionary.Add(command, commandId);
			}
		}

		private void WebViewContextMenuCommand(object sender, EOBrowser.CommandEventArgs eventArgs)
		{
			int commandId = eventArgs.CommandId;

			// Check if this is an user command, if so call function to handle it 
			if (EOBrowser.CommandIds.IsUserCommand(commandId))
			{
				HandleUserCommand(commandId);
				eventArgs.Handled = true;
				return;
			}

			// Disable all commands except these
			switch (commandId)
			{
				case 102:
				case 103:
				case 110:
				case 111:
				case 112:
				case 113:
				case 114:
				case 116:
				case 131:
					break;
				default:
					eventArgs.Handled = true;
					break;
			}
		}

		private void HandleUserCommand(int commandId)
		{
			if (commandId == 0)
				return;

			// Finds the command by its id; an id that was never registered yields the default
			// command value.
			KeyValuePair<CustomCommand, int> kvp = customCommandsDictionary.FirstOrDefault(x => x.Value == commandId);
			switch (kvp.Key)
			{
				case CustomCommand.CopyBrowserVersion:
					Clipboard.SetText("Essential Objects browser version " + browserVersion);
					break;
				case CustomCommand.ClearCache:
					// Only sets a flag; the actual clearing happens when the owner later calls
					// ClearBrowserEngineCache after the view is closed.
					clearBrowserCache = true;
					MessageBox.Show("Plugin browser cache will be cleared right after this browser view is closed.", pluginApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
					break;
				case CustomCommand.CopyUrl:
					Clipboard.SetText(eoWebControl.WebView.Url);
					break;
				default:
					throw new NotImplementedException("Unknown browser context menu command (" + commandId + ").");
			}
		}

		private void WebAppLoadedTimerEvent(object sender, TimerEventArgs e)
		{
			// Runs on a System.Timers thread-pool thread; if no web app object has been stored,
			// nothing is called.
			WebAppObject?.InvokeFunction(pluginInsertFunc, webAppInputs);
		}

		private void SetTimer()
		{
			timer = new Timer(500);
			timer.Elapsed += WebAppLoadedTimerEvent;
			// AutoReset false makes the timer fire once, so each loaded event leads to at most one
			// insert call.
			timer.AutoReset = false;
			timer.Enabled = true;
		}
		#endregion
	}

	public abstract class BaseConnectionModule
	{
		private const string AutoCad    = "MCACA";
		private const string Revit      = "REVIT";
		private const string McRevit    = "MCREVIT";

		#region public interface

		public virtual void InitializeTLS()
		{
			// The OR adds TLS 1.1 and 1.2 while keeping any protocols already enabled.
			ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
		}

		/// <summary>
		/// The checks run in order and the first matching setting wins; if none of the three is
		/// set, an empty string is returned.
		/// </summary>
		public virtual string GetPlatformId()
		{
			Common.PlatformSettings platformSettings = CustomerSpecificData.PlatformSettings;
			if (platformSettings.IsAutoCad)
				return AutoCad;

			if (platformSettings.IsRevitWithoutMc)
				return Revit;

			if (platformSettings.IsRevitWithMc)
				return McRevit;

			return string.Empty;
		}

		public virtual string GetPlatformIdBelviLixForRevit()
		{
			return McRevit;
		}

		public virtual void ShowModelDownloadErrorDialog(string modelId, string httpStatusCode)
		{
			string statusCodePart = string.Empty;
			if (!string.IsNullOrEmpty(httpStatusCode))
				statusCodePart = Environment.NewLine + "HTTP status code: " + httpStatusCode;

			MessageBox.Show("Error: The product geometry model with name '" + modelId + "' could not be found." + statusCodePart, CustomerSpecificData.ApplicationNameAndVersion, MessageBoxButton.OK, MessageBoxImage.Error);
		}

		public virtual bool VerifyDiagramData(BelviLix.Plugins.Models.Ventilation.AirDeviceDimData diagramData)
		{
			// Requires positive minimum and maximum flow and pressure values, each maximum above
			// its minimum by more than a tiny margin, and a positive D1; for example FlowMin 1,
			// FlowMax 2, DpMin 5, DpMax 50, D1 100 passes, while FlowMin 0 fails.
			return diagramData.FlowMin > 0.0000001f && diagramData.FlowMax > 0.0000001f && diagramData.FlowMax > diagramData.FlowMin + 0.000001f &&
			       diagramData.DpMin > 0.0000001f && diagramData.DpMax > 0.0000001f && diagramData.DpMax > diagramData.DpMin + 0.000001f &&
			       diagramData.D1 > 0;
		}

		public virtual bool ValidateXml(string productXml, out string message)
		{
			// The message starts empty and the validator fills it through ref, so on success the
			// caller may still get an empty message.
			message = string.Empty;
			return new Schemas.Xml.ProductXmlSchemaValidator().ValidateWithEmbeddedSchemas(productXml, ref message);
		}

		public virtual bool ValidateXml(string productXml, List<string> schemas, out string message)
		{
			message = string.Empty;
			// Same as the other overload, but validates only against the named embedded schemas in
			// the list.
			return new Schemas.Xml.ProductXmlSchemaValidator().ValidateWithEmbeddedSchemas(productXml, schemas, ref message);
		}
			
		public virtual bool ValidateJson(string schemaName, string schemaData, string json, out string message)
		{
			message = string.Empty;
			// A new validator is built for each call from the given schema name and schema text,
			// then validates the JSON and returns its message through ref.
			return new Schemas.Json.JsonSchemaValidator(schemaName, schemaData).ValidateWithEmbeddedSchemas(json, ref message);
		}
		#endregion
	}
}
