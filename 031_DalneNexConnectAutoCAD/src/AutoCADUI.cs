/*
 * Builds and refreshes a plugin panel in the AutoCAD ribbon from an AutoCADUISettings object.
 * CreateUI first rescales tooltip images, then ensures the configured tabs exist and finds or adds
 * the panel. It then hides every item already in the panel and re-shows only the buttons the
 * settings still describe, reusing existing items or adding new ones. Buttons of one feature group
 * go into a split button, and items that share a stack key are copied into small row panels by
 * ApplyStacks. Static helpers toggle tab visibility, and RibbonTabsExist reports whether the
 * configured tabs are present.
 */
using Autodesk.Windows;
using DalneNex.Connect.AutoCAD.Extensions;
using DalneNex.Connect.AutoCAD.Settings;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.Utils;
using RenriRix;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using Exception = System.Exception;
using Orientation = System.Windows.Controls.Orientation;

namespace DalneNex.Connect.AutoCAD
{
    public class AutoCADUI
    {
        static Uri defaultHelpUri = ConfigManager.Endpoint.GetDefaultHelpUri();
        private AutoCADUISettings Settings { get; set; }
        private bool firstCreateUI = true;

        public AutoCADUI(AutoCADUISettings settings)
        {
            // This runs in the constructor, so it takes effect before any CreateUI call builds
            // tooltips.
            ButtonUtils.Use2022TooltipSize();

            Settings = settings;
            ribbonTabs = new List<Autodesk.Windows.RibbonTab>();
        }


        /// <summary>
        /// Holds the tabs that CreateRibbonTab found or created, and each call adds to it.
        /// CreateRibbonPanel walks this list to place the panel.
        /// </summary>
        List<Autodesk.Windows.RibbonTab> ribbonTabs;
        /// <summary>
        /// Holds the tab that was active before CreateRibbonPanel activates each plugin tab in
        /// turn, so the user's tab can be restored afterwards.
        /// </summary>
        Autodesk.Windows.RibbonTab activeTab;

