/*
 * Code-behind for a list view that publishes its scroll position. VerticalOffset is a dependency
 * property, defaulting to 0.0, that mirrors the inner ScrollViewer's offset so it can be bound or
 * read elsewhere. When the list loads, it runs ContentModeListCommands.ViewLoadedCommand, finds a
 * ScrollViewer inside it and subscribes to its scroll events; that subscription is removed when
 * the scroll viewer unloads.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Logging;
using AVAIL.UI.Core;
using AVAIL.UI.Core.Extensions;
using Avail.RevitPlugin.UI.Services;
using Avail.RevitPlugin.UI.Commands;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for ContentModeListView.xaml
    /// </summary>
    public partial class ContentModeListView : IView
    {      
        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); } 
            set { SetValue(VerticalOffsetProperty, value); }
        }

        // Using a DependencyProperty as the backing store for VerticalOffset.
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(ContentModeListView), new PropertyMetadata(0.0));

        public ContentModeListView()
        {
            InitializeComponent();
        }

        /// <inheritdoc />
        object IView.DataContext
        {
            get { return base.DataContext; }
            set { base.DataContext = value; }
        }

        private void ItemListView_Loaded(object sender, RoutedEventArgs e)
        {
            ContentModeListCommands.ViewLoadedCommand.Execute(null);
            var scrollViewer = (sender as DependencyObject).FindVisualChild<ScrollViewer>();
            scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            scrollViewer.Unloaded += ScrollViewer_Unloaded;
        }

        private void ScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            (sender as ScrollViewer).ScrollChanged -= ScrollViewer_ScrollChanged;
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                var scroll = sender as ScrollViewer;
                // Updates are skipped when nothing can scroll (ScrollableHeight 0), so
                // VerticalOffset keeps its previous value.
                if (scroll != null && scroll.ScrollableHeight != 0)
                {
                    this.VerticalOffset = (sender as ScrollViewer).VerticalOffset; 
                }
            }
            catch
            {}
        }
    }
}
