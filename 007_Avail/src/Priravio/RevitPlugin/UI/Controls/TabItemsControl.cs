/*
 * Code-behind for a WPF control that shows one tab's content list, exposes dependency properties
 * the host binds to, and turns gestures into commands. The search-box handlers toggle a
 * placeholder TextBlock and a clear Button found in the box's visual tree. Ctrl+wheel and the icon
 * slider change IconSize and then run IconSliderChangedCommand, and scroll events copy the list's
 * offset into VerticalOffset. Mouse moves, selection changes and row presses hand the selected
 * items, or the row's item, to the drag, selection, click and double-click commands.
 * TabItemListView_Loaded must run before offset tracking works, and most handlers swallow their
 * exceptions, so a missing template part or an unset command fails silently.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using System.Windows.Input;
using AVAIL.UI.Core.Helpers;
using AVAIL.UI.Core.Enums;
using AVAIL.UI.Core.Extensions;
using static System.Net.Mime.MediaTypeNames;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Commands;
using AVAIL.UI.Core;

namespace Avail.RevitPlugin.UI.Controls
{
    /// <summary>
    /// Interaction logic for TabItemsControl.xaml
    /// </summary>
    public partial class TabItemsControl : UserControl
    {
        #region Attached properties

        /// <summary>
        /// Registered with RegisterAttached, but read and written through the instance wrappers
        /// below, with TabItemsControl as owner. Without metadata, each one defaults to the default
        /// value of its type.
        /// </summary>
        public static readonly DependencyProperty FileTypeProperty =
            DependencyProperty.RegisterAttached("FileType", typeof(RevitFileType), typeof(TabItemsControl));

        public static readonly DependencyProperty TabContentTypeProperty =
            DependencyProperty.RegisterAttached("TabContentType", typeof(TabContentType), typeof(TabItemsControl));

        public static readonly DependencyProperty SelectionOptionProperty =
            DependencyProperty.RegisterAttached("SelectionOption", typeof(SelectionOption), typeof(TabItemsControl));

        public static readonly DependencyProperty ListCollectionViewProperty =
            DependencyProperty.RegisterAttached("ListCollectionView", typeof(ListCollectionView), typeof(TabItemsControl));

        public static readonly DependencyProperty ViewModeProperty =
            DependencyProperty.Register("ViewMode", typeof(ViewMode), typeof(TabItemsControl));

        /// <summary>
        /// The default must be the double 0.0. WPF checks the default against the property type at
        /// registration, and an int 0 would throw when the class loads.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(TabItemsControl), new PropertyMetadata(0.0));

        public static readonly DependencyProperty SelectedIndexProperty =
        DependencyProperty.RegisterAttached("SelectedIndex", typeof(int), typeof(TabItemsControl), new PropertyMetadata(default(int)));

        /// <summary>
        /// Bindings and styles call GetValue and SetValue directly and bypass these wrappers, so
        /// the wrappers must do nothing else; logic added here would not run for values set from
        /// XAML.
        /// </summary>
        public RevitFileType FileType
        {
            get => (RevitFileType)GetValue(FileTypeProperty);
            set => SetValue(FileTypeProperty, value);
        }

        public TabContentType TabContentType
        {
            get => (TabContentType)GetValue(TabContentTypeProperty);
            set => SetValue(TabContentTypeProperty, value);
        }

        public SelectionOption SelectionOption
        {
            get => (SelectionOption)GetValue(SelectionOptionProperty);
            set => SetValue(SelectionOptionProperty, value);
        }

        public ListCollectionView ListCollectionView
        {
            get => (ListCollectionView)GetValue(ListCollectionViewProperty);
            set => SetValue(ListCollectionViewProperty, value);
        }

        public ViewMode ViewMode
        {
            get => (ViewMode)GetValue(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }

        public double VerticalOffset
        {
            get => (double)GetValue(VerticalOffsetProperty);
            set => SetValue(VerticalOffsetProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }
        #endregion

        /// <summary>
        /// These properties are registered without metadata, so they default to false, 0 or null
        /// and have no change callbacks. The code-behind below never reads them, so their effect
        /// comes only through bindings.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(TabItemsControl));

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public static readonly DependencyProperty IsVersionSupportedProperty =
            DependencyProperty.Register("IsVersionSupported", typeof(bool), typeof(TabItemsControl));

        public bool IsVersionSupported
        {
            get => (bool)GetValue(IsVersionSupportedProperty);
            set => SetValue(IsVersionSupportedProperty, value);
        }

        public static readonly DependencyProperty HasTypeCatalogProperty =
            DependencyProperty.Register("HasTypeCatalog", typeof(bool), typeof(TabItemsControl));

        public bool HasTypeCatalog
        {
            get => (bool)GetValue(HasTypeCatalogProperty);
            set => SetValue(HasTypeCatalogProperty, value);
        }

        public static readonly DependencyProperty OptionsContextMenuProperty =
            DependencyProperty.Register("OptionsContextMenu", typeof(ContextMenu), typeof(TabItemsControl));

        public ContextMenu OptionsContextMenu
        {
            get => (ContextMenu)GetValue(OptionsContextMenuProperty);
            set => SetValue(OptionsContextMenuProperty, value);
        }

        public static readonly DependencyProperty HasItemsProperty =
            DependencyProperty.Register("HasItems", typeof(bool), typeof(TabItemsControl));

        public bool HasItems
        {
            get => (bool)GetValue(HasItemsProperty);
            set => SetValue(HasItemsProperty, value);
        }

        public static readonly DependencyProperty SelectedItemsCountProperty =
            DependencyProperty.Register("SelectedItemsCount", typeof(int), typeof(TabItemsControl));

        public int SelectedItemsCount
        {
            get => (int)GetValue(SelectedItemsCountProperty);
            set => SetValue(SelectedItemsCountProperty, value);
        }

        public static readonly DependencyProperty HasViewModesProperty =
            DependencyProperty.Register("HasViewModes", typeof(bool), typeof(TabItemsControl));

        public bool HasViewModes
        {
            get => (bool)GetValue(HasViewModesProperty);
            set => SetValue(HasViewModesProperty, value);
        }

        #region TEXT SEARCH DEPENDENCY PROPERTY
        /// <summary>
        /// The code-behind never reads TextSearch; the search handlers below change only the
        /// visibility of the box's placeholder and clear button.
        /// </summary>
        public static readonly DependencyProperty TextSearchProperty =
            DependencyProperty.Register("TextSearch", typeof(string), typeof(TabItemsControl));

        public string TextSearch
        {
            get => (string)GetValue(TextSearchProperty);
            set => SetValue(TextSearchProperty, value);
        }

        /// <summary>
        /// Computed on each read from TabContentType. As a plain CLR property it raises no change
        /// notification, so a binding to it is not refreshed when TabContentType changes later.
        /// </summary>
        public string Placeholder
        {
            get
            {
                return $"Search {Mappings.TAB_CONTENT_TYPE_MAPPING[TabContentType]}";
            }
        }

        #endregion

        #region ICON SIZE DEPENDENCY PROPERTY
        /// <summary>
        /// Registered without metadata, so it starts at 0.0 until a binding or the host sets it;
        /// Content_PreviewMouseWheel reads and changes it.
        /// </summary>
        public static readonly DependencyProperty IconSizeProperty =
            DependencyProperty.Register("IconSize", typeof(double), typeof(TabItemsControl));

        public double IconSize
        {
            get => (double)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        #endregion

        #region MORE DEPENDENCY PROPERTY

        /// <summary>
        /// While IsViewingTypes is true, the XAML collapses the main list grid and shows this view
        /// model through SubItemListTemplate. Setting IsViewingTypes back to false shows the main list
        /// again.
        /// </summary>
        public static readonly DependencyProperty SubItemListProperty =
            DependencyProperty.RegisterAttached("SubItemList", typeof(ItemListViewModel), typeof(TabItemsControl));

        public static readonly DependencyProperty IsViewingTypesProperty =
            DependencyProperty.Register("IsViewingTypes", typeof(bool), typeof(TabItemsControl));

        public static readonly DependencyProperty IsHarvestContentProperty =
            DependencyProperty.Register("IsHarvestContent", typeof(bool), typeof(TabItemsControl));

        public static readonly DependencyProperty IsExperimentalProperty =
            DependencyProperty.Register("IsExperimental", typeof(bool), typeof(TabItemsControl));

        public ItemListViewModel SubItemList
        {
            get => (ItemListViewModel)GetValue(SubItemListProperty);
            set => SetValue(SubItemListProperty, value);
        }

        public bool IsViewingTypes
        {
            get => (bool)GetValue(IsViewingTypesProperty);
            set => SetValue(IsViewingTypesProperty, value);
        }

        public bool IsHarvestContent
        {
            get => (bool)GetValue(IsHarvestContentProperty);
            set => SetValue(IsHarvestContentProperty, value);
        }

        public bool IsExperimental
        {
            get => (bool)GetValue(IsExperimentalProperty);
            set => SetValue(IsExperimentalProperty, value);
        }

        public static readonly DependencyProperty SelectionChangedCommandProperty =
            DependencyProperty.Register("SelectionChangedCommand", typeof(ICommand), typeof(TabItemsControl));

        public ICommand SelectionChangedCommand
        {
            get => (ICommand)GetValue(SelectionChangedCommandProperty);
            set => SetValue(SelectionChangedCommandProperty, value);
        }

        public static readonly DependencyProperty DragCommandProperty =
           DependencyProperty.Register("DragCommand", typeof(ICommand), typeof(TabItemsControl));

        public ICommand DragCommand
        {
            get => (ICommand)GetValue(DragCommandProperty);
            set => SetValue(DragCommandProperty, value);
        }

        public static readonly DependencyProperty BrowseBackCommandProperty =
         DependencyProperty.Register("BrowseBackCommand", typeof(ICommand), typeof(TabItemsControl));

        public ICommand BrowseBackCommand
        {
            get => (ICommand)GetValue(BrowseBackCommandProperty);
            set => SetValue(BrowseBackCommandProperty, value);
        }

        /// <summary>
        /// The handlers call this with Execute rather than TryExecute, so its CanExecute is not
        /// consulted. If the property is unset, the resulting NullReferenceException is swallowed
        /// by their catch blocks.
        /// </summary>
        public static readonly DependencyProperty IconSliderChangedCommandProperty =
            DependencyProperty.Register("IconSliderChangedCommand", typeof(ICommand), typeof(TabItemsControl));

        public ICommand IconSliderChangedCommand
        {
            get => (ICommand)GetValue(IconSliderChangedCommandProperty);
            set => SetValue(IconSliderChangedCommandProperty, value);
        }

        #endregion

        /// <summary>
        /// InitializeComponent loads the compiled XAML and connects the event handlers named below,
        /// which rely on that wiring.
        /// </summary>
        public TabItemsControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Focus hides the placeholder at once, but hides the clear button only for an empty box,
        /// so existing text keeps its button. Both parts come from FindVisualChild on the box; a
        /// null result makes the access throw, which the catch swallows, and nothing further
        /// changes.
        /// </summary>
        private void TextSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is TextBox tb)
                {
                    var placeholder = tb.FindVisualChild<TextBlock>();
                    var clearButton = tb.FindVisualChild<Button>();

                    placeholder.Visibility = Visibility.Collapsed;
                    if (string.IsNullOrEmpty(tb.Text))
                    {
                        clearButton.Visibility = Visibility.Collapsed;
                    }
                };
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Leaving focus restores the placeholder only when the box is empty; when text is present,
        /// both parts keep their current state.
        /// </summary>
        private void TextSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is TextBox tb)
                {
                    var placeholder = tb.FindVisualChild<TextBlock>();
                    var clearButton = tb.FindVisualChild<Button>();

                    if (string.IsNullOrEmpty(tb.Text))
                    {
                        placeholder.Visibility = Visibility.Visible;
                        clearButton.Visibility = Visibility.Collapsed;
                    }
                };
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Acts only when text is present. Deleting all the text by typing leaves the placeholder
        /// hidden until focus is lost or the clear button is used.
        /// </summary>
        private void TextSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is TextBox tb)
                {
                    var placeholder = tb.FindVisualChild<TextBlock>();
                    var clearButton = tb.FindVisualChild<Button>();

                    if (!string.IsNullOrEmpty(tb.Text))
                    {
                        placeholder.Visibility = Visibility.Collapsed;
                        clearButton.Visibility = Visibility.Visible;
                    }
                };
            }
            catch (Exception) { }
        }

        /// <summary>
        /// For a routed event, sender is the element the handler is attached to. This method
        /// therefore acts only when the handler sits on the TextBox and receives the Click bubbling
        /// up from its inner button; attached to the button itself, sender would be a Button and
        /// the method would do nothing.
        /// </summary>
        private void ClearSearchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is TextBox tb)
                {
                    var textBlock = tb.FindVisualChild<TextBlock>();
                    var button = tb.FindVisualChild<Button>();

                    // Clear raises TextChanged, but that handler ignores empty text, so the
                    // placeholder and button are reset here instead.
                    tb?.Clear();
                    if (textBlock != null) textBlock.Visibility = Visibility.Visible;
                    if (button != null) button.Visibility = Visibility.Collapsed;
                };
            }
            catch (Exception) { }
        }

        private void IconSlider_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is FrameworkElement fe)
                {
                    var context = fe.DataContext;
                };
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs once, when the slider thumb is released, rather than on every value change, and
        /// passes the slider's ItemListViewModel. A DataContext of any other type is ignored.
        /// </summary>
        private void IconSlider_DragCompleted(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is FrameworkElement fe)
                {
                    var context = fe.DataContext as ItemListViewModel;
                    if (context == null) return;
                    IconSliderChangedCommand.Execute(context);
                };
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Wheel resizing works only while Ctrl is held. e.Handled is not set, so the wheel event
        /// still goes on to the list's own scrolling.
        /// </summary>
        private void Content_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // Masking with Control gives 0 when Ctrl is up, so the handler returns; other
                // modifiers held together with Ctrl do not block it.
                if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0) return;

                var context = (sender as FrameworkElement).DataContext as ItemListViewModel;
                if (context == null) return;

                    // Steps are 16, and a step is taken only if the result stays within 128 to
                    // 352. At 336, a scroll up gives 352; at 352 it stops, since 368 exceeds 352.
                    // At 144, a scroll down gives 128; at 128 it stops, since 112 is below the
                    // limit. A size below 128, such as the unset 0.0, can only grow.
                    if (e.Delta > 0 && IconSize + 16 <= 352) // SCROLL UP
                    {
                        // IconSize changes before the command runs, so if the command throws, the
                        // catch leaves the new size in place.
                        IconSize += 16;
                        IconSliderChangedCommand.Execute(context);
                    }
                    else if (e.Delta < 0 && IconSize - 16 >= 128) // SCROLL DOWN
                    {
                        IconSize -= 16;
                        IconSliderChangedCommand.Execute(context);
                    }
            }
            catch (Exception) { }
        }

        private void TabItemListView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The presenter finds a tab's list by this name to expand or collapse its groups.
                ((FrameworkElement)sender).Name = $"m{TabContentType}ListView";
                // If no ScrollViewer is found, the null access is caught and this list's offset is
                // never tracked.
                var scrollViewer = (sender as DependencyObject).FindVisualChild<ScrollViewer>();
                scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
                // The Unloaded handler removes the ScrollChanged subscription, so a list that
                // leaves the visual tree stops writing VerticalOffset.
                scrollViewer.Unloaded += ScrollViewer_Unloaded;
            }
            catch { }
        }

        private void ScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            var scrollViewer = (sender as ScrollViewer);
            if (scrollViewer != null)
            {
                if (scrollViewer != null)
                    scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                var scrollViewer = (sender as ScrollViewer);
                if (scrollViewer != null)
                {
                    // With a ScrollableHeight of 0 (all content fits, or the list has not been
                    // laid out yet), the stored offset is left as it is rather than reset to 0, so
                    // a previously saved position survives.
                    if (scrollViewer != null && scrollViewer.ScrollableHeight != 0)
                    {
                        VerticalOffset = scrollViewer.VerticalOffset;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Serves the main list and the sub-list: a move with the left button down drags the
        /// list's selected items.
        /// </summary>
        private void TabItemListView_MouseMove(object sender, MouseEventArgs e)
        {
            // There is no drag-distance threshold: every move event with the left button down and
            // a non-empty selection calls DragCommand with the live SelectedItems collection.
            if (e.LeftButton == MouseButtonState.Pressed && sender is ListView { SelectedItems.Count: > 0 } listView)
            {
                DragCommand.TryExecute(listView.SelectedItems);
            }
        }

        private void TabItemListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListView listView)
            {
                // Sends the full SelectedItems rather than e.AddedItems, so the command sees the
                // whole multi-selection after each change.
                SelectionChangedCommand.TryExecute(listView.SelectedItems);
            }
        }

        /// <summary>
        /// A press on a row raises the click command with the row's item; the second press of a
        /// double-click raises the double-click command instead.
        /// </summary>
        private void TabItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only rows whose DataContext is an ItemViewModel qualify. ClickCount counts rapid
            // presses, so a triple press sends click, then double-click, then click again.
            // e.Handled is not set, so the tunneling press still reaches the row's normal
            // selection handling.
            if (sender is ListViewItem { DataContext: ItemViewModel item })
            {
                if (e.ClickCount == 2)
                    ContentModeCommands.DoubleClickCommand.TryExecute(item);
                else
                    ContentModeCommands.ClickCommand.TryExecute(item);
            }
        }
    }
}
