using System.Windows;
using System.Windows.Controls;

namespace AVAIL.UI.Core.Controls
{
    /// <summary>
    /// ListView whose rows are CommandListViewItem containers.
    /// </summary>
    public class CommandListView : ListView
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CommandListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CommandListViewItem;
        }
    }
}