        /// <summary>
        /// Creates DalneNex UI into AutoCAD ribbon. The tabs from
        /// <see cref="AutoCADUISettings.TabNames"/> are created or reused, a DalneNex panel is
        /// added to them and the buttons from <see cref="AutoCADUISettings.Buttons"/> are created
        /// or updated in that panel.
        /// </summary>
        public void CreateUI()
        {
            if (firstCreateUI)
            {
                firstCreateUI = false;
            }

            // Scale tooltip images to fit the tooltip width
            TryFixTooltipLogoSize();

            // The tabs must be collected before CreateRibbonPanel runs, because the panel is
            // placed only into tabs listed in ribbonTabs.
            CreateRibbonTab();

            RibbonPanel panel = CreateRibbonPanel();
            
            // This snapshot is taken before anything is added, so the hide loop below touches only
            // items left from earlier runs. That includes row panels built by a previous
            // ApplyStacks call. Items added later in this call get their state from the settings
            // at the end of the button loop.
            List<RibbonItem> ribbonItems = panel.Source.Items.ToList();
            List<RibbonSplitButton> splitButtons = ribbonItems
                .Where(item => item is RibbonSplitButton)
                .ToList().ConvertAll(item => (RibbonSplitButton)item);
            List<RibbonButton> ribbonButtons = ribbonItems
                .Where(item => item is RibbonButton)
                .ToList().ConvertAll(item => (RibbonButton)item);


            /// This dictionary allows for mapping button controls from settings into existing 
            /// buttons in existing AutoCAD panel so their hidden state can be updated.
            Dictionary<AutoCADButton, HashSet<RibbonItem>> buttonItemExistingMappings
                = new Dictionary<AutoCADButton, HashSet<RibbonItem>>();
            foreach (AutoCADButton button in Settings.Buttons)
            {
                // Each configured button is matched to existing panel items by Name.
                // Dictionary.Add throws if the same AutoCADButton instance appears twice in
                // Settings.Buttons.
                buttonItemExistingMappings.Add(button, new HashSet<RibbonItem>(ribbonItems
                .Where(item => item.Name == button.ButtonName)));
            }

            // Hide all existing panel items
            foreach (RibbonItem item in ribbonItems)
            {
                item.IsVisible = false;
                item.IsEnabled = false;
            }

            // Restructure DalneNex panel content based on feature groups and expand panel to
            // avoid scrolling
            if (panel != null)
            {
                Dictionary<string, List<AutoCADButton>> groups = Settings.GetButtonGroups();

                Dictionary<string, HashSet<InRowItemData>> newStacks
                    = new Dictionary<string, HashSet<InRowItemData>>();
                HashSet<InRowItemData> clearFromStacks = new HashSet<InRowItemData>();

                foreach (KeyValuePair<string, List<AutoCADButton>> group in groups)
                {
                    List<AutoCADButton> buttonGroup = group.Value;
                    string splitButtonName = ButtonUtils.FeatureKeyToButtonName(group.Key);
                    // The lookup runs even for a single-button group. If a split button with this
                    // name already exists from an earlier run, it still acts as the container
                    // below.
                    RibbonSplitButton splitButton = splitButtons.FirstOrDefault(sb => sb.Name == splitButtonName);

                    // Create / get split button if more than one button is defined for this feature
                    if (buttonGroup.Count() > 1)
                    {
                        if (splitButton == null)
                        {
                            // Don't create split button if there are no other Dalnenex UI candidates
                            // (features) in the UI.
                            if (Settings.Buttons != null && Settings.Buttons.Count() > 1)
                            {
                                splitButton = new RibbonSplitButton
                                {
                                    Id = splitButtonName,
                                    Name = splitButtonName,
                                    Text = Settings.PanelName,
                                    ShowText = true,
                                    ShowImage = true,
                                    Size = RibbonItemSize.Standard,
                                    IsSplit = true,
                                    IsSynchronizedWithCurrentItem = true,
                                };
                                // The split button takes its help link from the first button in
                                // the group that has help, and only if that help is valid.
                                ButtonHelp splitButtonHelp = buttonGroup.FirstOrDefault(b => b.Help != null)?.Help;
                                if (splitButtonHelp != null && splitButtonHelp.IsValid())
                                {
                                    splitButton.HelpSource = new Uri(splitButtonHelp.Path);
                                }
                            }
                            panel.Source.Items.Add(splitButton);
                        }

                        // The split button is enabled or visible when at least one of its member
                        // buttons is.
                        splitButton.IsEnabled = buttonGroup.Exists(b => b.IsEnabled);
                        splitButton.IsVisible = buttonGroup.Exists(b => b.IsVisible);
                    }

                    string featureKey = null;
                    RibbonItem previousItem = null;
                    // Create cached or new buttons
                    foreach (AutoCADButton button in buttonGroup)
                    {
                        RibbonButton existing 
                            = buttonItemExistingMappings[button].FirstOrDefault(b => b is RibbonButton) as RibbonButton;
                        // Children of the split button are matched by Name. This lets a button
                        // that already sits inside the split button be updated in place and not
                        // added again.
                        RibbonButton existingSplitChild 
                            = (splitButton?.Items?.FirstOrDefault(i =>
                                {
                                    if (i is RibbonButton b)
                                        return b.Name == button.ButtonName;

                                    return false;
                                })
                            ) is RibbonButton b2 ? b2 : null;
                        
                        // button referenced in split button: use existing split button child
                        // button standalone (not referenced in split button): use existing button
                        RibbonButton currentExisting
                            = splitButton != null ? existingSplitChild : existing;

                        // Build button data, used to update an existing button or added as a new one
                        bool existingButtonFound = button.Help != null && button.Help.IsValid();
                        RibbonButton newButton = new RibbonButton
                        {
                            Id = button.ButtonName,
                            Name = button.ButtonName,
                            CommandParameter = button.CommandName,
                            Text = button.ButtonText,
                            Description = button.LongDescription,
                            ShowText = true,
                            ShowImage = true,
                            LargeImage = button.LargeImage != null ? ImageHandler.ToImageSource(new Bitmap(button.LargeImage)) : null,
                            Image = button.Image != null ? ImageHandler.ToImageSource(new Bitmap(button.Image)) : null,
                            KeyTip = button.ButtonText,
                            Size = RibbonItemSize.Standard,
                            
                            Orientation = Orientation.Vertical,
                            CommandHandler = new AutoCADCommandHandler(),
                            ToolTip = new RibbonToolTip
                            {
                                Title = button.ButtonText,
                                Content = button.ToolTip,
                                ExpandedContent = button.LongDescription,
                                ExpandedImage = button.ToolTipImage != null ? ImageHandler.ToImageSource(new Bitmap(button.ToolTipImage)) : null,
                                IsHelpEnabled = existingButtonFound,
                            },
                            IsToolTipEnabled = true,
                            HelpSource = existingButtonFound ? new Uri(button.Help.Path) : null,
                        };

                        if (currentExisting != null)
                        {
                            // In this branch newButton serves only as a data carrier for
                            // UpdateButtonData. The existing item keeps its place in the panel or
                            // split button.
                            currentExisting.UpdateButtonData(newButton);
                        }
                        else
                        {
                            // Add to panel or splitbutton container
                            if (splitButton == null)
                            {
                                panel.Source.Items.Add(newButton);
                            }
                            else
                            {
                                splitButton.Items.Add(newButton);
                            }

                            currentExisting = newButton;
                        }

                        // Map for stack updating
                        featureKey = button.FeatureStackKey;
                        // After the loop, previousItem is the split button, or the group's last
                        // button when there is no split. For example, a one-button group with no
                        // split button records that button. featureKey is likewise taken from the
                        // last button in the group.
                        previousItem = splitButton ?? currentExisting;

                        if (splitButton != null)
                        {
                            // Both the child and its split button are recorded, so ClearInRowItems
                            // can hide row copies made of them in earlier runs.
                            clearFromStacks.Add((InRowItemData)currentExisting);
                        }
                        // cached buttons in split button
                        if (splitButton != null)
                        {
                            clearFromStacks.Add((InRowItemData)splitButton);
                        }


                        // Update source item visibility using updated data
                        currentExisting.IsEnabled = button.IsEnabled;
                        currentExisting.IsVisible = button.IsVisible;
                    }

                    // Map node
                    if (!string.IsNullOrEmpty(featureKey) && previousItem != null)
                    {
                        if (newStacks.TryGetValue(featureKey, out HashSet<InRowItemData> nodeList))
                        {
                            nodeList.Add((InRowItemData)previousItem);
                        }
                        else
                        {
                            newStacks.Add(featureKey, new HashSet<InRowItemData> {
                                (InRowItemData)previousItem
                            });
                        }
                    }
                }

                // Update stack arrangements
                ApplyStacks(panel, newStacks, clearFromStacks);

                // The panel stays enabled or visible when any configured button is. If none is
                // visible, the whole panel is hidden.
                panel.IsEnabled = Settings.Buttons.Exists(b => b.IsEnabled);
                panel.IsVisible = Settings.Buttons.Exists(b => b.IsVisible);
            }
        }

