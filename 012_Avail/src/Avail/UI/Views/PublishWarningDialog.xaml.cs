using System.Windows;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for PublishWarningDialog.xaml
    /// </summary>
    public partial class PublishWarningDialog : DialogBase
    {
        public PublishWarningDialog()
        {
            InitializeComponent();
        }

        public PublishWarningDialog(PublishWarningDialogViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
