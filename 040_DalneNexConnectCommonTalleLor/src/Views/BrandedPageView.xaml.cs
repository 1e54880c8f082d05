/*
 * Builds the branded page: one button per visible, enabled feature of the module, plus a "recently
 * used" row restored from a saved setting and kept in step with the view model's collection
 * afterwards. Each button's command sends its feature key to the view model. The look of each
 * button comes from a control template parsed from a XAML string, built from text values kept in
 * that button's Resources, and rebuilt on load and on hover. Typing in the search box hides the
 * main buttons whose caption does not contain the typed text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using BelviLix.Plugins;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.TalleLor.ViewModels;
using RenriRix.Enums;

namespace DalneNex.Connect.Common.TalleLor.Views
{
    /// <summary>
    /// Represents a view for a branded page in DalneNex.Connect.Common.TalleLor.Views namespace.
    /// </summary>
    public partial class BrandedPageView : Page
    {
        /// <summary>
        /// Gets or sets the view model for the branded page.
        /// </summary>
        /// <value>
        /// The view model for the branded page.
        /// </value>
        public BrandedPageViewModel BrandedPageVM { get; set; }

        /// <summary>
        /// BrandedPageView constructor.
        /// </summary>
        public BrandedPageView()
        {
            InitializeComponent();
            // The view model must exist before CreateButton runs, because every button binds to
            // its BrandedSearchCommand.
            BrandedPageVM = new BrandedPageViewModel(Dispatcher);
            BrandedPageTitle.Content = Common.Resources.BrandedPageTitle;
            BrandedSearchRecentlyUsedLabel.Content = Common.Resources.BrandedPageRecentlyUsedLabel + ":";
            BrandedPageSearchLabel.Content = Common.Resources.BrandedPageSearchLabel + ":";
            var featureInfos = BrandedPageVM.GetBrandedFeatureInfos();
            // Buttons are added in FeatureName order, so the main panel lists features by caption.
            featureInfos = featureInfos.OrderBy(x => x.FeatureName).ToList();
            for (var i = 0; i < featureInfos.Count; i++)
            {
                if (featureInfos[i].IsVisible && featureInfos[i].IsEnabled)
                {
                    BrandedButtonWrapPanel.Children.Add(CreateButton(featureInfos[i]));
                }
            }
            // If the setting is missing or empty, the recently used grid and row keep whatever
            // state the XAML gives them.
            if (RenriRix.SettingsManager.TryGetSetting(Setting.RecentlyUsedCommands, out string recentlyUsed))
            {
                if (!string.IsNullOrEmpty(recentlyUsed))
                {
                    BrandedPageVM.RecentlyUsedButtonsFeatureInfos = JSonSerializeUtils.DeserializeObject<ObservableCollection<ConnectFeatureInfo>>(recentlyUsed);
                    if (BrandedPageVM.RecentlyUsedButtonsFeatureInfos.Count > 0)
                    {
                        var shownFeatureInfos = new List<ConnectFeatureInfo>();
                        // Only the first five stored entries are checked, so at most five buttons
                        // are shown even if later entries would match.
                        for (var i = 0; i < BrandedPageVM.RecentlyUsedButtonsFeatureInfos.Count && i < 5; i++)
                        {
                            // A stored entry is shown only if its key matches a current branded
                            // feature that is currently visible and enabled.
                            if (featureInfos.Any(x => x.Key == BrandedPageVM.RecentlyUsedButtonsFeatureInfos[i].Key &&
                                                      x.IsVisible && x.IsEnabled))
                            {
                                shownFeatureInfos.Add(BrandedPageVM.RecentlyUsedButtonsFeatureInfos[i]);
                                BrandedRecentlyUsedButtonWrapPanel.Children.Add(CreateButton(BrandedPageVM.RecentlyUsedButtonsFeatureInfos[i]));
                                BrandedSearchRecentlyUsedGrid.Visibility = Visibility.Visible;
                                BrandedPageGrid.RowDefinitions[0].Height = GridLength.Auto;
                            }
                        }
                        // The collection is replaced by just the entries that got a button, so
                        // collection index i and panel child i refer to the same feature, which
                        // the index-based handlers below rely on.
                        BrandedPageVM.RecentlyUsedButtonsFeatureInfos = new ObservableCollection<ConnectFeatureInfo>(shownFeatureInfos);
                    }
                    else
                    {
                        BrandedSearchRecentlyUsedGrid.Visibility = Visibility.Collapsed;
                        // Row 0 is set to zero height so the hidden recently used area takes no
                        // space.
                        BrandedPageGrid.RowDefinitions[0].Height = new GridLength(0);
                    }
                }
            }
            // Covers a missing or empty setting, so the handler below always has a collection to
            // attach to.
            if (BrandedPageVM.RecentlyUsedButtonsFeatureInfos == null)
            {
                BrandedPageVM.RecentlyUsedButtonsFeatureInfos = new ObservableCollection<ConnectFeatureInfo>();
            }
            // The handler is attached to the final collection instance; assigning a new collection
            // to RecentlyUsedButtonsFeatureInfos later would leave the panel out of step.
            BrandedPageVM.RecentlyUsedButtonsFeatureInfos.CollectionChanged += (object sender, NotifyCollectionChangedEventArgs args) =>
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // Dispatcher.Invoke runs the panel change on the page's UI thread,
                        // whichever thread changed the collection.
                        Dispatcher.Invoke(() => AddToRecentlyUsed(BrandedPageVM.RecentlyUsedButtonsFeatureInfos[args.NewStartingIndex]));
                        break;
                    case NotifyCollectionChangedAction.Move:
                        Dispatcher.Invoke(() => MoveInRecentlyUsed(args.OldStartingIndex));
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        Dispatcher.Invoke(() => RemoveFromRecentlyUsed(args.OldStartingIndex));
                        break;
                }
            };
        }

        private void AddToRecentlyUsed(ConnectFeatureInfo feature)
        {
            // The new button always goes first in the panel, while the feature itself is read at
            // the event's NewStartingIndex.
            BrandedRecentlyUsedButtonWrapPanel.Children.Insert(0, CreateButton(feature));
            if (BrandedRecentlyUsedButtonWrapPanel.Children.Count > 5)
            {
                // The collection item is dropped at index 5 and the Remove handler drops the panel
                // child there, keeping at most five entries and the two sides aligned.
                BrandedPageVM.RecentlyUsedButtonsFeatureInfos.RemoveAt(5);
            }
            BrandedSearchRecentlyUsedGrid.Visibility = Visibility.Visible;
            // Showing the grid and resizing row 0 here covers a page that started with no recently
            // used entries.
            BrandedPageGrid.RowDefinitions[0].Height = GridLength.Auto;
        }

        private void MoveInRecentlyUsed(int index)
        {
            // The button at the move's old index is taken out and placed first; the event's new
            // index is not used.
            var buttonToMove = BrandedRecentlyUsedButtonWrapPanel.Children[index];
            BrandedRecentlyUsedButtonWrapPanel.Children.RemoveAt(index);
            BrandedRecentlyUsedButtonWrapPanel.Children.Insert(0, buttonToMove);
        }

        private void RemoveFromRecentlyUsed(int index)
        {
            BrandedRecentlyUsedButtonWrapPanel.Children.RemoveAt(index);
        }

        private Button CreateButton(ConnectFeatureInfo feature)
        {
            // CommandParameter carries the key so the view model can look the feature up again;
            // null values become empty strings.
            var button = new Button()
            {
                Content = feature.FeatureName ?? "",
                Name = feature.Key ?? "",
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Command = BrandedPageVM.BrandedSearchCommand,
                CommandParameter = feature.Key ?? "",
                Padding = new Thickness(3)
            };

            // These resources are plain strings that ButtonTemplate inserts into its XAML text, so
            // they must stay valid as XAML attribute values.
            button.Resources.Add("IconUrl", feature.IconUrl ?? "");
            button.Resources.Add("FeatureName", feature.FeatureName ?? "");

            button.Resources.Add("BorderColor", "Transparent");
            // BorderX and BorderY give the gradient origin of the border brush, near the lower
            // right corner by default.
            button.Resources.Add("BorderX", "0.9");
            button.Resources.Add("BorderY", "0.9");

            // The template is set when the button loads, and hover swaps the border color and
            // rebuilds it.
            button.Loaded += Button_Loaded;
            button.MouseEnter += OnMouseEnterHandler;
            button.MouseLeave += OnMouseLeaveHandler;

            return button;
        }

        private static ControlTemplate ButtonTemplate(Button button)
        {
            // A new template is parsed on every call, so changes to the button's resources show
            // only when this runs again.
            return
                (ControlTemplate)
                    System.Windows.Markup.XamlReader.Parse(
                       ("<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' TargetType ='Button'>" +
                       "<Border Name='border1' Margin='10' BorderThickness='0 0 1 1'>" +
                       "<Border.BorderBrush>" +
                       string.Format("<RadialGradientBrush RadiusX='5' RadiusY='5' GradientOrigin='{0},{1}'>", button.Resources["BorderX"], button.Resources["BorderY"]) +
                       string.Format("<GradientStop Color='{0}' Offset='0'></GradientStop>", button.Resources["BorderColor"]) +
                       "<GradientStop Color='Transparent' Offset='0.2'></GradientStop>" +
                       "</RadialGradientBrush>" +
                       "</Border.BorderBrush>" +
                       "<Grid Height='140' Width='200' Background='WhiteSmoke'>" +
                       "<Grid.RowDefinitions>" +
                       "<RowDefinition Height='*'></RowDefinition>" +
                       "</Grid.RowDefinitions>" +
                             string.Format("<Image Source='{0}' Height='100' Width='180'/>", button.Resources["IconUrl"]) +
                             "<TextBlock Height='160' Width='200' Background='Transparent'/>" +
                       "</Grid>" +
                       "</Border>" +
                       "</ControlTemplate>").Replace("&", "&amp;"));
        }

        private void Button_Loaded(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
            {
                return;
            }
            button.Template = ButtonTemplate(button);
            // ApplyTemplate builds the new visual tree at once instead of waiting for the next
            // layout pass.
            button.ApplyTemplate();
        }

        private void OnMouseEnterHandler(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;
            button.Resources["BorderColor"] = "Gray";
            // Replacing the template is what makes the new gray border color visible.
            button.Template = ButtonTemplate(button);
        }

        private void OnMouseLeaveHandler(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
            {
                return;
            }
            button.Resources["BorderColor"] = "Transparent";
            button.Template = ButtonTemplate(button);
        }

        private void OnMouseMoveHandler(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;
            var position = e.GetPosition(button);
            var x = position.X;
            var y = position.Y;

            // Pointer position as a fraction of the button size; for x = 50 on a 200 wide button
            // this gives 0.25.
            double xProp = x / button.ActualWidth;
            double yProp = y / button.ActualHeight;

            string xPropText = xProp.ToString(CultureInfo.InvariantCulture);
            // The digits before the dot are cut and a "0" put back, so 0.3333333333333333 becomes
            // ".3333333333333333" and then "0.3333333333333333".
            xPropText = xPropText.Remove(0, xPropText.IndexOf('.'));
            xPropText = xPropText.Insert(0, "0");
            if (xPropText.Length > 4) //0.xxx
            {
                // Keeps the first four characters, so "0.3333333333333333" ends as "0.33".
                xPropText = xPropText.Remove(4);
            }

            string yPropText = yProp.ToString(CultureInfo.InvariantCulture);
            yPropText = yPropText.Remove(0, xPropText.IndexOf('.'));
            yPropText = yPropText.Insert(0, "0");
            if (yPropText.Length > 4) //0.xxx
            {
                yPropText = yPropText.Remove(4);
            }

            // These values take effect only when ButtonTemplate next runs, since the template
            // reads them as text when it is parsed.
            button.Resources["BorderX"] = xPropText;
            button.Resources["BorderY"] = yPropText;
            button.UpdateLayout();
        }

        private void BrandedPageView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var thisView = sender as BrandedPageView;
            if (thisView == null)
            {
                return;
            }
            // Both panels get the page width as their width, so their measure constraint makes the
            // buttons wrap at the page edge.
            BrandedButtonWrapPanel.Width = thisView.ActualWidth;
            BrandedRecentlyUsedButtonWrapPanel.Width = thisView.ActualWidth;
        }

        private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }
            // Hides every button whose caption does not contain the text, comparing lowercase
            // forms; empty text matches all captions, so clearing the box shows every button.
            BrandedButtonWrapPanel.Children.OfType<Button>().Except(
                BrandedButtonWrapPanel.Children.OfType<Button>().Where(
                    x => x.Content.ToString().ToLower().Contains(textBox.Text.ToLower()))
                    .ToList()).ToList().ForEach((b => b.Visibility = Visibility.Collapsed));
            // Matching buttons are made visible again, undoing an earlier filter.
            BrandedButtonWrapPanel.Children.OfType<Button>().Where(
                x => x.Content.ToString().ToLower().Contains(textBox.Text.ToLower())).ToList().ForEach(
                b => b.Visibility = Visibility.Visible);
        }
    }
}
