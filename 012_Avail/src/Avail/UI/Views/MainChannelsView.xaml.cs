/*
 * Code-behind for a channels view whose favorites list shows only channel view models flagged as
 * favorite. On load it installs that filter on the list's default collection view and refreshes
 * it, and RefreshList re-applies it later. Side-panel expansion and view-mode changes are
 * forwarded to static MainChannelsCommand commands. The list's scroll position is mirrored into
 * VerticalOffset, and BeginClipboardAnimation shows and then fades the clipboard notice grid.
 */
using Avail.UI.Controls;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Avail.UI.Commands;
using Common.Logging;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for MainChannelsView.xaml
    /// </summary>
    public partial class MainChannelsView : UserControl, IView
    {
        #region Private Members
        private static readonly ILog LOG = LogManager.GetLogger("Avail.UI");
        #endregion
        #region Constructors
        public MainChannelsView()
        {
            InitializeComponent();
            // Passing true registers the handler for handled events too, so it still runs when
            // list items consume the left click for selection.
            this.FavoritesListView.AddHandler(
                MouseLeftButtonDownEvent
                , new MouseButtonEventHandler(ChannelListView_MouseLeftButtonDown)
                , true);
            this.Loaded += MainChannelsView_Loaded;
        }

        internal void SetDataContext()
        {
        }

        public void RefreshList()
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(FavoritesListView.ItemsSource);
            view?.Refresh();
        }

        private void MainChannelsView_Loaded(object sender, RoutedEventArgs e)
        {
            // The default view is shared by every control bound to the same collection without its
            // own view, so this filter affects all of them.
            CollectionViewSource.GetDefaultView(FavoritesListView.ItemsSource).Filter = FavoritesFilter;
            this.RefreshList();
        }

        /// <summary>
        /// An item passes only when IsFavorite is true. Changing that flag does not re-filter the
        /// list until RefreshList runs.
        /// </summary>
        private bool FavoritesFilter(object item) => (item as ChannelViewModel).IsFavorite;

        #endregion
        private void ChannelListView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void FavoritesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        #region Window Events
        private void cLeftSidePanel_ExpandedChanged(object sender, RoutedEventArgs e)
        {
            // The panel's new expanded state is passed as the command parameter.
            MainChannelsCommand.NavigationPanelToggleCommand.TryExecute(cLeftSidePanel.IsExpanded);
        }

        private void SidePanelSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            double _ = this.SidePanelView.ActualWidth;
        }
        #endregion
        #region Unwireup these messy Events

        private void ChannelName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion
        public void BeginClipboardAnimation()
        {
            // Timeline: the grid holds opacity 1 for 1.5 s, then fades to 0 between 1.5 s and 1.7
            // s. With the default HoldEnd fill it stays at 0 after the 3 s storyboard until Begin
            // is called again.
            Storyboard copyAnimationSB = new Storyboard()
            {
                Duration = TimeSpan.FromSeconds(3f)
            };

            // From and To are both 1, so this pins the grid fully visible for the first 1.5 s,
            // even when an earlier run left it at 0.
            var textTitleAnimation = new DoubleAnimation()
            {
                From = 1.0,
                To = 1.0,
                Duration = TimeSpan.FromSeconds(1.5f),
            };

            // TEXT 'Content copied to clipboard' animation
            var clipboardContentAnimation = new DoubleAnimation()
            {
                From = 1.0,
                To = 0.0,
                BeginTime = TimeSpan.FromSeconds(1.5f),
                Duration = TimeSpan.FromSeconds(0.2),
            };

            copyAnimationSB.Children.Add(textTitleAnimation);
            copyAnimationSB.Children.Add(clipboardContentAnimation);

            Storyboard.SetTarget(textTitleAnimation, this.MainClipboardGrid);
            Storyboard.SetTarget(clipboardContentAnimation, this.MainClipboardGrid);

            Storyboard.SetTargetProperty(textTitleAnimation, new PropertyPath("Opacity"));
            Storyboard.SetTargetProperty(clipboardContentAnimation, new PropertyPath("Opacity"));

            copyAnimationSB.Begin();
        }
        #region Side Panel View Model Event Callbacks
        private void SidePanelView_ViewModeChange(object sender, SidePanelViewModelChangeEventArgs e)
        {
            try
            {
                MainChannelsCommand.SidePanelViewModeChangeCommand.TryExecute(e.NewMode);
            }
            catch (Exception ex)
            {
                // After logging, the main window header and its tab are made visible for this
                // element as a fallback state.
                LOG.Error(ex);
                MainWindow.SetHeaderIsVisible(this, true);
                MainWindow.SetHeaderTabIsVisible(this, true);
            }
        }
        #endregion

        /// <summary>
        /// Registered as an attached property with default 0.0, but read and written here through
        /// the instance wrapper.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.RegisterAttached(
            "VerticalOffset", typeof(double), typeof(MainChannelsView), new PropertyMetadata(0.0));
        public double VerticalOffset
        {
            get => (double)GetValue(VerticalOffsetProperty);
            set => SetValue(VerticalOffsetProperty, value);
        }

        private void FavoritesListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (sender is ScrollViewer scrollViewer)
                {
                    // Keeps VerticalOffset equal to the list's current scroll position so bindings
                    // can read it.
                    VerticalOffset = scrollViewer.VerticalOffset;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void FavoritesListView_DragEnter(object sender, DragEventArgs e) { }

        private void FavoritesListView_DragLeave(object sender, DragEventArgs e) { }

        private void FavoritesListView_MouseUp(object sender, MouseButtonEventArgs e) { }

        private void FavoritesListView_Drop(object sender, DragEventArgs e) { }
    }
}
