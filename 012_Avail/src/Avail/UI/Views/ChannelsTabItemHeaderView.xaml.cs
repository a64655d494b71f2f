/*
 * Header content for a channels tab. Once loaded, it enables its inner button only if the
 * containing TabItem is already selected, and clicking that button selects the containing tab.
 * Both lookups go through the FindParent and FindChild extension helpers.
 */
namespace Avail.UI.Views
{
	using System.Windows;
	using System.Windows.Controls;
	using Avail.UI.Extensions;

	public partial class ChannelsTabItemHeaderView : UserControl
    {
        public ChannelsTabItemHeaderView()
        {
            this.InitializeComponent();

            this.Loaded += ChannelsTabItemHeaderView_Loaded;
        }

        /// <summary>
        /// The button state is decided once, at load time. If either the parent tab or the button
        /// is not found, nothing is changed.
        /// </summary>
        private void ChannelsTabItemHeaderView_Loaded(object sender, RoutedEventArgs e)
        {
            var parentTabItem = this.FindParent<TabItem>();
            var parentButton = this.FindChild<Button>();

            if(parentTabItem != null && parentButton != null)
            {
                if (parentTabItem.IsSelected)
                {
                    parentButton.IsEnabled = true;
                }
                else
                {
                    parentButton.IsEnabled = false;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.SelectTab();
        }

        private void SelectTab()
        {
            var parentTabItem = this.FindParent<TabItem>();

            if(parentTabItem != null)
            {
                parentTabItem.IsSelected = true;
            }
        }
    }
}
