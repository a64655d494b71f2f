/*
 * Code-behind for a comments panel: cancel empties the comment box and drops keyboard focus, and a
 * flag toggle narrows the shared comments list to system comments and widens it again. It also
 * copies the inner scroll viewer's vertical position into a dependency property, so bindings can
 * follow the scroll. Filter changes work on the default collection view of the list's source, so
 * every control bound to that same source sees them.
 */
using System;
using Avail.UI.ViewModels;
using Common.Logging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Data;
using Avail.UI.Helpers;
using Avail.UI.Interfaces;
using System.Windows.Interop;

namespace Avail.UI.Views
{
    public partial class CommentsView : UserControl, IView
    {
        #region private fields
        private static readonly ILog LOG = LogManager.GetLogger("Priravio.UI");
        #endregion

        #region dependency properties


        /// <summary>
        /// Instance wrapper that reads and writes the registered VerticalOffsetProperty value; it
        /// starts at 0.0 until the first scroll event.
        /// </summary>
        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        // Using a DependencyProperty as the backing store for VerticalOffset.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(CommentsView), new PropertyMetadata(0.0));
        #endregion

        #region constructors
        public CommentsView()
        {
            InitializeComponent();
        }
        #endregion

        #region filter method

        /// <summary>
        /// Keeps only items whose IsSystem is true; every item must be a CommentViewModel, since
        /// any other type makes the cast null and the property access throws.
        /// </summary>
        private bool ListFilter(object item)
        {
            return (item as CommentViewModel).IsSystem;
        }

        #endregion

        #region event handlers

        private void Cancel_Comment_Clicked(object sender, RoutedEventArgs e)
        {
            CommentTextBox.Text = string.Empty;
            // Removing focus ends editing in the text box, so it no longer shows as active after
            // being emptied.
            Keyboard.ClearFocus();
        }

        private void FlagFilter_Unchecked(object sender, RoutedEventArgs e)
        {
            var collectionView = (CollectionView)CollectionViewSource.GetDefaultView(CommentsListView.ItemsSource);

            // DeferRefresh holds back the re-filter until disposal, so the view refreshes once for
            // the new predicate.
            using (collectionView.DeferRefresh())
                collectionView.Filter = null;
        }

        private void FlagFilter_Checked(object sender, RoutedEventArgs e)
        {
            var collectionView = (CollectionView)CollectionViewSource.GetDefaultView(CommentsListView.ItemsSource);

            // Setting ListFilter here hides every comment that is not a system comment until the
            // unchecked handler clears the filter.
            using (collectionView.DeferRefresh())
                collectionView.Filter = ListFilter;
        }

        private void ListScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                var scrollViewer = sender as ScrollViewer;
                if (scrollViewer != null)
                {
                    // Event handler exceptions are logged below instead of being let out of the
                    // scroll event.
                    VerticalOffset = scrollViewer.VerticalOffset;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        #endregion
    }
}
