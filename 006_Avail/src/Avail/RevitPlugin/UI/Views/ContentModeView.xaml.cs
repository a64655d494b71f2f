/*
 * Code-behind for the content-mode screen. It keeps DataGrid columns from being dragged narrower
 * than a minimum width and switches the placeholder and clear buttons of the search boxes. It
 * records one icon-size slider per tab, so that Ctrl plus the mouse wheel can step that slider and
 * report the change through IconSliderChangedCommand. It passes tab changes and clear-selection
 * clicks on to the view models and commands, and it rebuilds the options context menu from the
 * file type. Most handlers log any exception instead of letting it propagate.
 */
using Avail.RevitPlugin.UI.Commands;
using Avail.RevitPlugin.UI.Controls;
using Avail.RevitPlugin.UI.Enums;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Common.Logging;
using AVAIL.UI.Core;
using AVAIL.UI.Core.Controls;
using System.Windows.Media;
using AVAIL.UI.Core.Extensions;
using Avail.RevitPlugin.UI.ViewModels;
using System.Collections.Generic;
using System.Windows.Shapes;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for ContentModeView.xaml
    /// </summary>
    public partial class ContentModeView : UserControl, IView
    {
        /// <summary>
        /// Lower bound, in device-independent pixels, that both gripper handlers apply to a
        /// column's width.
        /// </summary>
        private static readonly double MIN_WIDTH = 100;
        private static readonly double MAX_WIDTH = double.MaxValue;

        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

        /// <summary>
        /// Maps each tab's content type to the last slider loaded for it. IconSlider_Loaded fills
        /// the map and Content_PreviewMouseWheel reads it.
        /// </summary>
        readonly Dictionary<TabContentType, Slider> sliders = new Dictionary<TabContentType, Slider>();


        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        public ContentModeView()
        {
            InitializeComponent();
        }

        #region Event Handlers

        /// <summary>
        /// Runs repeatedly while a header gripper is dragged. If the column's ActualWidth drops
        /// below 100, Width is set back to 100, so a drag to 80 snaps to 100.
        /// </summary>
        private void PART_HeaderGripper_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {

                // Only a Thumb whose templated parent is a DataGridColumnHeader counts as a column
                // gripper. Other thumbs fall through and are ignored.
                if (!(((Thumb)e.OriginalSource).TemplatedParent is DataGridColumnHeader dataGridColumnHeader))
                    return;

                if (dataGridColumnHeader.Column.ActualWidth < MIN_WIDTH)
                    dataGridColumnHeader.Column.Width = MIN_WIDTH;

                if (dataGridColumnHeader.Column.ActualWidth > MAX_WIDTH)
                    dataGridColumnHeader.Column.Width = MAX_WIDTH;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Applies the same clamp once more when the drag ends, so the final width also respects
        /// the bounds.
        /// </summary>
        private void PART_HeaderGripper_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {

                if (!(((Thumb)e.OriginalSource).TemplatedParent is DataGridColumnHeader dataGridColumnHeader))
                    return;

                if (dataGridColumnHeader.Column.ActualWidth < MIN_WIDTH)
                    dataGridColumnHeader.Column.Width = MIN_WIDTH;

                if (dataGridColumnHeader.Column.ActualWidth > MAX_WIDTH)
                    dataGridColumnHeader.Column.Width = MAX_WIDTH;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void DoubleAnimation_Completed(object sender, EventArgs e)
        {
            try
            {
                // To fix white space in dynamically loaded tabs
                UpdateLayout();
            }
            catch (Exception es)
            {
                LOG.Error(es);
            }
        }

        /// <summary>
        /// The sender is the Grid that wraps a search box, and the first TextBox, TextBlock and
        /// ToggleButton found in its visual tree are used. Focus hides the placeholder TextBlock,
        /// and it hides the toggle only when the box is empty.
        /// </summary>
        private void TextSearch_GotFocus(object sender, RoutedEventArgs e)
        {

            try
            {

                if (!(sender is Grid grid))
                    return;

                var textBox = grid.FindVisualChild<TextBox>();
                var textBlock = grid.FindVisualChild<TextBlock>();
                var toggleButton = grid.FindVisualChild<ToggleButton>();

                if (textBlock != null)
                    textBlock.Visibility = Visibility.Collapsed;

                if (string.IsNullOrEmpty(textBox.Text) && toggleButton != null)
                    toggleButton.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// The placeholder comes back and the toggle is hidden only if the box is empty. Both
        /// changes also require that a ToggleButton was found.
        /// </summary>
        private void TextSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {

                if (!(sender is Grid grid))
                    return;

                var textBox = grid.FindVisualChild<TextBox>();
                var textBlock = grid.FindVisualChild<TextBlock>();
                var toggleButton = grid.FindVisualChild<ToggleButton>();

                if (string.IsNullOrEmpty(textBox.Text) && toggleButton != null)
                {
                    textBlock.Visibility = Visibility.Visible;
                    toggleButton.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Shows the toggle once there is text. This handler never hides it; the focus and clear
        /// handlers do that.
        /// </summary>
        private void TextSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {

                if (!(sender is Grid grid))
                    return;

                var textBox = grid.FindVisualChild<TextBox>();
                var toggleButton = grid.FindVisualChild<ToggleButton>();

                if (!string.IsNullOrEmpty(textBox.Text) && toggleButton != null)
                {
                    toggleButton.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Clear TextBox on Clear Button Click
        /// </summary>
        private void ClearSearchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (!(sender is Grid grid))
                    return;

                var textBox = grid.FindVisualChild<TextBox>();
                var textBlock = grid.FindVisualChild<TextBlock>();
                // The first Button in the grid is looked up, not the ToggleButton. After the text
                // is cleared, the placeholder is shown again and that Button is hidden.
                var button = grid.FindVisualChild<Button>();

                textBox?.Clear();

                if (textBlock != null)
                    textBlock.Visibility = Visibility.Visible;

                if (button != null)
                    button.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        #endregion

        /// <summary>
        /// A tab's slider can load more than once. Any existing entry for that tab is removed
        /// before Add, because Dictionary.Add throws on a duplicate key. The most recently loaded
        /// slider wins.
        /// </summary>
        private void IconSlider_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is FrameworkElement element))
                    return;

                var vm = element.DataContext as ItemListViewModel;

                if (sliders.ContainsKey(vm.TabContentType))
                {
                    sliders.Remove(vm.TabContentType);
                }

                sliders.Add(vm.TabContentType, (Slider)element);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// When the user releases the slider, the ItemListViewModel behind it is handed to
        /// IconSliderChangedCommand.
        /// </summary>
        private void IconSlider_DragCompleted(object sender, RoutedEventArgs e)
        {

            try
            {

                if (!(sender is FrameworkElement element))
                    return;

                ItemListViewModel vm = element.DataContext as ItemListViewModel;
                ContentModeCommands.IconSliderChangedCommand.TryExecute(vm);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// SelectionChanged is a bubbling routed event, so it also arrives from selectors nested
        /// inside the tabs. Checking that e.Source is the TabControlEx keeps only real tab
        /// switches, which send the selected tab's content type to the command.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.Source is TabControlEx)
                {
                    var d = e.Source as TabControlEx;
                    if (!(d?.SelectedItem is ItemListViewModel vm))
                        return;

                    ContentModeCommands.TabSelectionChangeCommand.TryExecute(vm.TabContentType);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void Content_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // Keyboard.Modifiers is a flags value. Masking it with Control gives 0 when Ctrl
                // is not held, so the wheel then does its normal scrolling.
                if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0)
                {
                    return;
                }

                var itemListViewModel = (sender as FrameworkElement).DataContext as ItemListViewModel;
                // The indexer throws if no slider has loaded for this tab yet; the exception is
                // caught and logged below.
                var slider = sliders[itemListViewModel.TabContentType];

                if (slider != null)
                {
                    // The slider moves by 16 only when the whole step fits in its range. At a
                    // Value of 240 with a Maximum of 250, 256 would overshoot, so nothing changes
                    // and the command does not run. A Delta of 0 does nothing.
                    if (e.Delta > 0 && slider.Value + 16 <= slider.Maximum)
                    {
                        slider.Value += 16;

                        ContentModeCommands.IconSliderChangedCommand.TryExecute(itemListViewModel);
                    }
                    else if (e.Delta < 0 && slider.Value - 16 >= slider.Minimum)
                    {
                        slider.Value -= 16;

                        ContentModeCommands.IconSliderChangedCommand.TryExecute(itemListViewModel);
                    }
                }
            }
            catch (Exception ed)
            {
                LOG.Error(ed);
            }
        }

        /// <summary>
        /// Clears the selection in the list that belongs to the selected tab.
        /// </summary>
        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                var ViewModel = DataContext as ContentModeViewModel;
                var l = ViewModel.DetailItems.FirstOrDefault(x => x.TabContentType == ViewModel.SelectedTab) as ItemListViewModel;
                // The ViewsOnSheets tab uses the Sheets list instead of the one found in
                // DetailItems.
                if (ViewModel.SelectedTab == TabContentType.ViewsOnSheets)
                    l = ViewModel.Sheets;

                if (l == null)
                    return;

                // While a list shows types, its selection lives in SubItemList, so that list is
                // cleared instead.
                if (l.IsViewingTypes)
                {
                    l.SubItemList.UnselectAll();
                }
                else
                {
                    l.UnselectAll();
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }


        /// <summary>
        /// Empties the shared OptionsContextMenu resource and refills it from the file type, so it
        /// must be called again whenever the file type changes. For example, a family that has a
        /// type catalog gets Open in Revit, the separator, Load Family into Project and Open Type
        /// Catalog Viewer.
        /// </summary>
        public void BuildContextMenu(ContentModeViewModel contentModeViewModel)
        {
            var contextMenu = (ContextMenu)Resources["OptionsContextMenu"];

            // remove and rebuild context menu
            contextMenu.Items.Clear();

            // Open in Revit is offered for every file type except family templates and fabrication
            // services.
            if (contentModeViewModel.FileType != RevitFileType.FamilyTemplate && contentModeViewModel.FileType != RevitFileType.FabricationService)
            {
                contextMenu.Items.Add(new MenuItem
                {
                    Header = "Open in Revit",
                    Command = ContentModeCommands.OpenFileCommand
                });
            }

            if (contentModeViewModel.FileType == RevitFileType.ProjectTemplate || contentModeViewModel.FileType == RevitFileType.FamilyTemplate)
            {
                contextMenu.Items.Add(new MenuItem
                {
                    Header = contentModeViewModel.FileType == RevitFileType.ProjectTemplate ? "New Project" : "New Family",
                    Command = ContentModeCommands.LoadTemplateCommand
                });
            }

            // The separator is a disabled MenuItem whose header is a grey rectangle. Its negative
            // horizontal margins stretch it across the item padding. It is added for every file
            // type.
            contextMenu.Items.Add(new MenuItem
            {
                Header = new Rectangle()
                {
                    Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7d7d7d")),
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Margin = new Thickness(-8, 0, -8, 0)
                },
                IsEnabled = false
            });


            if (contentModeViewModel.FileType == RevitFileType.Project)
            {
                contextMenu.Items.Add(new MenuItem
                {
                    Header = "Load as Group",
                    Command = ContentModeCommands.LoadAsGroupCommand,
                });
            }

            if (contentModeViewModel.FileType == RevitFileType.Project)
            {
                // Inserting views is offered only when the project has at least one sheet, view or
                // schedule.
                if (contentModeViewModel.Sheets.Any() || contentModeViewModel.Views.Any() || contentModeViewModel.Schedules.Any())
                {
                    contextMenu.Items.Add(new MenuItem
                    {
                        Header = "Open Insert Views from File",
                        Command = ContentModeCommands.InsertViewsFromFileCommand,
                    });
                }
            }


            if (contentModeViewModel.FileType == RevitFileType.Family)
            {
                contextMenu.Items.Add(new MenuItem
                {
                    Header = "Load Family into Project",
                    Command = ContentModeCommands.InsertFamilyCommand,
                });
            }

            if (contentModeViewModel.FileType == RevitFileType.Family && contentModeViewModel.HasTypeCatalog)
            {
                contextMenu.Items.Add(new MenuItem
                {
                    Header = "Open Type Catalog Viewer",
                    Command = ContentModeCommands.LoadTypeCatalogCommand,
                });
            }
        }

        /// <summary>
        /// Returns Visible only when three things hold: some list in detailItems contains an item
        /// with IsVisible false, isPublisher is true and isHarvestContent is false. For example,
        /// one hidden item with a publisher and no harvest gives Visible. Any exception leaves the
        /// result Collapsed.
        /// </summary>
        private Visibility DisplayThisVisibility(ConcurrentObservableCollection<ItemListViewModel> detailItems, bool isPublisher, bool isHarvestContent)
        {
            var visible = Visibility.Collapsed;
            try
            {
                bool hidden = false;
                foreach (ItemListViewModel itemListViewModel in detailItems)
                {
                    if (itemListViewModel.ListItems.FirstOrDefault(x => x.IsVisible == false) != null)
                    {
                        hidden = true;
                        break;
                    }
                }

                if (hidden && isPublisher && !isHarvestContent)
                    visible = Visibility.Visible;
            }
            catch { }

            return visible;
        }

    }
}
