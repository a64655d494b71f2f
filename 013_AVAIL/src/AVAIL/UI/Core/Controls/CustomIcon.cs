using System.Windows.Controls;

namespace AVAIL.UI.Core.Controls
{
    /// <summary>
    /// Icon element placed inside buttons; its look comes from the hosting view's template.
    /// </summary>
    public class CustomIcon : Control
    {
    }
}
