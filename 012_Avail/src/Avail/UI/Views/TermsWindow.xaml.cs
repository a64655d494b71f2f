using System.Windows;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for TermsWindow.xaml
    /// </summary>
    public partial class TermsWindow : Window
    {
        public TermsWindow()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
