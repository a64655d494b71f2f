/*
 * Supplies the template for each item of a WPF items control; SelectTemplate returns
 * ChannelIconDataTemplate for every item, whatever the item or container.
 */
using System.Windows;
using System.Windows.Controls;

namespace Avail.UI.Controls
{
	public class ChannelTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ChannelIconDataTemplate { get; set; }
		public DataTemplate ConnectorChannelIconDataTemplate { get; set; }
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			return ChannelIconDataTemplate;
		}
	}
}
