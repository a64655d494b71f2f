/*
 * Code-behind for a user control that shows downloads from a DownloadsViewModel. A remove button
 * in each row passes that row's download to the view model. The list's scroll position is copied
 * into the VerticalOffset dependency property on every scroll change, so bindings can read it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;
using Common.Logging;

namespace Avail.UI.Views
{
    public partial class DownloadsView : UserControl, IView
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.UI");
        
        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }
        
        /// <summary>
        /// Registered through RegisterAttached and read through the instance wrapper above, with a
        /// default of 0.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(DownloadsView), new PropertyMetadata(0d));


        public DownloadsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext is set after InitializeComponent, so RemoveDownloadButton_Click's cast finds
        /// the view model.
        /// </summary>
        public DownloadsView(DownloadsViewModel Downloads)
            : this()
        {
            this.DataContext = Downloads;

        }

        private void RemoveDownloadButton_Click(object sender, RoutedEventArgs e)
        {
            DownloadsViewModel DataContext = this.DataContext as DownloadsViewModel;
            // The download comes from the clicked button's own DataContext, which is cast to
            // IDownloadProvider.
            IDownloadProvider selectedDownload = (IDownloadProvider)(sender as Button).DataContext;

            if (selectedDownload != null)
                DataContext.RemoveDownload(selectedDownload);
        }

        private void ListScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                var scrollViewer = sender as ScrollViewer;
                // Only a ScrollViewer sender updates VerticalOffset, and the offset is copied as
                // it stands.
                if (scrollViewer != null)
                    this.VerticalOffset = scrollViewer.VerticalOffset;
               
            }
            catch (Exception ex)
            {
                // Errors during a scroll update are logged rather than rethrown, so scrolling
                // continues.
                LOG.Error(ex);
            }
        }
    }
}
