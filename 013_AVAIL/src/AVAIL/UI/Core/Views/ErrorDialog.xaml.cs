using System.Windows;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.UI.Core.Controls;

namespace AVAIL.UI.Core.Views
{
    /// <summary>
    /// Modal window that shows one error: the text mapped from the error code, or the call's own
    /// message when the code maps to nothing. Initialize fills it; OK closes it.
    /// </summary>
    public partial class ErrorDialog : DialogBase
    {
        private string _message;

        public ErrorDialog()
        {
            InitializeComponent();
            DataContext = this;
        }

        public string Message
        {
            get => _message;
            set => Set(ref _message, value);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// An authorization result, when given, takes precedence over the call status.
        /// </summary>
        public void Initialize(IErrorCodeMapService errorCodeMapService, ICallStatus callStatus, IAuthorizationResult authResult)
        {
            var errorCode = authResult?.ErrorCode ?? callStatus?.ErrorCode;
            var fallback = authResult?.Message ?? callStatus?.Message;

            string mapped = null;
            if (errorCodeMapService != null && !string.IsNullOrEmpty(errorCode))
            {
                mapped = errorCodeMapService.LookupMessage(errorCode);
            }

            Message = string.IsNullOrEmpty(mapped) ? fallback : mapped;
        }
    }
}