        /// <summary>
        /// For each stack key, this builds small copies of the collected items, groups the visible
        /// ones into row panels appended to the panel, and hides the originals. Earlier row copies
        /// of split-button items are hidden first through ClearInRowItems.
        /// </summary>
        private void ApplyStacks(RibbonPanel panel,
            Dictionary<string, HashSet<InRowItemData>> buttonStacks, HashSet<InRowItemData> clearFromStacks)
        {
            if (panel == null || buttonStacks == null)
            {
                return;
            }

            ClearInRowItems(panel, clearFromStacks);

            foreach (KeyValuePair<string, HashSet<InRowItemData>> stackList in buttonStacks)
            {
                Dictionary<RibbonSplitButton, List<RibbonButton>> splitDictionary
                    = new Dictionary<RibbonSplitButton, List<RibbonButton>>();
                // Each item is paired with its InRowItemData, so visibility can be read from the
                // data while the row holds the copy. A split button is rebuilt as a new split with
                // a suffixed name, and each of its button children is copied.
                List<Tuple<RibbonItem, InRowItemData>> ribbonItemList = stackList.Value.ToList().ConvertAll(sid =>
                {
                    Type existingItemType = sid.ExistingItemType;
                    if (existingItemType == typeof(RibbonButton))
                    {
                        return new Tuple<RibbonItem, InRowItemData>(
                            GetNewRibbonButtonForRowPanel((RibbonButton)sid), sid);
                    }
                    else if (existingItemType == typeof(RibbonSplitButton))
                    {
                        RibbonSplitButton split = new RibbonSplitButton
                        {
                            Name = $"{sid.Name}InRows{Guid.NewGuid().ToString("N").ToUpper()}",
                            Text = sid.ItemText,
                        };
                        List<RibbonButton> rbtnList = new List<RibbonButton>();
                        foreach (RibbonButton item in (sid.ExistingItem as RibbonSplitButton).Items
                            .Where(i => i is RibbonButton))
                        {
                            RibbonButton rowCopy = GetNewRibbonButtonForRowPanel(item);
                            rbtnList.Add(rowCopy);
                            split.Items.Add(rowCopy);
                        }
                        splitDictionary.Add(split, rbtnList);
                        return new Tuple<RibbonItem, InRowItemData>(split, sid);
                    }
                    return null;
                });

                // Only items whose data is visible are stacked. Hidden items get no row copy.
                List<List<RibbonItem>> stacks =
                    GetStackSequences(ribbonItemList.Where(t => t.Item2.IsVisible).ToList().ConvertAll(t => t.Item1));

                foreach (List<RibbonItem> ribbonItems in stacks)
                {
                    RibbonRowPanel row = new RibbonRowPanel();
                    for (int j = 0; j < ribbonItems.Count; j++)
                    {
                        // A RibbonRowBreak goes between items, so each item takes its own line
                        // within the row panel.
                        if (j > 0)
                        {
                            row.Items.Add(new RibbonRowBreak());
                        }

                        row.Items.Add(ribbonItems[j]);
                    }

                    panel.Source.Items.Add(row);
                }

                // With two or more items under one key, the originals are hidden so that only
                // their row copies show. A single item produces no row in GetStackSequences and
                // stays as it is.
                if (ribbonItemList.Count >= 2)
                {
                    foreach (InRowItemData item in stackList.Value)
                    {
                        item.IsEnabled = false;
                        item.IsVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// This hides row copies left from earlier runs that belong to the given items. It rebuilds
        /// the same name-plus-suffix pattern that GetNewRibbonButtonForRowPanel and ApplyStacks use
        /// when naming copies.
        /// </summary>
        private void ClearInRowItems(RibbonPanel panel, HashSet<InRowItemData> clearFromStacks)
        {
            if (panel == null || clearFromStacks == null || clearFromStacks.Count == 0)
            {
                return;
            }
            List<string> regexList = new List<string>();
            // This matches the 32-digit uppercase hexadecimal suffix that
            // Guid.ToString("N").ToUpper() produces.
            string regexMagicguid = @"[0-9A-F]{32}";

            // A null entry is dropped so the loop can read ExistingItemType from every remaining
            // entry.
            clearFromStacks.Remove(null);
            foreach (InRowItemData irid in clearFromStacks)
            {
                Type existingItemType = irid.ExistingItemType;
                if (existingItemType == typeof(RibbonButton))
                {
                    regexList.Add(irid.Name + "InRows" + regexMagicguid);
                }
                else if (existingItemType == typeof(RibbonSplitButton))
                {
                    regexList.Add(irid.Name + "InRows" + regexMagicguid);
                    // Every child of a split button gets a pattern too, besides the split button's
                    // own name.
                    foreach (RibbonItem child in (irid.ExistingItem as RibbonSplitButton).Items)
                    {
                        regexList.Add(child.Name + "InRows" + regexMagicguid);
                    }
                }
            }

            // The patterns are joined into one alternation, so an item is hidden if any single
            // pattern matches its Id, or its Name when it has no Id (a button's row copy carries
            // the suffix in its Id, a split button's row copy in its Name). The copies sit inside
            // the row panels ApplyStacks added to the panel, so the rows' items are searched.
            string regex = string.Join("|", regexList);
            if (!string.IsNullOrEmpty(regex))
            {
                foreach (RibbonItem item in panel.Source.Items.OfType<RibbonRowPanel>().SelectMany(row => row.Items)
                    .Where(item => (item.Id ?? item.Name) != null && Regex.IsMatch(item.Id ?? item.Name, regex)))
                {
                    item.IsEnabled = false;
                    item.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// This makes a small, horizontal copy of a button for use inside a row panel. It reuses
        /// the original's command parameter, command binding, tooltip, images and help, and copies
        /// its enabled and visible state at the moment of the call.
        /// </summary>
        private RibbonButton GetNewRibbonButtonForRowPanel(RibbonButton button)
        {
            // A fresh suffix is made on every call, so repeated runs never reuse an Id. Old copies
            // are found by pattern, not by exact Id.
            string text = System.Guid.NewGuid().ToString("N").ToUpper();
            return new RibbonButton
            {
                Id = button.Name + "InRows" + text,
                Name = button.Text,
                CommandParameter = button.CommandParameter,
                CommandHandlerBinding = button.CommandHandlerBinding,
                
                Text = button.Text,
                ShowText = true,
                Description = button.Description,
                ToolTip = button.ToolTip,
                Image = button.Image,
                LargeImage = button.LargeImage,
                HelpSource = button.HelpSource,

                IsEnabled = button.IsEnabled,
                IsVisible = button.IsVisible,

                Size = RibbonItemSize.Small,
            
                Orientation = Orientation.Horizontal,
            };
        }

        /// <summary>
        /// This splits items into rows of two or three, taking three while more than four remain or
        /// exactly three remain, and two otherwise. For example, 5 items give [3,2], 4 give [2,2],
        /// 6 give [3,3] and 7 give [3,2,2]. From two items upward no single item is ever left over.
        /// One item or none gives an empty list.
        /// </summary>
        private List<List<RibbonItem>> GetStackSequences(List<RibbonItem> stack)
        {
            List<RibbonItem> nodes = new List<RibbonItem>();
            nodes.AddRange(stack);
            List<List<RibbonItem>> stackSequences = new List<List<RibbonItem>>();
            int nodeCount = nodes.Count;
            while (nodeCount > 1)
            {
                int groupSize = (nodeCount > 4 || nodeCount == 3) ? 3 : 2;
                List<RibbonItem> row = new List<RibbonItem>();
                row.AddRange(nodes.Take(groupSize));
                nodes.RemoveRange(0, groupSize);
                stackSequences.Add(row);

                nodeCount = nodes.Count;
            }

            return stackSequences;
        }

        /// <summary>
        /// Create or add DalneNex tab into AutoCAD ribbon.
        /// </summary>
        private void CreateRibbonTab()
        {
            RibbonControl ribbon = Autodesk.Windows.ComponentManager.Ribbon;
            if (ribbon == null)
            {
                return;
            }
            // The active tab is saved before any tabs are added or activated, and
            // CreateRibbonPanel restores it.
            activeTab = ribbon.ActiveTab;

            // Create or override DalneNex tab
            foreach (string tabName in Settings.TabNames)
            {
                bool found = false;
                foreach (RibbonTab ribbonTab in ribbon.Tabs)
                {
                    // Tabs are matched by Title with an ordinal comparison. A new tab sets Name,
                    // Title and Id to the same string, so later Title or Name lookups find it.
                    if (string.Equals(ribbonTab.Title, tabName))
                    {
                        ribbonTabs.Add(ribbonTab);
                        found = true;

                        break;
                    }
                }

                if (found == false)
                {
                    RibbonTab newRibbonTab = new RibbonTab();
                    newRibbonTab.Name = tabName;
                    newRibbonTab.Title = tabName;
                    newRibbonTab.Id = tabName;
                    ribbonTabs.Add(newRibbonTab);
                    ribbon.Tabs.Add(newRibbonTab);
                }
            }
        }

        /// <summary>
        /// Returns true if all specified tabs exist in current ribbon
        /// </summary>
        public bool RibbonTabsExist(bool andAreVisible = true)
        {
            RibbonControl ribbon = Autodesk.Windows.ComponentManager.Ribbon;
            if (ribbon == null)
            {
                return false;
            }

            bool allRequestedTabsExist = true;
            bool allExistingTabsAreVisible = true;

            foreach (string tabName in Settings.TabNames)
            {
                bool tabExists = false;
                bool isVisible = false;
                foreach (RibbonTab ribbonTab in ribbon.Tabs)
                {
                    if (string.Equals(ribbonTab.Title, tabName))
                    {
                        tabExists = true;
                        isVisible = ribbonTab.IsVisible;

                        break;
                    }
                }

                allRequestedTabsExist &= tabExists;
                allExistingTabsAreVisible &= isVisible;
            }

            if (andAreVisible)
            {
                return allRequestedTabsExist && allExistingTabsAreVisible;
            }
            else
            {
                return allRequestedTabsExist;
            }
        }

        /// <summary>
        /// Create or add DalneNex panel into every created tab in AutoCAD ribbon.
        /// </summary>
        private RibbonPanel CreateRibbonPanel()
        {
            // This new panel is used only when no tab already holds a panel with the configured
            // title.
            RibbonPanel panel = new RibbonPanel();

            try
            {
                RibbonPanelSource panelSource = new RibbonPanelSource()
                {
                    Title = Settings.PanelName,
                };
                panel.Source = panelSource;

                foreach (RibbonTab ribbonTab in ribbonTabs)
                {
                    bool panelAlreadyExists = false;
                    if (ribbonTab != null)
                    {
                        ribbonTab.IsActive = true;
                        // The panel variable carries over between tabs. Once one tab's existing
                        // panel is found, a later tab without a match receives that same panel
                        // object, and the last panel chosen is returned.
                        foreach (RibbonPanel existingPanel in ribbonTab.Panels)
                        {
                            if (string.Equals(existingPanel.Source.Title, Settings.PanelName))
                            {
                                panel = existingPanel;
                                panelAlreadyExists = true;
                                break;
                            }
                        }

                        if (!panelAlreadyExists)
                        {
                            ribbonTab.Panels.Add(panel);
                        }

                        panel.IsVisible = true;
                    }
                }

                if (activeTab != null)
                {
                    // This restores the tab the user had active before the loop activated each
                    // plugin tab.
                    Autodesk.Windows.ComponentManager.Ribbon.ActiveTab = activeTab;
                }
            }
            catch (Exception)
            {
            }
            // Any exception is swallowed, and the panel chosen so far is returned, which may be
            // the new panel that was never added to a tab.
            return panel;
        }

        /// <summary>
        /// Set Ribbon Tab visibility
        /// </summary>
        /// <param name="isVisible">If this Tab should be visible or not</param>
        /// <returns>Returns result of changing visibility</returns>
        public static bool TrySetTabVisibility(string tabName, bool isVisible) =>
            TrySetTabVisibility(tabName, isVisible, out _);

        /// <summary>
        /// Set Ribbon Tab visibility with secondary result parameter value
        /// </summary>
        /// <param name="isVisible">If this Tab should be visible or not</param>
        /// <param name="valueChanged">In the end, was the value changed or remained the same</param>
        /// <returns>Returns result of changing visibility</returns>
        public static bool TrySetTabVisibility(string tabName, bool isVisible, out bool valueChanged)
        {
            bool isSet = false;
            valueChanged = false;
            try
            {
                // The tab is looked up by Name, while CreateRibbonTab and RibbonTabsExist match on
                // Title. A missing ribbon or an unknown name leaves the result false.
                RibbonTab tab = Autodesk.Windows.ComponentManager.Ribbon?.Tabs
                    .FirstOrDefault(rt => rt.Name == tabName);
                if (tab != null)
                {
                    bool before = tab.IsVisible;
                    tab.IsVisible = isVisible;
                    // Success is judged by reading the property back. valueChanged is true only
                    // when the set held and the value differed from the one before, and only that
                    // case is logged.
                    isSet = tab.IsVisible == isVisible;
                    valueChanged = isSet && !(before == isVisible);
                    if (isSet && before != isVisible)
                    {
                        ErrorUtils.LogMessage($"{tabName} is set " + $"{(isVisible ? "visible" : "hidden.")}",
                            ConnectErrorLevel.Debug);
                    }
                }
            }
            catch (Exception)
            {
                isSet = false;
            }
            return isSet;
        }

        /// <summary>
        /// Any failure while rescaling is logged as a warning and reported as false, so CreateUI
        /// goes on building buttons with the unscaled images.
        /// </summary>
        private bool TryFixTooltipLogoSize()
        {
            try
            {
                FixTooltipLogoSize();
                return true;
            }
            catch (Exception e)
            {
                ErrorUtils.LogMessage("Failed to scale tooltip logo image. " + e.ToString(),
                    ConnectErrorLevel.Warning);
                return false;
            }
        }

        private void FixTooltipLogoSize()
        {
            if (Settings?.Buttons == null)
            {
                return;
            }

            // Images are cast with "as Bitmap", so other Image types become null and are skipped.
            // Distinct and the == comparison below both work on references, so each bitmap
            // instance is processed once.
            foreach (Bitmap image in
                Settings.Buttons.ConvertAll(b => b.ToolTipImage as Bitmap)
                    .Distinct().Where(img => img != null).ToList())
            {
                IEnumerable<AutoCADButton> buttonsForImage = Settings.Buttons.Where(btn => btn.ToolTipImage == image);
                // Images no wider than the tooltip width are cloned, and wider ones are scaled
                // down to that width. In both cases every button sharing the original gets the
                // same new bitmap.
                Bitmap newImage = image.Width <= ButtonUtils.RibbonTooltipWidthPx
                    ? (Bitmap)image.Clone()
                    : ImageUtils.ScaleToFitWidth(image, ButtonUtils.RibbonTooltipWidthPx);
                foreach (AutoCADButton button in buttonsForImage)
                {
                    button.ToolTipImage = newImage;
                }
            }
        }
    }
}
