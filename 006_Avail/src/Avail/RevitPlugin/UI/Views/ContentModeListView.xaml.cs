/*
 * Keeps the list's vertical scroll position in the VerticalOffset dependency property. When the
 * list loads, it runs the view-loaded command, finds the inner ScrollViewer and subscribes to its
 * scroll events. Each scroll copies the viewer's offset into VerticalOffset, so bindings can read
 * the last position.
 */
using AVAIL.UI.Core;
using AVAIL.UI.Core.Controls;
using AVAIL.UI.Core.Extensions;
using Avail.RevitPlugin.UI.Commands;
using Common.Logging;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for ContentModeListView.xaml
    /// </summary>
    public partial class ContentModeListView : UserControl, IView
    {
        /// <summary>
        /// Registered as an attached property with a default of 0.0. The instance wrapper below
        /// reads and writes it on this control.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached(
                "VerticalOffset",
                typeof(double),
                typeof(ContentModeListView),
                new PropertyMetadata(0.0));

        public double VerticalOffset
        {
            get
            {
                return (double)GetValue(VerticalOffsetProperty);
            }
            set
            {
                SetValue(VerticalOffsetProperty, value);
            }
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        public ContentModeListView()
        {
            InitializeComponent();
        }

        private void ItemListView_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs with a null parameter before the scroll hooks are attached.
            ContentModeListCommands.ViewLoadedCommand.Execute(null);

            var sv = (sender as DependencyObject).FindVisualChild<ScrollViewer>();
            sv.ScrollChanged += ScrollViewer_ScrollChanged;
            sv.Unloaded += ScrollViewer_Unloaded;
        }

        /// <summary>
        /// Only the scroll subscription is removed here.
        /// </summary>
        private void ScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            (sender as ScrollViewer).ScrollChanged -= ScrollViewer_ScrollChanged;
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (!(sender is ScrollViewer sv))
                    return;

                // When there is nothing to scroll, for example because the list is empty or fits
                // on screen, the stored offset is left unchanged instead of being overwritten with
                // 0.
                if (sv.ScrollableHeight == 0)
                    return;


                VerticalOffset = sv.VerticalOffset;
            }
            catch { }
        }
    }
}
