/*
 * Walks up the visual parents of the container and returns DropDownTemplate as soon as one is a
 * ComboBoxItem, or SelectedTemplate when the walk reaches the root without finding one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Avail.RevitPlugin.UI.Controls
{
    public class ComboBoxItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SelectedTemplate { get; set; }
        public DataTemplate DropDownTemplate { get; set; }


        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            while (container != null)
            {
                container = VisualTreeHelper.GetParent(container);
                if (container is ComboBoxItem)
                {
                    return DropDownTemplate;
                }
            }

            return SelectedTemplate;
        }
    }
}
