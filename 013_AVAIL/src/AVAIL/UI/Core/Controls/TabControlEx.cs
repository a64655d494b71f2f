using System.Windows.Controls;

namespace AVAIL.UI.Core.Controls
{
    /// <summary>
    /// TabControl type that views test for to tell their own tab selection changes from those of
    /// selectors inside the tabs.
    /// </summary>
    public class TabControlEx : TabControl
    {
    }
}
