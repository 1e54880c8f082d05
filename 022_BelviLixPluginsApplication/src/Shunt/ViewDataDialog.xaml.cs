using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BelviLix.Plugins.Models.Shunt;
using Welvidor.WPFAPI.Converters;



namespace BelviLix.Plugins.Application.Shunt
{
	/// <summary>
	/// BelviLix shunt operation.
	/// </summary>
	public partial class ViewDataDialog : Window
	{
		/// <summary>
		/// Product info dialog constructor.
		/// </summary>
		/// <param name="applicationName">Product application name.</param>
		/// <param name="customerLogo">Customer logo.</param>
		/// <param name="productInfoList">List of product information.</param>
		public ViewDataDialog(string applicationName, System.Drawing.Image customerLogo, List<ProductInfoItem> productInfoList)
        {
			InitializeComponent();
			Title = applicationName + " - Shunt technical data";

			// Kept so the clipboard copy uses the same rows as the list; the list must not be
			// null, or the All check below throws.
			ProductInfoList = productInfoList;

			// Initialize listview with data.
			listView.ItemsSource = ProductInfoList;

			// Check is list has all count values as empty.
			// Then make count columns width as zero.
			if (ProductInfoList.All(i => i.Count == string.Empty))
			{
				// Hide count column.
				if (listView.View is GridView gridView)
				{
					// Column 0 is the Count column in the XAML; reordering columns there would
					// hide the wrong one.
					gridView.Columns[0].Width = 0;
				}
			}

			// Converts the System.Drawing image to a WPF ImageSource for the Image control.
			var converter = new ImageToImageSource();

			// Set customer logo.
			CustomerLogo.Source = converter.Convert(customerLogo, null, null, null) as ImageSource;
		}
		
		/// <summary>
		/// Product information shown in the list.
		/// </summary>
		public List<ProductInfoItem> ProductInfoList { get; private set; }
        
        /// <summary>
		/// Close button event handler. Close dialog.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CloseBtnClick(object sender, RoutedEventArgs e)
	    {
		    this.Close();
	    }

	    /// <summary>
		/// Copy listview content to clipboard button event handler.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CopyToClipboardBtnClick(object sender, RoutedEventArgs e)
	    {
			// Copy to clipboard.
			try
			{
				// Create table to clipboard.
				var sb = new StringBuilder();
				string rowFormat;
				
				// Check is list has all count values as empty.
				// Then create table without count column.
				if (ProductInfoList.All(i => i.Count == string.Empty))
				{
					// Copy aligned info to clipboard.
					rowFormat = "{0}\t{1}\r\n";
					sb.AppendFormat(rowFormat, "Item", "Value");
					foreach (var item in ProductInfoList)
					{
						sb.AppendFormat(rowFormat, item.Item, item.Value);
					}
				}
				else
				{
					// Copy aligned info to clipboard.
					rowFormat = "{0}\t{1}\t{2}\r\n";
					sb.AppendFormat(rowFormat, "Count", "Item", "Value");
					foreach (var item in ProductInfoList)
					{
						sb.AppendFormat(rowFormat, item.Count, item.Item, item.Value);
					}
				}

				// Clipboard access can fail when another process holds it; the catch below shows
				// the message instead of throwing.
				Clipboard.SetText(sb.ToString());

				MessageBox.Show("Data copied to clipboard.", "Copy to clipboard", MessageBoxButton.OK, MessageBoxImage.Information);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Copy to clipboard", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
	}
}
