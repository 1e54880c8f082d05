/*
 * Owner-drawn drop-down list that shows one picture per item, with an optional text label.
 * Assigning ImagePathList adds its entries as the combo items and sizes the drop-down to fit them.
 * Each entry is either a file path, loaded as a Metafile when drawn, or a Bitmap used as is. On
 * each draw, GetSelectedImage resolves the item's image, the handler paints it with a gray frame,
 * and DrawLabel adds the ImageLabels entry at the same index.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Welvidor.Windows.Forms
{
    public class ImageComboBox : ComboBox
    {
        #region Attributes
        private List<string> _imageLabels = new List<string>();
        private List<object> _imagePathList = new List<object>();
        private int _imagePadding;
        #endregion
        #region Methods
        public ImageComboBox()
        {
            // Owner drawing sends painting to DrawItem and sizing to MeasureItem, and DropDownList
            // prevents typed text.
            DrawMode = DrawMode.OwnerDrawVariable;
            DrawItem += new DrawItemEventHandler(pictureCombo_DrawItemEvent);
            MeasureItem += new MeasureItemEventHandler(MeasureItemHandler);
            this.Dock = DockStyle.Fill;
            DropDownStyle = ComboBoxStyle.DropDownList;
        }
        private void setDropDownHeight()
        {
            if ((_imagePathList != null) && (_imagePathList.Count > 0))
            {
                // One row per entry plus 15 pixels: with ItemHeight 40 and 3 entries the height is
                // 135, and a null or empty list still reserves one row (55).
                DropDownHeight = ItemHeight * _imagePathList.Count;
            }
            else
            {
                DropDownHeight = ItemHeight;
            }
            DropDownHeight += 15;
        }
        private void pictureCombo_DrawItemEvent(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            Image img = GetSelectedImage(e.Index);
            if (img != null)
            {
                // The image is inset from the item's top-left corner by ImagePadding on both axes
                // and drawn at its own size, not scaled to the item bounds.
                System.Drawing.Point ptImage = new System.Drawing.Point(e.Bounds.X + _imagePadding, e.Bounds.Y + _imagePadding);
                e.Graphics.DrawImage(img, ptImage.X, ptImage.Y, img.Width, img.Height);
                Color color = System.Drawing.Color.Gray;
                e.Graphics.DrawRectangle(new Pen(new SolidBrush(color)), new Rectangle(ptImage, new System.Drawing.Size(img.Width, img.Height)));

                // Labels are matched by index, so items past the end of ImageLabels are drawn
                // without text.
                if (this.ImageLabels.Count > e.Index)
                {
                    DrawLabel(e, this.ImageLabels[e.Index]);
                }
                e.DrawFocusRectangle();
                // Metafiles are loaded from disk for each draw and disposed here, while Bitmaps
                // belong to the caller's list and stay alive.
                if (img is Metafile)
                {
                    img.Dispose();
                }
            }
        }
        private void DrawLabel(DrawItemEventArgs e, string pText)
        {
            SizeF measuredTextSize = e.Graphics.MeasureString(pText, this.Font);
            System.Drawing.Size textSize = new System.Drawing.Size((int)measuredTextSize.Width, (int)measuredTextSize.Height);

            // Centres the text horizontally, shifted 5 pixels left, with its bottom 10 pixels
            // above the item's bottom, then moves it into control coordinates; with bounds width
            // 200 and text width 60, x is 100 - 30 - 5 = 65.
            System.Drawing.Point point = new System.Drawing.Point(e.Bounds.Width / 2 - textSize.Width / 2 - 5, e.Bounds.Height - textSize.Height - 10);
            point.Offset(new System.Drawing.Point(e.Bounds.X, e.Bounds.Y));
            System.Drawing.Color textColor = System.Drawing.Color.Gray;
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                textColor = System.Drawing.Color.White;
            }
            Font font = new Font("Tahoma", 10);
            e.Graphics.DrawString(pText, font, new SolidBrush(textColor), point);

        }
        private Image GetSelectedImage(int pSelectedIndex)
        {
            string filePath = "";
            // No item (-1), a null list or an index past the end gives null, so only the
            // background is painted.
            if ((pSelectedIndex == -1) || (_imagePathList == null) || (pSelectedIndex >= _imagePathList.Count))
            {
                return null;
            }
            object image = _imagePathList[pSelectedIndex];
            if (image is string)
            {
                filePath = image as string;
                if (File.Exists(filePath))
                {
                    return new Metafile(filePath); ;
                }
                return null;
            }
            else if (image is Bitmap)
            {
                return (image as Bitmap);
            }
            return null;
        }
        #endregion

        #region Event Hnd
        private void MeasureItemHandler(object sender, MeasureItemEventArgs e)
        {
            e.ItemHeight = ItemHeight;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets the image padding.
        /// </summary>
        /// <value>The image padding.</value>
        public int ImagePadding
        {
            get { return _imagePadding; }
            set { _imagePadding = value; }
        }
        /// <summary>
        /// Gets or sets the image labels.
        /// </summary>
        /// <value>The image labels.</value>
        public List<string> ImageLabels
        {
            get { return _imageLabels; }
            set { _imageLabels = value; }
        }
        public List<object> ImagePathList
        {
            get { return _imagePathList; }
            set
            {
                // Entries are appended to Items without clearing earlier ones, and the drop-down
                // height is recomputed even for null.
                _imagePathList = value;
                if (_imagePathList != null)
                {
                    this.Items.AddRange(_imagePathList.ToArray());
                }
                this.setDropDownHeight();
            }
        }
        #endregion 
    }
}
