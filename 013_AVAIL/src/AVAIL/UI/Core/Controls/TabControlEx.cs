using System.Windows.Controls;

namespace AVAIL.UI.Core.Controls
{
    /// <summary>
    /// TabControl type that views test for to tell their own tab selection changes from those of
    /// selectors inside the tabs.
    /// </summary>
    public class TabControlEx : TabControl
    {
        /// <summary>
        /// Selects each tab once and lays it out, so every tab's content has been built, then
        /// restores the selection.
        /// </summary>
        public void PreloadTabs()
        {
            var selectedIndex = SelectedIndex;
            for (var i = 0; i < Items.Count; i++)
            {
                SelectedIndex = i;
                UpdateLayout();
            }
            SelectedIndex = selectedIndex;
        }
    }
}
