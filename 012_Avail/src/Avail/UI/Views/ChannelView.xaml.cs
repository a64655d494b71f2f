using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.Models;
using Avail.UI.ViewModels;
using static Hydrogen.Net.Core.Events.ContentEvents;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for ChannelView.xaml
    /// </summary>
    public partial class ChannelView : UserControl, IView
    {
        private Point _dragStart;
        private bool _dragSent;

        public ChannelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the drop target shown while something is dragged over the channel.
        /// </summary>
        public void ResetDragView()
        {
            DragOverlay.Visibility = Visibility.Collapsed;
        }

        public void ScrollToTop()
        {
            ContentListView.FindChild<ScrollViewer>()?.ScrollToTop();
        }

        private void ChannelView_DragEnter(object sender, DragEventArgs e)
        {
            DragOverlay.Visibility = Visibility.Visible;
        }

        private void ChannelView_DragLeave(object sender, DragEventArgs e)
        {
            ResetDragView();
        }

        private void ChannelView_Drop(object sender, DragEventArgs e)
        {
            ResetDragView();
            ChannelCommands.AddContentCommand.TryExecute(e);
        }

        /// <summary>
        /// An empty selection deselects; otherwise the selected items are the new selection.
        /// </summary>
        private void ContentListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var command = ContentListView.SelectedItems.Count > 0 ? ChannelCommands.ContentSelectionChangedCommand : ChannelCommands.DeselectContentCommand;
            command.TryExecute(ContentListView.SelectedItems);
        }

        /// <summary>
        /// The next page is asked for once the list is scrolled to its end.
        /// </summary>
        private void ContentListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.ExtentHeight > 0 && e.VerticalOffset + e.ViewportHeight >= e.ExtentHeight)
            {
                ChannelCommands.ScrollCommand.TryExecute();
            }
        }

        private void ContentListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(null);
            _dragSent = false;
        }

        /// <summary>
        /// A drag of the selection sends it once per press, after the mouse has moved the system's
        /// drag distance.
        /// </summary>
        private void ContentListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var moved = e.GetPosition(null) - _dragStart;
            if (e.LeftButton != MouseButtonState.Pressed || _dragSent || ContentListView.SelectedItems.Count == 0 ||
                Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            _dragSent = true;
            ChannelCommands.DragCommand.TryExecute(ContentListView.SelectedItems);
            // Within the app the selection can be dropped on the related content panel.
            var related = new AvailRelatedContentDragFormat();
            foreach (var item in ContentListView.SelectedItems)
            {
                if (item is ContentViewModel content)
                {
                    related.ContentIds.Add(content.Id);
                }
            }
            DragDrop.DoDragDrop(ContentListView, new DataObject(typeof(AvailRelatedContentDragFormat), related), DragDropEffects.Link);
        }

        private void Thumbnail_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            ChannelCommands.HandleImageFailedCommand.TryExecute(new ImageFailedEventArgs { ExceptionArgs = e, PreviewType = "Thumbnail" });
        }

        private void IconSlider_DragCompleted(object sender, RoutedEventArgs e)
        {
            ChannelCommands.IconSliderChangedCommand.TryExecute();
        }

        private void ViewMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChannelCommands.ViewModeChangedCommand.TryExecute();
        }

        /// <summary>
        /// A checked card is selected, an unchecked one deselected; either filters the channel.
        /// </summary>
        private void KeyCard_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            var cards = new List<KeyCardViewModel> { (KeyCardViewModel)checkBox.DataContext };
            var command = checkBox.IsChecked == true ? ChannelCommands.KeyCardSelectCommand : ChannelCommands.KeyCardDeSelectCommand;
            command.TryExecute(cards);
        }
    }
}
