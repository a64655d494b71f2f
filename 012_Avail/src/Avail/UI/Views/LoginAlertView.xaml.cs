/*
 * Shows a login alert dialog whose text is either a caller-supplied string or is built from an
 * error-code lookup combined with a call status message; the OK button closes it.
 */
using AVAIL.Infrastructure.Interfaces;
using System.Windows;


namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for LoginAlertView.xaml
    /// </summary>
    public partial class LoginAlertWindow : DialogBase
    {
        /// <summary>
        /// Delegates to the message constructor, so the alert shows empty text.
        /// </summary>
        public LoginAlertWindow() : this(string.Empty)
        {
        }

        public LoginAlertWindow(string message)
        {
            InitializeComponent();
            AlertTextBlock.Text = message;
        }

        public LoginAlertWindow(IErrorCodeMapService errorCodeService, ICallStatus status)
        {
            InitializeComponent();
            var message = errorCodeService.LookupMessage(status.ErrorCode);
            // The looked-up text comes first and the status message follows after a blank line;
            // e.g. "Login failed" and "Timeout" give "Login failed\n\nTimeout".
            if (!string.IsNullOrEmpty(status.Message))
            {
                if (!string.IsNullOrEmpty(message))
                {
                    message = $"{message}\n\n{status.Message}";
                }
                else
                {
                    message = status.Message;
                }
            }
            else if (string.IsNullOrEmpty(message))
            {
                message = "An unknown error has occurred.";
            }
            AlertTextBlock.Text = message;
        }


        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
