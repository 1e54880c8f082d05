/*
 * Copies identity, command parameter, text, images, key tip, size, orientation, help and tooltip
 * settings from one Autodesk ribbon button onto another, so an existing button takes on the
 * other's content.
 */
using Autodesk.Windows;

namespace DalneNex.Connect.AutoCAD.Extensions
{
    public static class RibbonButtonExtensions
    {
        /// <summary>
        /// Updates target RibbonButton's data with given data RibbonButton's data.
        /// </summary>
        public static void UpdateButtonData(this RibbonButton button, RibbonButton data)
        {
            // Each line is a plain property set from data onto button, and properties not listed
            // here keep their old values on the target.
            button.Id = data.Id;
            button.Name = data.Name;
            button.CommandParameter = data.CommandParameter;

            button.Text = data.Text;
            button.Description = data.Description;

            button.ShowText = data.ShowText;
            button.ShowImage = data.ShowImage;
            button.LargeImage = data.LargeImage;
            button.Image = data.Image;
            button.KeyTip = data.KeyTip;

            button.Size = data.Size;
            button.Orientation = data.Orientation;

            button.HelpSource = data.HelpSource;
            button.ToolTip = data.ToolTip;
            button.IsToolTipEnabled = data.IsToolTipEnabled;
        }
    }



}
