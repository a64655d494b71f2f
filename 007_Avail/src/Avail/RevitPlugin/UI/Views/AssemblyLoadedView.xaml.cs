using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for AssemblyLoadedView.xaml
    /// </summary>
    public partial class AssemblyLoadedView : DialogBase
    {
        /// <summary>
        /// Confirmation dialog centred on its owner; OK closes it with a true result.
        /// </summary>
        public AssemblyLoadedView()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Topmost = true;
        }

        /// <summary>
        /// Closes the dialog window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
