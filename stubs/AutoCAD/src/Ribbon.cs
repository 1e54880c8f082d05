// Stand-in for the Autodesk.Windows ribbon (AdWindows): tabs, panels and buttons kept in memory; the host prints them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace Autodesk.Windows
{
    public enum RibbonItemSize { Standard = 0, Large = 1, Small = 2 }

    public class RibbonItemEventArgs : EventArgs
    {
        internal RibbonItemEventArgs(RibbonItem item) { Item = item; }
        public RibbonItem Item { get; }
    }

    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;
        static readonly HashSet<RibbonItem> initialized = new HashSet<RibbonItem>();

        /// <summary>Raises ItemInitialized once for each item shown on the ribbon since the last call (the host calls it when idle).</summary>
        internal static void InitializeNewItems()
        {
            var items = new List<RibbonItem>();
            foreach (var tab in Ribbon.Tabs)
                foreach (var panel in tab.Panels)
                    if (panel.Source != null) Collect(panel.Source.Items, items);
            foreach (var item in items)
                if (initialized.Add(item)) ItemInitialized?.Invoke(null, new RibbonItemEventArgs(item));
        }

        static void Collect(IEnumerable<RibbonItem> source, List<RibbonItem> into)
        {
            foreach (var item in source)
            {
                into.Add(item);
                if (item is RibbonRowPanel row) Collect(row.Items, into);
                if (item is RibbonSplitButton split) Collect(split.Items, into);
            }
        }
    }

    public class RibbonControl
    {
        public RibbonTabCollection Tabs { get; } = new RibbonTabCollection();
        public RibbonTab ActiveTab { get; set; }
    }

    public class RibbonTabCollection : Collection<RibbonTab> { }
    public class RibbonPanelCollection : Collection<RibbonPanel> { }
    public class RibbonItemCollection : Collection<RibbonItem> { }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsActive { get; set; }
        public RibbonPanelCollection Panels { get; } = new RibbonPanelCollection();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public object ToolTip { get; set; }
        public string KeyTip { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public bool ShowText { get; set; } = true;
        public bool ShowImage { get; set; } = true;
        public RibbonItemSize Size { get; set; }
    }

    public class RibbonRowBreak : RibbonItem { }

    public class RibbonRowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonButton : RibbonItem
    {
        // WPF types are kept as object so that the class also loads where WPF is absent (Mono).
        object image, largeImage, orientation;
        public System.Windows.Media.ImageSource Image { get => (System.Windows.Media.ImageSource)image; set => image = value; }
        public System.Windows.Media.ImageSource LargeImage { get => (System.Windows.Media.ImageSource)largeImage; set => largeImage = value; }
        public System.Windows.Controls.Orientation Orientation { get => orientation == null ? default(System.Windows.Controls.Orientation) : (System.Windows.Controls.Orientation)orientation; set => orientation = value; }
        public object CommandParameter { get; set; }
        public ICommand CommandHandler { get; set; }
        public object CommandHandlerBinding { get; set; }
        public Uri HelpSource { get; set; }
        public bool IsToolTipEnabled { get; set; } = true;
    }

    public class RibbonSplitButton : RibbonButton
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public bool IsSplit { get; set; } = true;
        public bool IsSynchronizedWithCurrentItem { get; set; } = true;
    }

    public class RibbonToolTip
    {
        object expandedImage;
        public string Title { get; set; }
        public object Content { get; set; }
        public object ExpandedContent { get; set; }
        public System.Windows.Media.ImageSource ExpandedImage { get => (System.Windows.Media.ImageSource)expandedImage; set => expandedImage = value; }
        public bool IsHelpEnabled { get; set; }
    }
}

namespace AcadStandIn
{
    using Autodesk.Windows;

    /// <summary>Writes the ribbon's tabs, panels and items as indented lines.</summary>
    static class RibbonPrinter
    {
        internal static string Describe()
        {
            var sb = new StringBuilder();
            foreach (var tab in ComponentManager.Ribbon.Tabs)
            {
                sb.AppendLine("  ribbon tab \"" + tab.Title + "\" (" + tab.Id + ")" + (tab.IsVisible ? "" : " hidden") + (ComponentManager.Ribbon.ActiveTab == tab ? " active" : ""));
                foreach (var panel in tab.Panels)
                {
                    sb.AppendLine("    panel \"" + panel.Source?.Title + "\"" + (panel.IsVisible ? "" : " hidden") + (panel.IsEnabled ? "" : " disabled"));
                    if (panel.Source != null) Items(sb, panel.Source.Items, "      ");
                }
            }
            return sb.ToString();
        }

        static void Items(StringBuilder sb, IEnumerable<RibbonItem> items, string indent)
        {
            foreach (var item in items)
            {
                var kind = item is RibbonSplitButton ? "split button" : item is RibbonButton ? "button" : item is RibbonRowPanel ? "row" : item is RibbonRowBreak ? "row break" : item.GetType().Name;
                var b = item as RibbonButton;
                sb.AppendLine(indent + kind + (item.Text != null ? " \"" + item.Text + "\"" : "") + (item.Id != null ? " (" + item.Id + ")" : "")
                    + (b?.CommandParameter != null ? " -> " + b.CommandParameter : "") + (item.IsEnabled ? "" : " disabled") + (item.IsVisible ? "" : " hidden"));
                if (item is RibbonRowPanel row) Items(sb, row.Items, indent + "  ");
                if (item is RibbonSplitButton split) Items(sb, split.Items, indent + "  ");
            }
        }
    }
}
