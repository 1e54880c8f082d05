/*
 * Code-behind of the distribution box insert window; it only loads its XAML.
 */
using System.Windows;

namespace DalneNex.Connect.Common.Views
{
    public partial class DistributionBoxInsertView : Window
    {
        public DistributionBoxInsertView()
        {
            InitializeComponent();
        }
    }
}
