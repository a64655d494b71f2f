using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Controls
{
    /// <summary>
    /// A button of the plug-in's lists and dialogs (show all, previous, next, more); its content
    /// is the image it shows.
    /// </summary>
    public class LargeImageButton : Button
    {
    }
}
