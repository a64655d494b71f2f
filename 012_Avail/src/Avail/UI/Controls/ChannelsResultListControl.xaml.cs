/*
 * Code-behind for a channel results control. It exposes commands, channel groups, channel results
 * and a group-search flag as dependency properties for its XAML to bind, and it adds horizontal
 * scrolling helpers for the inner ChannelListView. ResetScroll moves that list back to its
 * leftmost offset and logs any exception instead of throwing it. The two repeat-button handlers
 * step a ScrollViewer stored in the button's Tag one line left or right.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Common.Logging;
using Avail.UI.Extensions;
using Avail.UI.ViewModels;

namespace Avail.UI.Controls
{    
    /// <summary>
    /// Interaction logic for ChannelsResultListControl.xaml
    /// </summary>
    public partial class ChannelsResultListControl
    {
        #region Private Field
        /// <summary>
        /// This is a static logger named "Avail.UI", shared by all instances; ResetScroll reports
        /// its failures here.
        /// </summary>
        private static readonly ILog LOG = LogManager.GetLogger("Avail.UI");
        #endregion

        #region Dependency Properties
        /// <summary>
        /// These are registered without metadata, so the commands and collections default to null
        /// and IsGroupSearch defaults to false.
        /// </summary>
        public static readonly DependencyProperty SelectCommandProperty =
            DependencyProperty.Register("SelectCommand", typeof(ICommand), typeof(ChannelsResultListControl));
        public static readonly DependencyProperty DeselectCommandProperty =
            DependencyProperty.Register("DeselectCommand", typeof(ICommand), typeof(ChannelsResultListControl));
        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register("DoubleClickCommand", typeof(ICommand), typeof(ChannelsResultListControl));

        /// <summary>
        /// ChannelGroups and ChannelsResult are typed as ICollection, so any collection type can be
        /// bound, not only observable ones.
        /// </summary>
        public static readonly DependencyProperty ChannelGroupsProperty =
            DependencyProperty.Register("ChannelGroups", typeof(ICollection<ChannelGroupViewModel>), typeof(ChannelsResultListControl));
        public static readonly DependencyProperty ChannelsResultProperty =
            DependencyProperty.Register("ChannelsResult", typeof(ICollection<ChannelViewModel>), typeof(ChannelsResultListControl));
        public static readonly DependencyProperty IsGroupSearchProperty =
            DependencyProperty.Register("IsGroupSearch", typeof(bool), typeof(ChannelsResultListControl));
        #endregion

        #region Properties
        // ReSharper disable once PropertyCanBeMadeInitOnly.Global
        public ICommand SelectCommand
        {
            // The wrappers only forward to GetValue and SetValue. A XAML binding sets the
            // dependency property directly and skips the wrapper, so logic added to a setter would
            // not run for bound values.
            get { return (ICommand)GetValue(SelectCommandProperty); }
            set { SetValue(SelectCommandProperty, value); }
        }
        
        // ReSharper disable once PropertyCanBeMadeInitOnly.Global
        public ICommand DeselectCommand
        {
            get { return (ICommand)GetValue(DeselectCommandProperty); }
            set { SetValue(DeselectCommandProperty, value); }
        }
        
        // ReSharper disable once PropertyCanBeMadeInitOnly.Global
        public ICommand DoubleClickCommand
        {
            get { return (ICommand)GetValue(DoubleClickCommandProperty); }
            set { SetValue(DoubleClickCommandProperty, value); }
        }

        // ReSharper disable once PropertyCanBeMadeInitOnly.Global
        public ICollection<ChannelGroupViewModel> ChannelGroups
        {
            get { return (ICollection<ChannelGroupViewModel>)GetValue(ChannelGroupsProperty); }
            set { SetValue(ChannelGroupsProperty, value); }
        }
        
        // ReSharper disable once PropertyCanBeMadeInitOnly.Global
        public ICollection<ChannelViewModel> ChannelsResult
        {
            get { return (ICollection<ChannelViewModel>)GetValue(ChannelsResultProperty); }
            set { SetValue(ChannelsResultProperty, value); }
        }

        public bool IsGroupSearch
        {
            get { return (bool)GetValue(IsGroupSearchProperty); }
            set
            {
                SetValue(IsGroupSearchProperty, value);
            }
        }
        #endregion

        public ChannelsResultListControl()
        {
            // InitializeComponent builds the XAML tree, including ChannelListView, which
            // ResetScroll depends on.
            InitializeComponent();
        }

        public void ResetScroll()
        {
            try
            {
                // If FindChild returns no ScrollViewer (for example before the template is
                // applied), the null-conditional call skips scrolling.
                ScrollViewer scrollViewer = ChannelListView.FindChild<ScrollViewer>();
                scrollViewer?.ScrollToHorizontalOffset(0);
            }
            catch (Exception e)
            {
                // Any error while searching or scrolling is only logged, so callers never see an
                // exception from ResetScroll.
                LOG.Error(e);
            }
        }

        private void ScrollLeftButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag must hold the ScrollViewer. If the sender is not a RepeatButton or
            // the Tag holds anything else, the click does nothing. A RepeatButton raises Click
            // repeatedly while it is held, so holding it keeps scrolling.
            if ((sender as RepeatButton)?.Tag is ScrollViewer scrollViewer)
            {
                scrollViewer.LineLeft();
            }
        }

        private void ScrollRightButton_Click(object sender, RoutedEventArgs e)
        {
            // This mirrors the left handler: LineRight moves by one line unit per Click.
            if ((sender as RepeatButton)?.Tag is ScrollViewer scrollViewer)
            {
                scrollViewer.LineRight();
            }
        }
    }
}
