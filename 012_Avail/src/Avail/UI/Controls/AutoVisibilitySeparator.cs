using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Avail.UI.Controls
{
    /// <summary>
    /// A menu separator that shows only between two shown items: it hides itself when it would be
    /// first, last, or next to another shown separator.
    /// </summary>
    public class AutoVisibilitySeparator : Separator
    {
        public AutoVisibilitySeparator()
        {
            Loaded += (sender, e) => UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            var owner = ItemsControl.ItemsControlFromItemContainer(this);
            if (owner == null)
            {
                return;
            }

            var items = owner.Items.OfType<UIElement>().ToList();
            var index = items.IndexOf(this);
            var previous = items.Take(index).LastOrDefault(x => x.Visibility == Visibility.Visible);
            var hasNext = items.Skip(index + 1).Any(x => x.Visibility == Visibility.Visible && !(x is Separator));

            Visibility = previous != null && !(previous is Separator) && hasNext ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
