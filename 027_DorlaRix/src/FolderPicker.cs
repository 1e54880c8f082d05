using System.Windows.Forms;

namespace DorlaRix
{
    /// <summary>
    /// Asks the user for a folder in a folder dialog.
    /// </summary>
    class FolderPicker
    {
        /// <summary>
        /// The folder the user chose; empty until the dialog ends with OK.
        /// </summary>
        public string ResultPath { get; private set; } = string.Empty;

        /// <summary>
        /// Shows the dialog modally; true when the user chose a folder.
        /// </summary>
        public bool? ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }

                ResultPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
