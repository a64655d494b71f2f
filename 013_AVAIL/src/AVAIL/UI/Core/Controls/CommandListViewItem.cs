using System.Windows.Controls;

namespace AVAIL.UI.Core.Controls
{
    /// <summary>
    /// Row container of CommandListView.
    /// </summary>
    public class CommandListViewItem : ListViewItem
    {
    }
}
