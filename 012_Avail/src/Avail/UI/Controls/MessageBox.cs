using System.Windows;

namespace Avail.UI.Controls
{
    /// <summary>
    /// The app's message box: a caption (e.g. "Error") and a text, owned by a window so it stays
    /// over it.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(Window owner, string caption, string text, MessageBoxButton button = MessageBoxButton.OK)
        {
            return owner != null
                ? System.Windows.MessageBox.Show(owner, text, caption, button)
                : System.Windows.MessageBox.Show(text, caption, button);
        }
    }
}
