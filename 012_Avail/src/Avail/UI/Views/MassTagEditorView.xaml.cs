using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Avail.UI.Extensions;
using Avail.UI.ViewModels;
using Common.Logging;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for MassTagEditorView.xaml
    /// </summary>
    public partial class MassTagEditorView : UserControl, IView
    {
        #region Variabless
        /// <summary>
        /// In device-independent units; columns are never left narrower than this after a header
        /// drag.
        /// </summary>
        private static readonly double MIN_WIDTH = 100;
        private static readonly double MAX_WIDTH = Double.MaxValue;
        private static readonly ILog LOG = LogManager.GetLogger("Avail.UI");

        /// <summary>
        /// Amount of time, in milliseconds, that auto-scrolling to the selected cell
        /// will not happen.
        /// </summary>
        private const double AUTO_SCROLL_PREVENTION_MILLISECONDS = 200;


        private ScrollViewer mDatagridScrollViewer;

        /// <summary>
        /// Contains information about when the last
        /// mouse click occurred (horizontal offset), and
        /// when (timestamp).
        /// </summary>
        private StateTimestamp<double> mCellMouseClickInfo;
        #endregion
        public MassTagEditorView()
        {
            InitializeComponent();

            Loaded += MassTagEditorView_Loaded;
            Unloaded += MassTagEditorView_Unloaded;
        }

        /// <summary>
        /// True unless the DataContext is a TagViewModel reporting busy; a null or other
        /// DataContext allows closing.
        /// </summary>
        public bool CanClose =>
            (DataContext as TagViewModel)?.IsBusy != true;

        #region Private Methods

        /// <summary>
        /// Loaded can fire again after Unloaded, and the handler subscribes again each time;
        /// Unloaded removes the subscription, so one stays attached while the view is loaded.
        /// </summary>
        private void MassTagEditorView_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer dataGridScrollViewer = TagOrderingDataGrid.FindChild<ScrollViewer>();

            if (dataGridScrollViewer != null)
            {
                if (dataGridScrollViewer != null)
                {
                    mDatagridScrollViewer = dataGridScrollViewer;
                    mDatagridScrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
                }
            }
        }

        /// <summary>
        /// Handles when control is unloaded.
        /// </summary>
        private void MassTagEditorView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (mDatagridScrollViewer != null)
            {
                mDatagridScrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
            }
        }

        /// <summary>
        /// Retrieves all of hte children of a given parent
        /// </summary>
        /// <typeparam name="T">Type of root object to find.</typeparam>
        /// <param name="parent">root object.</param>
        /// <returns>Enumeration of find objects.</returns>
        public static IEnumerable<T> GetVisualChildren<T>(DependencyObject parent)
            where T : DependencyObject
        {
            // Depth-first and in order: a match is yielded before its own descendants, and matches
            // nested inside matches are yielded too. The walk is lazy, so the tree is read while
            // enumerating.
            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var grandChild = child as T;
                if (grandChild != null)
                {
                    yield return grandChild;
                }
                foreach (var item in GetVisualChildren<T>(child))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Header column adjustment, used to set the widths of the datagrid.
        /// </summary>
        private void PART_HeaderGripper_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var row = (e.OriginalSource as Thumb).TemplatedParent as DataGridColumnHeader;
            if (row != null)
            {
                if (row.Column.ActualWidth < MIN_WIDTH)
                {
                    row.Column.Width = MIN_WIDTH;
                }
                if (row.Column.ActualWidth > MAX_WIDTH)
                {
                    row.Column.Width = MAX_WIDTH;
                }
            }
        }

        /// <summary>
        /// Header column adjustment, used to set the widths of the datagrid.
        /// </summary>
        private void PART_HeaderGripper_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The same clamp runs again when the drag ends, so the width left after the last delta
            // is checked as well.
            var row = (e.OriginalSource as Thumb)
                .TemplatedParent as DataGridColumnHeader;
            if (row != null)
            {
                if (row.Column.ActualWidth < MIN_WIDTH)
                {
                    row.Column.Width = MIN_WIDTH;
                }
                if (row.Column.ActualWidth > MAX_WIDTH)
                {
                    row.Column.Width = MAX_WIDTH;
                }
            }
        }

        /// <summary>
        /// Refreshes the list view's items when it is loaded.
        /// </summary>
        private void ListView_Loaded(object sender, RoutedEventArgs e)
        {
            var list = sender as ListView;
            if (list != null)
            {
                // GetDefaultView returns null for a null ItemsSource; Refresh reapplies the view's
                // sort, filter and grouping.
                var view = CollectionViewSource.GetDefaultView(list.ItemsSource);
                view?.Refresh();
            }
        }

        /// <summary>
        /// Disables ScrollViewer.RequestBringIntoView event for the datagrid,
        /// which prevents selected cell from automatically being scrolled into
        /// view when using the cute selection popup combobox.
        /// </summary>
        private void DG_ScrollViewer_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops the ScrollViewer from scrolling to the requesting
            // element.
            e.Handled = true;
        }

        /// <summary>
        /// Saves the horizontal offset of the datagrid and a timestamp when the user
        /// clicks on DataGridCell.  The code from this event is added via an EventSetter
        /// in the DataGrid.PreviewMouseDown event in XAML.
        /// </summary>
        private void DataGridCell_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs in preview, so the offset is captured before the selection change can scroll
            // the grid.
            mCellMouseClickInfo = new StateTimestamp<double>(mDatagridScrollViewer.HorizontalOffset);
        }

        /// <summary>
        /// Prevents Avalon datagrid ScrollViewer from automatically scrolling the
        /// datagrid into view horizontally when the selected cell is changed.
        ///
        /// It checks to see if the user has just clicked on a cell, and if so,
        /// the grid is set back to the horizontal position before the cell was
        /// selected.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Example: a press at offset 350 followed 50 ms later by a scroll to 600 is put back
            // to 350; after 200 ms, scrolls are left alone. Restoring raises ScrollChanged again,
            // but that call scrolls to the saved offset, so nothing further changes.
            if (mCellMouseClickInfo.IsRecent(AUTO_SCROLL_PREVENTION_MILLISECONDS))
            {
                mDatagridScrollViewer.ScrollToHorizontalOffset(mCellMouseClickInfo.SavedStateInfo);
            }
        }
        #endregion
    }
}
