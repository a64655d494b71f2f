using System.Windows.Controls;

namespace Avail.UI.Views
{
    /// <summary>
    /// Shown in place of the login browser while the user signs in with the external (ADFS)
    /// provider in the system browser.
    /// </summary>
    public partial class LoginExternalProviderView : UserControl
    {
        public LoginExternalProviderView(string adfsVersion)
        {
            InitializeComponent();
            AdfsVersion = adfsVersion;
            DataContext = this;
        }

        public string AdfsVersion { get; }
    }
}
