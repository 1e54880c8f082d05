using System.Collections.Generic;
using System.Windows;

using BelviLix.Plugins.Models;

namespace BelviLix.Plugins.Application.Shunt
{
	/// <summary>
	/// BelviLix shunt operation system selection dialog.
	/// </summary>
	public partial class SystemSelectionDialogRevit : Window
	{
		/// <summary>
		/// Dialog's constructor. 
		/// </summary>
		/// <param name="applicationName">Product application name.</param>
		/// <param name="heatingSystemsSupply">Custom attribute definition heating systems supply.</param>
		/// <param name="heatingSystemsReturn">Custom attribute definition heating systems return.</param>
		public SystemSelectionDialogRevit(string applicationName, List<BelviLixProjectSystem> heatingSystemsSupply, List<BelviLixProjectSystem> heatingSystemsReturn)
		{
			InitializeComponent();
			// The caller's application name prefixes the fixed caption, so the title reads as
			// "<name> - System selection".
			Title = applicationName + " - System selection";

			// Systems for the shunt group.
			HeatingSystemsSupplyCombo.ItemsSource = heatingSystemsSupply;
			HeatingSystemsReturnCombo.ItemsSource = heatingSystemsReturn;
		}

	    /// <summary>
	    /// OK button event handler. Stores the selected systems and closes the dialog.
	    /// </summary>
	    /// <param name="sender"></param>
	    /// <param name="e"></param>
	    private void BtnOKClick(object sender, RoutedEventArgs e)
	    {
		    // Both systems must be selected.
		    if (HeatingSystemsSupplyCombo.SelectedIndex >= 0 && HeatingSystemsReturnCombo.SelectedIndex >= 0)
		    {
				// SelectedIndex >= 0 only proves an item is picked; the cast yields null if the
				// list holds something other than BelviLixProjectSystem, and then the matching ID
				// stays unset.
				var supplyRow = HeatingSystemsSupplyCombo.SelectedItem as BelviLixProjectSystem;
				var returnRow = HeatingSystemsReturnCombo.SelectedItem as BelviLixProjectSystem;

				// Supply
				if (supplyRow != null)
				{
					SupplySystemId = supplyRow.ID;
				}
				// Return
				if (returnRow != null)
				{
					ReturnSystemId = returnRow.ID;
				}

                // Close the dialog and return OK.
                DialogResult = true;
			    Close();
		    }
		    else
		    {
				// Inform that selection must be made.
				MessageBox.Show("Please the select the supply and return systems first.", "Systems for the primary circuit");
			}
	    }

	    /// <summary>
        /// Cancel button event handler. Closes the dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancelClick(object sender, RoutedEventArgs e)
		{
			// Leaves DialogResult unset, so ShowDialog returns false and both system IDs stay
			// null.
			this.Close();
		}

		// Returned systems.
		public string SupplySystemId { get; private set; }
		public string ReturnSystemId { get; private set; }
	}
}
