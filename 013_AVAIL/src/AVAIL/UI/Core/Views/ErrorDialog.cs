using System.Windows;
using System.Windows.Controls;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.UI.Core.Controls;

namespace AVAIL.UI.Core.Views
{
    /// <summary>
    /// Modal window that shows one error: the text mapped from the error code, or the call's own
    /// message when the code maps to nothing. Initialize fills it; OK closes it.
    /// </summary>
    public class ErrorDialog : DialogBase
    {
        private readonly TextBlock _messageText;
        private string _message;

        public ErrorDialog()
        {
            Title = "Error";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;

            _messageText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(16) };
            var okButton = new Button { Content = "OK", IsDefault = true, IsCancel = true, MinWidth = 80, Margin = new Thickness(16, 0, 16, 16), HorizontalAlignment = HorizontalAlignment.Right };
            okButton.Click += (sender, e) => DialogResult = true;

            var panel = new StackPanel();
            panel.Children.Add(_messageText);
            panel.Children.Add(okButton);
            Content = panel;
        }

        public string Message
        {
            get => _message;
            set
            {
                if (Set(ref _message, value))
                {
                    _messageText.Text = value;
                }
            }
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
