/*
 * Wraps an existing ribbon item so its text, description, tooltip, enabled and visible flags can
 * be read and set through one type, and its images, rich tooltip and help link through the button
 * behind it. Implicit conversions let ribbon items be passed where the wrapper is expected and
 * back again.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Autodesk.Windows;

namespace DalneNex.Connect.AutoCAD.Settings
{
    /// <summary>
    /// Wraps an existing ribbon item
    /// </summary>
    public class InRowItemData
    {
        #region Public properties

        /// <summary>
        /// Null when no item is wrapped; the pass-through properties below read ExistingItem
        /// without a null check and throw in that case.
        /// </summary>
        public Type ExistingItemType
        {
            get { return ExistingItem?.GetType(); }
        }

        public RibbonItem ExistingItem { get; set; }

        /// <summary>
        /// Resolves the button by exact type: a plain RibbonButton is returned as is, a
        /// RibbonSplitButton yields its first RibbonButton child, and any other type, including
        /// other RibbonButton subclasses, yields null, which makes Image, LargeImage, RibbonToolTip
        /// and HelpSource throw.
        /// </summary>
        private RibbonButton ExistingRibbonButton
        {
            get
            {
                var itemType = ExistingItemType;
                if (itemType != null)
                {
                    if (itemType == typeof(RibbonButton))
                    {
                        return ExistingItem as RibbonButton;
                    }
                    if (itemType == typeof(RibbonSplitButton))
                    {
                        var splitButton = ExistingItem as RibbonSplitButton;
                        var firstButton = splitButton?.Items.FirstOrDefault(i => i is RibbonButton);
                        return firstButton as RibbonButton;
                    }
                }
                return null;
            }
        }

        public string Name
        {
            get { return ExistingItem.Name; }
        }

        public string ItemText
        {
            get { return ExistingItem.Text; }
            set { ExistingItem.Text = value; }
        }

        public string LongDescription
        {
            get { return ExistingItem.Description; }
            set { ExistingItem.Description = value; }
        }

        public string ToolTip
        {
            // Returns null when the tooltip is a RibbonToolTip rather than a string; read those
            // through RibbonToolTip.
            get { return ExistingItem.ToolTip as string; }
            set { ExistingItem.ToolTip = value; }
        }

        public bool IsEnabled
        {
            get { return ExistingItem.IsEnabled; }
            set { ExistingItem.IsEnabled = value; }
        }

        public bool IsVisible
        {
            get { return ExistingItem.IsVisible; }
            set { ExistingItem.IsVisible = value; }
        }

        public ImageSource Image
        {
            get { return ExistingRibbonButton.Image; }
            set { ExistingRibbonButton.Image = value; }
        }

        public ImageSource LargeImage
        {
            get { return ExistingRibbonButton.LargeImage; }
            set { ExistingRibbonButton.LargeImage = value; }
        }

        public RibbonToolTip RibbonToolTip
        {
            // For a split button these image, tooltip and help properties act on its first button,
            // not on the split button itself.
            get { return ExistingRibbonButton.ToolTip as RibbonToolTip; }
            set { ExistingRibbonButton.ToolTip = value; }
        }

        public Uri HelpSource
        {
            get { return ExistingRibbonButton.HelpSource; }
            set { ExistingRibbonButton.HelpSource = value; }
        }

        #endregion

        #region Conversions

        public static implicit operator InRowItemData(RibbonItem button)
        {
            return new InRowItemData { ExistingItem = button };
        }

        public static implicit operator InRowItemData(RibbonButton button)
        {
            return new InRowItemData { ExistingItem = button };
        }

        public static implicit operator InRowItemData(RibbonSplitButton button)
        {
            return new InRowItemData { ExistingItem = button };
        }

        /// <summary>
        /// Unwraps back to the underlying item, so a wrapper can be used wherever a RibbonItem is
        /// expected.
        /// </summary>
        public static implicit operator RibbonItem(InRowItemData item)
        {
            return item.ExistingItem;
        }

        /// <summary>
        /// Explicit casts use as, so a wrapper holding another item type converts to null instead
        /// of throwing.
        /// </summary>
        public static explicit operator RibbonButton(InRowItemData item)
        {
            return item.ExistingItem as RibbonButton;
        }

        public static explicit operator RibbonSplitButton(InRowItemData item)
        {
            return item.ExistingItem as RibbonSplitButton;
        }

        #endregion

        /// <summary>
        /// Wrappers around the same item share its hash code; without an item the wrapper's own
        /// identity hash is used.
        /// </summary>
        public override int GetHashCode()
        {
            return ExistingItem?.GetHashCode() ?? base.GetHashCode();
        }
    }
}
