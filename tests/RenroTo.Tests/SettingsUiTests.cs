/*
 * Drives the settings dialog through its static facade, and draws one item of the image combo box
 * onto a bitmap. The dialog test needs InitDialog before the form is fetched, a Shown handler
 * attached before StartDialog shows the form, and GetParams afterwards to read the choice. The
 * drawing test checks one pixel of the image and scans the caption area.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using McUserSettingsUi;
using Welvidor.Windows.Forms;
using Xunit;

namespace RenroTo.Tests
{
    public class SettingsUiTests
    {
        [Fact]
        public void The_settings_facade_shows_the_settings_and_returns_the_chosen_language()
        {
            CSimpleInterface.InitDialog(new Dictionary<int, string> { { 1, "English" }, { 2, "Suomi" } }, new List<string> { "Cloud EU", "Cloud US" });
            // GetInstance gives the form that the facade shows, so the handler attached here runs
            // once StartDialog opens it.
            MainFrm form = MainFrm.GetInstance();
            string shownLanguage = null;
            form.Shown += (sender, e) =>
            {
                // The language list is found by its item "Suomi". Language 1 is expected to show
                // as "English", the name paired with key 1 in the dictionary given to InitDialog.
                ComboBox languages = form.Controls.OfType<ComboBox>().Single(c => c.Items.Contains("Suomi"));
                shownLanguage = (string)languages.SelectedItem;
                languages.SelectedItem = "Suomi";
                // Clicking the accept button closes the dialog, and StartDialog then returns, with
                // 0 expected.
                form.AcceptButton.PerformClick();
            };

            int result = CSimpleInterface.StartDialog(new SettingsParams { Language = 1, OnlineProductDbLocationDesc = "Cloud US" });

            Assert.Equal(0, result);
            Assert.Equal("English", shownLanguage);
            Assert.Equal(2, CSimpleInterface.GetParams().Language);
            Assert.Equal("Cloud US", CSimpleInterface.GetParams().OnlineProductDbLocationDesc);
        }

        /// <summary>
        /// OnDrawItem is protected, so this subclass exposes it for the test.
        /// </summary>
        private class DrawableImageComboBox : ImageComboBox
        {
            public void Draw(DrawItemEventArgs e) => OnDrawItem(e);
        }

        [Fact]
        public void The_image_combo_box_draws_an_items_image_and_caption()
        {
            var image = new Bitmap(20, 10);
            using (Graphics g = Graphics.FromImage(image))
                g.Clear(Color.Red);
            using (var combo = new DrawableImageComboBox { ImagePadding = 2, ItemHeight = 60 })
            using (var canvas = new Bitmap(120, 60))
            using (Graphics graphics = Graphics.FromImage(canvas))
            {
                combo.ImagePathList = new List<object> { image };
                combo.ImageLabels = new List<string> { "Ribbon" };
                graphics.Clear(Color.White);

                combo.Draw(new DrawItemEventArgs(graphics, combo.Font, new Rectangle(0, 0, 120, 60), 0, DrawItemState.None, Color.Black, Color.White));

                // The point (10, 7) falls inside the 20 by 10 red image when the image is drawn
                // near the item's top left corner with a padding of 2.
                Assert.Equal(Color.Red.ToArgb(), canvas.GetPixel(10, 7).ToArgb());
                // Rows 25 to 59, below the image, are scanned for any pixel that is not white.
                // This shows a caption was drawn without depending on the exact glyph pixels.
                bool captionDrawn = Enumerable.Range(0, 120).SelectMany(x => Enumerable.Range(25, 35).Select(y => canvas.GetPixel(x, y)))
                    .Any(p => p.ToArgb() != Color.White.ToArgb());
                Assert.True(captionDrawn);
            }
        }
    }
}
