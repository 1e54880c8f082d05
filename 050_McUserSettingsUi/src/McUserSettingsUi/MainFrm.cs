// The user settings dialog behind CSimpleInterface: the user interface language and the online product database location.
namespace McUserSettingsUi
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// One dialog is shared through GetInstance. Set Languages and OnlineDbLocations before Params,
    /// because the Params setter picks its selections by position in those lists.
    /// </summary>
    public class MainFrm : Form
    {
        /// <summary>
        /// Created on the first GetInstance call and reused after that, so control contents and
        /// selections carry over from one showing to the next.
        /// </summary>
        private static MainFrm m_Instance;

        private readonly ComboBox m_LanguageCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly ComboBox m_DbLocationCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly CheckBox m_ReloadCheck = new CheckBox { Text = "Reload the user interface on start-up", Dock = DockStyle.Top };
        private readonly Button m_OkButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
        private readonly Button m_CancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };

        private SettingsParams m_Params = new SettingsParams();
        private Dictionary<int, string> m_Languages = new Dictionary<int, string>();

        /// <summary>
        /// Docked controls are laid out from the last added to the first. Adding them in reverse
        /// order therefore puts the Language label at the top and the reload check last. At the
        /// bottom, OK sits below Cancel.
        /// </summary>
        private MainFrm()
        {
            Text = "Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(m_ReloadCheck);
            Controls.Add(m_DbLocationCombo);
            Controls.Add(new Label { Text = "Online product database", Dock = DockStyle.Top });
            Controls.Add(m_LanguageCombo);
            Controls.Add(new Label { Text = "Language", Dock = DockStyle.Top });
            Controls.Add(m_CancelButton);
            Controls.Add(m_OkButton);
            // Enter and Esc press these buttons. Because each button has a DialogResult, clicking
            // one closes a modal showing with that result.
            AcceptButton = m_OkButton;
            CancelButton = m_CancelButton;
            // Only OK writes the choices back. Cancel leaves m_Params as it was.
            m_OkButton.Click += (sender, e) => StoreParams();
        }

        public static MainFrm GetInstance()
        {
            return m_Instance ?? (m_Instance = new MainFrm());
        }

        /// <summary>Language ids with their names.</summary>
        public Dictionary<int, string> Languages
        {
            get { return m_Languages; }
            set
            {
                // A null value becomes an empty dictionary. Combo position i stands for the i-th
                // key. With {1:"English", 3:"German"}, position 1 maps to key 3.
                m_Languages = value ?? new Dictionary<int, string>();
                m_LanguageCombo.Items.Clear();
                m_LanguageCombo.Items.AddRange(m_Languages.Values.Cast<object>().ToArray());
            }
        }

        /// <summary>Descriptions of the online product database locations.</summary>
        public List<string> OnlineDbLocations
        {
            set
            {
                m_DbLocationCombo.Items.Clear();
                m_DbLocationCombo.Items.AddRange((value ?? new List<string>()).Cast<object>().ToArray());
            }
        }

        /// <summary>The settings shown by the dialog; OK writes the choices back into them.</summary>
        public SettingsParams Params
        {
            get { return m_Params; }
            set
            {
                m_Params = value ?? new SettingsParams();
                // IndexOf gives -1 for a language that isn't listed, and SelectedIndex -1 clears
                // the selection.
                m_LanguageCombo.SelectedIndex = m_Languages.Keys.ToList().IndexOf(m_Params.Language);
                // A null description is looked up as the empty string, so it usually matches
                // nothing and leaves the combo unselected.
                m_DbLocationCombo.SelectedIndex = m_DbLocationCombo.Items.IndexOf(m_Params.OnlineProductDbLocationDesc ?? string.Empty);
                m_ReloadCheck.Checked = m_Params.ReloadUIOnStartUp;
            }
        }

        private void StoreParams()
        {
            // When nothing is selected, the earlier value stays in place.
            if (m_LanguageCombo.SelectedIndex >= 0)
            {
                // ElementAt walks the keys in the same order that the Values used to fill the
                // combo were enumerated.
                m_Params.Language = m_Languages.Keys.ElementAt(m_LanguageCombo.SelectedIndex);
            }
            if (m_DbLocationCombo.SelectedIndex >= 0)
            {
                m_Params.OnlineProductDbLocationDesc = (string)m_DbLocationCombo.SelectedItem;
            }
            m_Params.ReloadUIOnStartUp = m_ReloadCheck.Checked;
        }
    }
}
