/*
 * Adds an AutoCAD ribbon button that starts an external executable located through the registry.
 * Initialize builds the ribbon entry at once if the ribbon exists, and it also subscribes to
 * ComponentManager.ItemInitialized, which rebuilds the entry whenever a matching item appears;
 * Terminate unsubscribes. UpdateRibbon finds or creates a tab, a panel in it and a button in that
 * panel, matching each by title or name so that repeated runs add nothing twice. The button's
 * handler sends its Name as a command, which reaches CommandExecuteMagiCreate through the
 * CommandMethod attribute.
 */
namespace BelviLix.Plugins.MagiCreate
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.Windows;
    using Microsoft.Win32;
    using Exception = System.Exception;
    using GlobalMessageBox = System.Windows.MessageBox;

    public class MagiCreatePluginForAutoCAD : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        /// <summary>
        /// This flag is set while a call from ComponentManagerItemInitialized is inside
        /// UpdateRibbon, so a nested raise of the event during that call returns without running it
        /// again.
        /// </summary>
        private bool HandlingItemInitializedEvent = false;
        /// <summary>
        /// This value is the registered command name and also the button Name the handler sends.
        /// The button shows it as text with "_" turned into a space ("BelviLix Create").
        /// </summary>
        private const string AutoCAD_Command_Execute_MagiCreate = "BelviLix_Create";
        public const string ThisPluginName = "MagiCreate for AutoCAD";
        private const string PluginsRegistrySubKey = "MagiCreate";
        private CultureInfo culture = Thread.CurrentThread.CurrentUICulture;

        public MagiCreatePluginForAutoCAD()
        {
            string language = GetUILanguage(@"SOFTWARE\Welvidor Oy\" + PluginsRegistrySubKey + @"\InterfaceLng");
            // GetUILanguage returns "en" when the registry holds no language, so the resource
            // strings then use English; a name that CultureInfo does not recognise throws from the
            // constructor.
            if (!string.IsNullOrEmpty(language))
            {
                culture = new CultureInfo(language);
                Properties.Resources.Culture = culture;
            }
        }

        public void Initialize()
        {
            if (ComponentManager.Ribbon != null)
            {
                this.UpdateRibbon();
            }

            // Also listen to ItemInitiliazed event of ComponentManager, because initially Ribbon object is null 
            ComponentManager.ItemInitialized += ComponentManagerItemInitialized;
        }

        private void ComponentManagerItemInitialized(object sender, RibbonItemEventArgs e)
        {
            // Because && binds tighter than ||, the item passes if its non-empty Name or its
            // non-empty Text contains "plugin" or "Magi"; Contains is case-sensitive, so "Plugin"
            // does not match.
            if (!string.IsNullOrEmpty(e.Item.Name) && (e.Item.Name.Contains("plugin") || e.Item.Name.Contains("Magi")) || !string.IsNullOrEmpty(e.Item.Text) && (e.Item.Text.Contains("plugin") || e.Item.Text.Contains("Magi")))
            {
                if (!HandlingItemInitializedEvent)
                {
                    HandlingItemInitializedEvent = true;

                    if (ComponentManager.Ribbon != null)
                    {
                        this.UpdateRibbon();
                    }

                    HandlingItemInitializedEvent = false;
                }
            }
        }

        private void UpdateRibbon()
        {
            if (ComponentManager.Ribbon != null)
            {
                // Any failure, including a failed image conversion, leaves the ribbon as far as it
                // got and shows the user no message.
                try
                {
                    var pluginPanel = this.GetPluginRibbonPanel();
                    // The command name doubles as the button's Name, so the handler sends exactly
                    // the command registered on CommandExecuteMagiCreate.
                    this.AddPluginButton(pluginPanel, AutoCAD_Command_Execute_MagiCreate,
                        this.ToImageSource(Properties.Resources.NEW_Favicon32x32),
                        this.ToImageSource(Properties.Resources.NEW_Favicon16x16),
                        Properties.Resources.ShortDescription,
                        Properties.Resources.LongDescription,
                        this.ToImageSource(new System.Drawing.Bitmap(Properties.Resources.NEW_belvilix_logo_horizontal_RGB_GREEN)));
                }
                catch
                {
                    // Nothing needs to be done about any exception
                }
            }
        }

        public void Terminate()
        {
            // Only the event subscription is undone; the tab, panel and button stay on the ribbon.
            ComponentManager.ItemInitialized -= ComponentManagerItemInitialized;
        }

        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        [CommandMethod(AutoCAD_Command_Execute_MagiCreate)]
        public void CommandExecuteMagiCreate()
        {
            try
            {
                // Registry.GetValue returns null when the key is missing, which leaves the path
                // below as just the file name after a backslash, and the check that follows
                // reports it; a non-string value throws on the cast and lands in the catch.
                string pluginInstallationFolder = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Welvidor Oy\" + PluginsRegistrySubKey, "Directory", null);
                string magiCreateApplicationPath = pluginInstallationFolder + "\\MagiCreate.exe";

                if (string.IsNullOrEmpty(pluginInstallationFolder) || !File.Exists(magiCreateApplicationPath))
                {
                    ShowException(new Exception(Properties.Resources.CannotRunMagiCreate), ThisPluginName);
                    return;
                }

                // The process is started and not awaited, so its exit and output are not observed
                // here.
                Process.Start(magiCreateApplicationPath, "/mcaca");
            }
            catch (Exception ex)
            {
                // Failures from the registry read or Process.Start are shown the same way as the
                // missing-file case, with the plugin name as the title.
                ShowException(ex, ThisPluginName);
            }
        }

#region Private methods
        /// <summary>
        /// Gets language strings from registry key
        /// </summary>
        /// <param name="registrySubKey">Registry sub key e.g "SOFTWARE\Vendor\MagiCreatePluginForRevit"</param>
        /// <returns>Language strings</returns>
        private string GetUILanguage(string registrySubKey)
        {
            // This default is returned when the key path is empty or neither registry hive holds a
            // non-empty string.
            string language = "en";
            if (!String.IsNullOrEmpty(registrySubKey))
            {
                var interfaceLanguage = this.ReadRegistryObject<string>(registrySubKey, "InterfaceLng");
                if (!string.IsNullOrEmpty(interfaceLanguage))
                {
                    language = interfaceLanguage;
                }
            }
            return language;
        }

        /// <summary>
        /// Looks in HKEY_CURRENT_USER first and then in HKEY_LOCAL_MACHINE, so a per-user value
        /// wins over a machine-wide one. A value counts only if its runtime type is T; a missing
        /// key, a value of another type or an exception from GetValue moves on to the next hive,
        /// and default(T) (null for string) comes back when neither hive fits.
        /// </summary>
        private T ReadRegistryObject<T>(string subKey, string keyName)
        {
            {
                var mainKey = Registry.CurrentUser;
                var sourceKey = mainKey.OpenSubKey(subKey);
                if (sourceKey != null)
                {
                    try
                    {
                        var regObj = sourceKey.GetValue(keyName);
                        if (regObj is T)
                        {
                            return (T)regObj;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            {
                var mainKey = Registry.LocalMachine;
                var sourceKey = mainKey.OpenSubKey(subKey);
                if (sourceKey != null)
                {
                    try
                    {
                        var regObj = sourceKey.GetValue(keyName);
                        if (regObj is T)
                        {
                            return (T)regObj;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            return default(T);
        }

        private ImageSource ToImageSource(System.Drawing.Bitmap bitmap)
        {
            // GetHbitmap creates a GDI bitmap that the caller must free, so the handle is released
            // with DeleteObject once the BitmapSource has been created.
            IntPtr bitmapHandle = bitmap.GetHbitmap();
            var bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(bitmapHandle, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            if (!DeleteObject(bitmapHandle))
            {
                // With SetLastError on the import, Win32Exception picks up the error code that
                // DeleteObject left.
                throw new Win32Exception();
            }

            return bitmapSource;
        }

        private RibbonPanel GetPluginRibbonPanel()
        {
            // Tabs are matched by Title and panels by Source.Title, so the ones added by an
            // earlier call are reused rather than duplicated.
            RibbonControl ribbon = ComponentManager.Ribbon;
            RibbonTab pluginsTab = new RibbonTab()
            {
                Name = "BelviLix Plugins",
                Title = "BelviLix Plugins",
                Id = "BelviLix Plugins",
            };
            bool tabExists = false;
            // Keep current tab
            RibbonTab currentTab = ribbon.ActiveTab;
            foreach (Autodesk.Windows.RibbonTab tab in ribbon.Tabs)
            {
                if (tab.Title == "BelviLix Plugins")
                {
                    pluginsTab = tab;
                    tabExists = true;
                    break;
                }
            }
            if (!tabExists)
            {
                ribbon.Tabs.Add(pluginsTab);
                tabExists = true;
            }
            // The tab is activated between saving and restoring ActiveTab, so the tab the user had
            // selected is the one showing when this returns.
            pluginsTab.IsActive = true;

            RibbonPanelSource generalSource = new RibbonPanelSource()
            {
                Title = "BelviLix Databases",
            };
            RibbonPanel databasesPanel = new RibbonPanel();
            databasesPanel.Source = generalSource;
            bool panelExists = false;
            foreach (Autodesk.Windows.RibbonPanel panel in pluginsTab.Panels)
            {
                if (panel.Source.Title == "BelviLix Databases")
                {
                    databasesPanel = panel;
                    panelExists = true;
                    break;
                }
            }
            if (!panelExists)
            {
                pluginsTab.Panels.Add(databasesPanel);
                panelExists = true;
            }
            // Visibility is set on a found panel and a new one alike, so a panel hidden earlier is
            // shown again.
            databasesPanel.IsVisible = true;
            // Restore current tab
            ribbon.ActiveTab = currentTab;

            return databasesPanel;
        }

        private void AddPluginButton(RibbonPanel panel, string commandName, ImageSource largeImage = null, ImageSource image = null, string toolTip = null, string longDescription = null, ImageSource toolTipImage = null)
        {
            // Buttons are matched by Name, which is the command name, so a panel gets the button
            // at most once however often UpdateRibbon runs.
            var buttons = panel.Source.Items.Where(r => r.Name == commandName);
            bool buttonExists = buttons.Any();
            if (!buttonExists)
            {
                // Name has to equal the registered command, because the handler sends Name to the
                // command line and CanExecute rejects an empty Name.
                RibbonButton button = new RibbonButton()
                {
                    Text = commandName.Replace("_", " "),
                    Name = commandName,
                    Description = longDescription,
                    ShowText = true,
                    ShowImage = true,
                    LargeImage = largeImage != null ? largeImage : null,
                    Image = image != null ? image : null,
                    KeyTip = commandName,
                    Size = RibbonItemSize.Large,
                    Orientation = System.Windows.Controls.Orientation.Vertical,
                    CommandHandler = new BelviLix.Plugins.AutoCAD.AutoCADCommandHandler()
                };

                // The tooltip shows the command name as its title and the short description, and
                // when expanded it adds the long description with the logo image.
                RibbonToolTip buttonToolTip = new RibbonToolTip();
                buttonToolTip.Title = commandName;
                buttonToolTip.Content = toolTip;
                buttonToolTip.ExpandedContent = longDescription;
                buttonToolTip.ExpandedImage = toolTipImage;
                buttonToolTip.IsHelpEnabled = false;
                button.ToolTip = buttonToolTip;
                button.IsToolTipEnabled = true;

                panel.Source.Items.Add(button);
            }
        }
#endregion
        public void ShowException(Exception ex, string applicationNameVersion)
        {
            // Only the exception's Message is shown; the stack trace and any inner exceptions are
            // not.
            GlobalMessageBox.Show(ex.Message, applicationNameVersion);
        }
    }
}
