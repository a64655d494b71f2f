using System.Windows;
using System.Windows.Controls;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for ChannelView.xaml
    /// </summary>
    public partial class ChannelView : UserControl, IView
    {
        public ChannelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the drop target shown while something is dragged over the channel.
        /// </summary>
        public void ResetDragView()
        {
            DragOverlay.Visibility = Visibility.Collapsed;
        }

        public void ScrollToTop()
        {
            ContentListView.FindChild<ScrollViewer>()?.ScrollToTop();
        }
    }
}
