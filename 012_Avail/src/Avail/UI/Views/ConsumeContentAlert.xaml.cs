using Avail.UI.Controls;
using System.Windows;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for ConsumeContentAlert.xaml
    /// </summary>
    public partial class ConsumeContentAlert : DialogBase
    {
        private string _message;

        /// <summary>
        /// The setter raises no change notification, so assigning Message after the window is shown
        /// leaves the bound TextBlock unchanged.
        /// </summary>
        public string Message { get { return _message; } set { _message = value; } }
        public ConsumeContentAlert(string message)
        {
            InitializeComponent();
            _message = message;
            // The XAML binds to Message on this window itself; the message is set first, as the
            // binding reads it once.
            DataContext = this;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
