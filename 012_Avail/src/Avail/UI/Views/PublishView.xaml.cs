/*
 * Publish view that asks for more content when the user scrolls to the end of the list, by running
 * the statically imported ScrollCommand.
 */
using System.Windows;
using System.Windows.Controls;
using Avail.UI.Interfaces;
using static Avail.UI.Commands.PublishCommands;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for PublishView.xaml
    /// </summary>
    public partial class PublishView : UserControl, IView
    {
        #region constructor

        public PublishView()
        {
            InitializeComponent();
        }


        #endregion
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            // Fires only at the very bottom of content that can actually scroll; with
            // ScrollableHeight 500 and offset 500 it runs, while a list that fits has height 0 and
            // is skipped.
            if (scrollViewer != null && (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight && scrollViewer.ScrollableHeight != 0))
            {

                if (ScrollCommand.CanExecute(null))
                {
                    ScrollCommand.Execute(null);
                }

            }

        }

    }
}
