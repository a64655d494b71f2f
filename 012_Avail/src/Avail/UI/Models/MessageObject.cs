using System.Windows.Input;

namespace Avail.UI.Models
{
    /// <summary>
    /// A message bar: its text, the text and command of its action button, the command that
    /// dismisses it, and whether it is shown.
    /// </summary>
    public class MessageObject
    {
        public MessageObject(string message, string actionText, ICommand actionCommand, ICommand dismissCommand, bool isVisible)
        {
            Message = message;
            ActionText = actionText;
            ActionCommand = actionCommand;
            DismissCommand = dismissCommand;
            IsVisible = isVisible;
        }

        public string Message { get; }

        public string ActionText { get; }

        public ICommand ActionCommand { get; }

        public ICommand DismissCommand { get; }

        public bool IsVisible { get; set; }
    }
}
