using System;
using System.Windows;
using System.Windows.Controls;

namespace DalneNex.Connect.Common.TalleLor.Controls
{
    /// <summary>
    /// Represents a panel that arranges its child elements in a wrap layout.
    /// </summary>
    public class AlignableWrapPanel : Panel
    {
        /// <summary>
        /// Gets or sets the horizontal content alignment for this control and all of its children.
        /// </summary>
        public HorizontalAlignment HorizontalContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        /// <summary>
        /// Represents the DependencyProperty for the HorizontalContentAlignment property of the AlignableWrapPanel control.
        /// </summary>
        public static readonly DependencyProperty HorizontalContentAlignmentProperty =
           DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment),
              typeof(AlignableWrapPanel), new FrameworkPropertyMetadata(HorizontalAlignment.Left,
              FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Measures the desired size of the AlignableWrapPanel and its child elements.
        /// </summary>
        /// <param name="constraint">Size constraint.</param>
        /// <returns>Size that fits within the given constraint.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // The line breaking here mirrors ArrangeOverride. Change both together, or the desired
            // size will not match the lines actually arranged.
            var lineSize = new Size();
            var panelSize = new Size();

            var children = InternalChildren;
            for (var i = 0; i < children.Count; ++i)
            {
                var child = children[i];

                // Each child is measured against the full constraint, not the remaining width, so
                // it reports its natural size.
                child.Measure(constraint);
                var sz = child.DesiredSize;

                // For example, with a panel 500 wide and tiles 220 wide, two tiles fit (440) and
                // the third starts a new line.
                if (lineSize.Width + sz.Width > constraint.Width)           //need to break
                {
                    panelSize.Width = Math.Max(lineSize.Width, panelSize.Width);
                    panelSize.Height += lineSize.Height;
                    lineSize = sz;

                    // A child wider than the panel takes a line of its own, and the next child
                    // starts a fresh line.
                    if (sz.Width > constraint.Width)                        //element width is bigger then panel width
                    {
                        panelSize.Width = Math.Max(sz.Width, panelSize.Width);
                        panelSize.Height += sz.Height;
                        lineSize = new Size();
                    }
                }
                else                                                      //continue to accumulate a line
                {
                    lineSize.Width += sz.Width;
                    lineSize.Height = Math.Max(sz.Height, lineSize.Height);
                }
            }
            // This adds the last line, which the loop never closes.
            panelSize.Width = Math.Max(lineSize.Width, panelSize.Width);
            panelSize.Height += lineSize.Height;
            return panelSize;
        }

        /// <summary>
        /// Overrides the ArrangeOverride method of the Panel class to customize the layout of the AlignableWrapPanel.
        /// </summary>
        /// <param name="arrangeBounds">A Size structure that represents the bounds of the area in which the child elements should be arranged.</param>
        /// <returns>A Size structure that represents the size of the arranged child elements.</returns>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var start = 0;

            //this is the size of the current "line" of elements being formatted based on
            //the accumulated size of each element within the line
            var lineSize = new Size();
            double y = 0;
            var children = InternalChildren;

            for (var i = 0; i < children.Count; i++)
            {
                var sz = children[i].DesiredSize;

                if (lineSize.Width + sz.Width > arrangeBounds.Width)            //need to break
                {
                    ArrangeLine(y, lineSize, arrangeBounds.Width, start, i);
                    y += lineSize.Height;
                    lineSize = sz;
                    // start marks the first child of the line now being accumulated.
                    start = i;

                    if (sz.Width > arrangeBounds.Width)                       //element width is bigger then panel width
                    {
                        // The oversized child is placed alone; the next child starts a fresh line.
                        ArrangeLine(y, sz, arrangeBounds.Width, i, i + 1);
                        y += sz.Height;
                        lineSize = new Size();
                        start = i + 1;
                    }
                }
                else                                                            //continue to accumulate a line
                {
                    lineSize.Width += sz.Width;
                    lineSize.Height = Math.Max(sz.Height, lineSize.Height);
                }
            }
            // This arranges the trailing line and is skipped when the last child was oversized and
            // already placed.
            if (start < children.Count)
            {
                ArrangeLine(y, lineSize, arrangeBounds.Width, start, children.Count);
            }

            // The full bounds are returned whatever the content size.
            return arrangeBounds;
        }

        /// <summary>
        /// Arranges the children of the AlignableWrapPanel within a specified line.
        /// </summary>
        /// <param name="y">The vertical offset of the line to arrange the children within.</param>
        /// <param name="lineSize">The size of the line to arrange the children within.</param>
        /// <param name="boundsWidth">The width of the bounds within which the line to arrange the children within is positioned.</param>
        /// <param name="start">The starting index of the children to arrange within the line.</param>
        /// <param name="end">The ending index of the children to arrange within the line.</param>
        private void ArrangeLine(double y, Size lineSize, double boundsWidth, int start, int end)
        {
            double x = 0;
            if (HorizontalContentAlignment == HorizontalAlignment.Center)
            {
                // For example, bounds 500 and a line 440 wide give x = 30 for Center and 60 for
                // Right. An oversized child gives a negative x.
                x = (boundsWidth - lineSize.Width) / 2;
            }
            else if (HorizontalContentAlignment == HorizontalAlignment.Right)
            {
                x = boundsWidth - lineSize.Width;
            }
            var children = InternalChildren;
            for (var i = start; i < end; ++i)
            {
                var child = children[i];
                // Every child gets the line's height, so shorter tiles are stretched to the
                // tallest one in the line.
                child.Arrange(new Rect(x, y, child.DesiredSize.Width, lineSize.Height));
                x += child.DesiredSize.Width;
            }
        }
    }
}
