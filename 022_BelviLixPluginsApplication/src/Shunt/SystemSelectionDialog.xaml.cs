/*
 * Modal window listing heating systems in a combo box. OK with a selection stores the chosen
 * system's ID and closes with DialogResult true. OK without a selection shows a prompt, and Cancel
 * closes with no result.
 */
using System.Collections.Generic;
using System.Windows;
using BelviLix.Plugins.Models;

namespace BelviLix.Plugins.Application.Shunt
{
    public partial class SystemSelectionDialog : Window
    {
        public SystemSelectionDialog(string applicationName, List<BelviLixProjectSystem> heatingSystems)
        {
            InitializeComponent();
            Title = applicationName + " - System selection";
            BelviLixHeatingSystemsCombo.ItemsSource = heatingSystems;
        }

        /// <summary>
        /// Read by the caller after ShowDialog returns true. When the dialog is cancelled it stays
        /// null.
        /// </summary>
        public string SupplyAndReturnSystemId { get; private set; }

        /// <summary>
        /// The dialog closes with success only when an item is selected. The ID is set only when
        /// the item is a BelviLixProjectSystem.
        /// </summary>
        private void BtnOKClick(object sender, RoutedEventArgs e)
        {
            if (BelviLixHeatingSystemsCombo.SelectedIndex >= 0)
            {
                if (BelviLixHeatingSystemsCombo.SelectedItem is BelviLixProjectSystem system)
                {
                    SupplyAndReturnSystemId = system.ID;
                }

                DialogResult = true;
                Close();
            }
            else
            {
                MessageBox.Show("Please the select BelviLix system first.", "System for primary circuit");
            }
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset here, so ShowDialog returns false.
            Close();
        }
    }
}
