using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Controls;

using AVAIL.UI.Core;
using AVAIL.UI.Core.Controls;
using AVAIL.UI.Core.Extensions;

using Common.Logging;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for ContentModeView.xaml
    /// </summary>
    public partial class ContentModeView : UserControl, IView
    {
        #region Constants

        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

        // resizing values for column on resize, sets min column width. Max is not bound as we want to stretch it to end if there is space
        private static readonly double MIN_WIDTH = 100;
        /// <summary>
        /// Double.MaxValue leaves the upper bound open, so a column can stretch to fill any
        /// available space.
        /// </summary>
        private static readonly double MAX_WIDTH = Double.MaxValue;
        #endregion

        #region Variables

        // caching the sliders we have by clientTabType to find the corresponding when in need
        private readonly Dictionary<TabContentType, Slider> sliders = new Dictionary<TabContentType, Slider>();

        #endregion

        #region Interface Variables

        // object typed of DataContext (as with all others that implements IView interface)
        object IView.DataContext { get => DataContext; set => DataContext = value; }

        #endregion

        #region Constructors

        public ContentModeView()
        {
            InitializeComponent();
        }

        #endregion

        #region Events

        private void PART_HeaderGripper_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                // we need getting the Column item. So source is the Thumb (that's what we set PART_HeaderGripper_DragDelta handler for)
                // so we need to get its parent API... called TemplatedParent. We'll cast it to Datagrid Column header as our source is indeed this kind
                // after getting it next step is get the Column. That's what we need in order to gain access to actual and min width of the column
                // so our bounding will work (however the control is setup in xaml markup, this isn't really changing architecture, simply fulfilling missing
                // column size adjustment on resize)

                if (((e.OriginalSource as Thumb).TemplatedParent as DataGridColumnHeader) is not DataGridColumnHeader columnHeader)
                    return;

                // The same clamp runs during the drag and again when it completes. A column
                // dragged down to 60 is snapped back to 100 while dragging, and its final width is
                // checked again at the end.
                if (columnHeader.Column.ActualWidth < MIN_WIDTH)
                    columnHeader.Column.Width = MIN_WIDTH;

                if (columnHeader.Column.ActualWidth > MAX_WIDTH)
                    columnHeader.Column.Width = MAX_WIDTH;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void PART_HeaderGripper_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                // we need getting the Column item. So source is the Thumb (that's what we set PART_HeaderGripper_DragDelta handler for)
                // so we need to get its parent API... called TemplatedParent. We'll cast it to Datagrid Column header as our source is indeed this kind
                // after getting it next step is get the Column. That's what we need in order to gain access to actual and min width of the column
                // so our bounding will work (however the control is setup in xaml markup, this isn't really changing architecture, simply fulfilling missing
                // column size adjustment on resize)

                if (((e.OriginalSource as Thumb).TemplatedParent as DataGridColumnHeader) is not DataGridColumnHeader columnHeader)
                    return;

                // This repeats the clamp from the drag handler, so the column's final width also
                // respects MIN_WIDTH.
                if (columnHeader.Column.ActualWidth < MIN_WIDTH)
                    columnHeader.Column.Width = MIN_WIDTH;

                if (columnHeader.Column.ActualWidth > MAX_WIDTH)
                    columnHeader.Column.Width = MAX_WIDTH;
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
                // Forces a layout pass once the animation ends, so sizes that depend on the
                // animated values are measured again.
                UpdateLayout();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        #region Text search

        private void TextSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is not Grid textSearch)
                    return;

                var textBox = textSearch.FindVisualChild<TextBox>();
                var textBlock = textSearch.FindVisualChild<TextBlock>();
                var button = textSearch.FindVisualChild<ToggleButton>();

                if (textBlock is not null)
                    textBlock.Visibility = Visibility.Collapsed;
                // On focus the placeholder text is hidden. The clear button stays hidden until
                // there is text to clear.
                if (String.IsNullOrEmpty(textBox.Text) && button is not null)
                    button.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void TextSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is not Grid textSearch)
                    return;

                var textBox = textSearch.FindVisualChild<TextBox>();
                var textBlock = textSearch.FindVisualChild<TextBlock>();
                var button = textSearch.FindVisualChild<ToggleButton>();

                // The placeholder returns only when the box is left empty. Typed text keeps it
                // hidden.
                if (String.IsNullOrEmpty(textBox.Text) && button is not null)
                {
                    textBlock.Visibility = Visibility.Visible;
                    button.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void TextSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is not Grid textSearch)
                    return;

                var textBox = textSearch.FindVisualChild<TextBox>();
                var button = textSearch.FindVisualChild<ToggleButton>();

                // The clear button is only ever shown here. Hiding it again happens on clear or
                // when focus leaves an empty box.
                if (!String.IsNullOrEmpty(textBox.Text) && button is not null)
                    button.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void ClearSearchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is not Grid grid)
                    return;

                var textBox = grid.FindVisualChild<TextBox>();
                var textBlock = grid.FindVisualChild<TextBlock>();
                var button = grid.FindVisualChild<Button>();

                // All three children are optional, and whichever ones are missing are simply
                // skipped.
                if (textBox is not null)
                    textBox.Clear();
                if (textBlock is not null)
                    textBlock.Visibility = Visibility.Visible;
                if (button is not null)
                    button.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        #endregion

        #region Icon Slider
        
        private void IconSlider_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is not FrameworkElement element)
                    return;

                var itemList = element.DataContext as ItemListViewModel;

                // Loaded can fire more than once for the same tab type when the slider is loaded
                // again. Removing the old entry first keeps Add from throwing on a duplicate key,
                // and the most recently loaded slider wins.
                if (sliders.ContainsKey(itemList.TabContentType))
                    sliders.Remove(itemList.TabContentType);

                // The sender is assumed to be the Slider itself. Any other element makes the cast
                // throw, and that exception is logged.
                sliders.Add(itemList.TabContentType, (Slider)element);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void IconSlider_DragCompleted(object sender, RoutedEventArgs e)
        {
            try
            {
                // get DataContext to an ItemListViewModel and resize the icons applied to all icons in this list
                if (sender is not FrameworkElement element)
                {
                    return;
                }
                var itemList = element.DataContext as ItemListViewModel;

                // call the command which the slider is bound to
                    Commands.ContentModeCommands.IconSliderChangedCommand.TryExecute(itemList);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        #endregion

        #region TabControl

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only events raised by a TabControlEx pass this check. Events bubbling up from
                // other selectors inside the tabs, such as list boxes, are ignored here.
                if (e.Source is TabControlEx) 
                {
                    // the TabControlEx generates a LOT of SelectionChanged events, as do its subcontrols (which are the actual TabControl instances also named TabControlEx)
                    // we're just handling the parent ones by type, rather than or put subControls (TabControl) in xaml that handles selectionchanged

                    var tabControl = e.Source as TabControlEx;

                    if (tabControl == null)
                    {
                        return;
                    }

                    var itemList = tabControl.SelectedItem as ItemListViewModel;

                    // flipping to our selected tabControl should clear the icon cache so to not lag if "too many" icons have been queued for changes
                    if (itemList == null)
                    {
                        return;
                    }

                    // The command receives only the tab type, not the list itself.
                    Commands.ContentModeCommands.TabSelectionChangeCommand.TryExecute(itemList.TabContentType);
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
                // Without Ctrl the event is left unhandled, so the list keeps its normal wheel
                // scrolling.
                if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                    return;

                // we're going to change the iconsize on wheel delta based on the slider value, so ctrl+scroll up increases the size while ctrl+scroll down decreases it

                var itemList = (sender as FrameworkElement).DataContext as ItemListViewModel;
                // The slider must already be registered by IconSlider_Loaded for this tab type. If
                // it is not, the indexer throws KeyNotFoundException, which is logged below, and
                // the icon size stays unchanged.
                var slider = sliders[itemList.TabContentType];
                if (slider != null)
                {
                    if (e.Delta > 0)
                    {
                        // Each wheel notch moves the slider by 16 and never clamps. For example,
                        // with a maximum of 64, a value of 48 becomes 64, but a value of 56 stays
                        // at 56 because 72 exceeds the maximum. The command runs only when the
                        // value actually changed.
                        if (slider.Value + 16 <= slider.Maximum)
                        {
                            slider.Value += 16;
                            Commands.ContentModeCommands.IconSliderChangedCommand.TryExecute(itemList);
                        }
                    }
                    else if (e.Delta < 0)
                    {
                        // This is the same rule at the lower end. A value of 24 with a minimum of
                        // 16 stays at 24, because 8 is below the minimum.
                        if (slider.Value - 16 >= slider.Minimum)
                        {
                            slider.Value -= 16;
                            Commands.ContentModeCommands.IconSliderChangedCommand.TryExecute(itemList);
                        }
                    }
                }
                

            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        #endregion

        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A DataContext that is not a ContentModeViewModel makes ViewModel null. The
                // resulting exception is logged, and nothing is cleared.
                var ViewModel = DataContext as ContentModeViewModel;

                ItemListViewModel itemList = ViewModel.DetailItems.FirstOrDefault(x => x.TabContentType == ViewModel.SelectedTab);

                // The ViewsOnSheets tab has no matching entry in DetailItems, so its selection
                // lives on the Sheets list instead.
                if (ViewModel.SelectedTab == TabContentType.ViewsOnSheets)
                {
                    itemList = ViewModel.Sheets;
                }

                if (itemList == null)
                {
                    return;
                }

                // While types are being viewed, the selection belongs to the sub list rather than
                // the outer list, so that is the one cleared.
                if (itemList.IsViewingTypes)
                {
                    itemList.SubItemList.UnselectAll();
                }
                else
                {
                    itemList.UnselectAll();
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the menu options per file type
        /// </summary>
        #region BuildContextMenu
        public void BuildContextMenu(ContentModeViewModel contentModeViewModel)
        {
            // The menu is a shared resource that is rebuilt on every call. Clearing it first keeps
            // items from piling up across calls.
            var cm = Resources["OptionsContextMenu"] as ContextMenu;
            cm.Items.Clear();

            // Open in Revit
            if (contentModeViewModel.FileType != RevitFileType.FamilyTemplate && contentModeViewModel.FileType != RevitFileType.FabricationService)
            {
                cm.Items.Add(new MenuItem
                {
                    Header = "Open in Revit",
                    Command = Commands.ContentModeCommands.OpenFileCommand
                });
            }

            // Project templates and family templates share the same command, and only the header
            // text differs.
            if (contentModeViewModel.FileType == RevitFileType.ProjectTemplate || contentModeViewModel.FileType == RevitFileType.FamilyTemplate)
            {
                // Load into New Project

                cm.Items.Add(new MenuItem
                {
                    Header = (contentModeViewModel.FileType == RevitFileType.ProjectTemplate) ? "New Project" : "New Family",
                    Command = Commands.ContentModeCommands.LoadTemplateCommand
                });
            }

            // separator
            cm.Items.Add(new MenuItem
            {
                IsEnabled = false,
                Header = new System.Windows.Shapes.Rectangle
                {
                    Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7d7d7d")),
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Margin = new Thickness(-8, 0, -8, 0)
                }
            });

            if (contentModeViewModel.FileType == RevitFileType.Project)
            {
                // Load as Group
                
                var loadAsGroup = new MenuItem
                {
                    Header = "Load as Group",
                    Command = Commands.ContentModeCommands.LoadAsGroupCommand
                };

                cm.Items.Add(loadAsGroup);
            }

            if(contentModeViewModel.FileType == RevitFileType.Project)
            {
                // Inserting views is offered only when the project has at least one sheet, view or
                // schedule to insert.
                if(contentModeViewModel.Sheets.Any() || contentModeViewModel.Views.Any() || contentModeViewModel.Schedules.Any())
                {
                    // Open Insert Views from File
                    cm.Items.Add(new MenuItem
                    {
                        Header = "Open Insert Views from File",
                        Command = Commands.ContentModeCommands.InsertViewsFromFileCommand
                    });
                }
            }

            if (contentModeViewModel.FileType == RevitFileType.Family)
            {
                // Load Family in Active Doc
                cm.Items.Add(new MenuItem
                {
                    Header = "Load Family into Project",
                    Command = Commands.ContentModeCommands.InsertFamilyCommand
                });

            }

            // The type catalog entry needs a family that reports HasTypeCatalog as exactly true.
            if (contentModeViewModel.FileType == RevitFileType.Family && contentModeViewModel.HasTypeCatalog == true)
            {
                // Load Type Catalogue in Active Doc
                cm.Items.Add(new MenuItem
                {
                    Header = "Open Type Catalog Viewer",
                    Command = Commands.ContentModeCommands.LoadTypeCatalogCommand
                });
            }
        }
        #endregion

        #region DisplayThisVisibility
        /// <summary>
        /// Only show "Show filtered x" for publisher firms as rest users will not be allowed to flip
        /// </summary>
        private Visibility DisplayThisVisibility(ConcurrentObservableCollection<ItemListViewModel> detailItems, bool isPublisher, bool isHarvestContent)
        {
            // Collapsed is the default. Any exception in the loop below is swallowed, so the
            // control falls back to collapsed.
            var visibility = Visibility.Collapsed;

            try
            {
                var isFiltered = false;

                // show only if the list actually has any filtered content
                foreach (var detailItem in detailItems)
                {
                    // A single hidden item in any one list is enough to count the content as
                    // filtered.
                    if (detailItem.ListItems.FirstOrDefault(x => !x.IsVisible) != null)
                    {
                        isFiltered = true;
                        break;
                    }
                }

                // if conditions are true we set the visibility true which eventually changes the control to visible
                if (isFiltered && isPublisher && !isHarvestContent)
                {
                    visibility = Visibility.Visible;
                }
            }
            catch
            {
            }

            return visibility;
        }
        #endregion

        #endregion
    }
}
