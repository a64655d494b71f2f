/*
 * Keeps a "select all" checkbox in step with the file types listed by an IndexContentViewModel,
 * and holds DataGrid column widths at a minimum while a header gripper is dragged. Each item
 * checkbox event recounts the selected file types and checks the master box only when every one is
 * selected. Master box events set or clear every item's IsFileTypeSelected. Each path ends with
 * UpdateTotalItemsCount so the view model's total follows the selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Avail.UI.ViewModels;

namespace Avail.UI.Views.IndexViews
{
    /// <summary>
    /// Interaction logic for IndexSelectContentStep.xaml
    /// </summary>
    public partial class IndexSelectContentStep : UserControl
    {
        /// <summary>
        /// Lower width bound in device-independent units; a column dragged narrower than 100 snaps
        /// back to 100.
        /// </summary>
        private static readonly double MIN_WIDTH = 100;
        private static readonly double MAX_WIDTH = double.MaxValue;
        public IndexSelectContentStep()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// The view model becomes DataContext before CheckSelection runs, because CheckSelection
        /// reads FileTypes from it to set the master box's starting state.
        /// </summary>
        public IndexSelectContentStep(IndexContentViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
            CheckSelection();
        }

        private void CheckSelection()
        {
            var context = DataContext as IndexContentViewModel;
            var totalFilType = context.FileTypes.Count;

            var selectedbox = 0;
            foreach (FileTypeViewModel fileType in context.FileTypes)
            {
                if (fileType.IsFileTypeSelected)
                {
                    selectedbox++;
                }
            }
            // For example, with 3 file types and 2 selected the counts differ and the master box
            // is unchecked; with 3 of 3 it is checked.
            if (selectedbox != totalFilType)
            {
                SetSelect(false);
            }
            else
            {
                SetSelect(true);
            }
            context.UpdateTotalItemsCount();
        }

        private void SetSelect(bool isAll)
        {
            if (isAll)
            {
                selectAll.IsChecked = true;
            }
            else
            {
                selectAll.IsChecked = false;
            }
        }

        private void SelectAll()
        {
            var context = DataContext as IndexContentViewModel;            
            foreach (FileTypeViewModel fileType in context.FileTypes)
            {                
                fileType.IsFileTypeSelected = true;
            }
            context.UpdateTotalItemsCount();
        }

        private void UnSelectAll()
        {
            var context = DataContext as IndexContentViewModel;
            foreach (FileTypeViewModel fileType in context.FileTypes)
            {
                fileType.IsFileTypeSelected = false;
            }            
            context.UpdateTotalItemsCount();
        }

        /// <summary>
        /// This also fires when CheckSelection checks the master box after the last item is ticked;
        /// every item is already selected then, so setting them again changes nothing.
        /// </summary>
        private void selectAll_Checked(object sender, RoutedEventArgs e)
        {
            SelectAll();
        }

        private void selectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            var context = DataContext as IndexContentViewModel;
            var totalFilType = context.FileTypes.Count;

            var selectedbox = 0;
            foreach (FileTypeViewModel fileType in context.FileTypes)
            {
                if (fileType.IsFileTypeSelected)
                {
                    selectedbox++;
                }
            }
            // CheckSelection unchecking the master box also raises this event. The full-count test
            // lets one cleared item uncheck the master box without clearing the rest, while a
            // click with everything selected clears all items.
            if (selectedbox == totalFilType)
            {
                UnSelectAll();
            }

            context.UpdateTotalItemsCount();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.CheckSelection();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.CheckSelection();
        }        

        /// <summary>
        /// The column header is reached through the gripper Thumb's templated parent; sources that
        /// are not a column header are ignored.
        /// </summary>
        private void PART_HeaderGripper_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var columnHeader =
                ((e.OriginalSource as Thumb).TemplatedParent as DataGridColumnHeader);
            if (columnHeader != null)
            {
                if (columnHeader.Column.ActualWidth < MIN_WIDTH)
                    columnHeader.Column.Width = MIN_WIDTH;
                if (columnHeader.Column.ActualWidth > MAX_WIDTH)
                    columnHeader.Column.Width = MAX_WIDTH;
            }
        }

        /// <summary>
        /// The same clamp runs again when the drag ends, so the final width also respects the
        /// bounds.
        /// </summary>
        private void PART_HeaderGripper_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            var columnHeader =
                ((e.OriginalSource as Thumb).TemplatedParent as DataGridColumnHeader);
            if (columnHeader != null)
            {
                if (columnHeader.Column.ActualWidth < MIN_WIDTH)
                    columnHeader.Column.Width = MIN_WIDTH;
                if (columnHeader.Column.ActualWidth > MAX_WIDTH)
                    columnHeader.Column.Width = MAX_WIDTH;
            }
        }
    }
}
