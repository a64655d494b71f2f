using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Controls;
using Avail.UI.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace Avail.UI.Views
{
	/// <summary>
	/// Interaction logic for CrossChannelView.xaml
	/// </summary>
	public partial class CrossChannelView : UserControl, IView
	{
        #region Construction

        /// <summary>
        /// Initialize a new instance of CrossChannelView
        /// </summary>
        public CrossChannelView()
		{
			this.InitializeComponent();
        }
        #endregion Construction

        #region Event Handlers

        /// <summary>
        /// Builds the menu with no channel selected, which leaves only the Refresh entry.
        /// </summary>
        public void BuildContextMenu()
        {
            BuildChannelContextMenu(null, null);
        }

        /// <summary>
        /// Rebuilds the channel context menu from scratch on every call. With no channel selected
        /// only Refresh is shown; otherwise the show/hide, link and details entries come first, and
        /// group management follows for subscribed channels.
        /// </summary>
        public void BuildChannelContextMenu(ChannelViewModel selectedChannel, CrossChannelViewModel viewModel)
        {
            var contextMenu = (ContextMenu)this.Resources["CrossChannelContextMenu"];

            // Clearing first stops items from piling up across repeated openings of the shared
            // resource menu.
            contextMenu.Items.Clear();

            if (selectedChannel != null)
            {
                contextMenu.Items.Add(new MenuItem
                {
                    Header = selectedChannel.IsSubscribed ? Properties.Resources.Label_hide_channel : Properties.Resources.Label_unhide_channel,
                    Command = CrossChannelCommands.ShowHideChannelCommand,
                    CommandParameter = selectedChannel
                });
                contextMenu.Items.Add(new MenuItem
                {
                    Header = Properties.Resources.Label_get_link,
                    Command = MainChannelsCommand.GetLinkCommand,
                    CommandParameter = selectedChannel
                });
                contextMenu.Items.Add(new MenuItem
                {
                    Header = Properties.Resources.Label_view_channel_details,
                    Command = CrossChannelCommands.ShowEditChannelCommand
                });
                // Group management is offered only for subscribed channels, and viewModel is
                // dereferenced only here, so a null viewModel is tolerated for unsubscribed
                // channels.
                if (selectedChannel.IsSubscribed)
                {
                    var topLevel = new MenuItem
                    {
                        Header = Properties.Resources.Label_manage_channel_groups,
                    };

                    var topLevelAdd = new MenuItem
                    {
                        Header = Properties.Resources.Label_add_to_group,
                    };

                    // "New group" sits at the top of the Add submenu, ahead of the separator, and
                    // only when groups are editable.
                    if (viewModel.CanEditChannelGroups)
                    {
                        var setting = new MenuItem
                        {
                            Header = Properties.Resources.Label_plus_new_group,
                            Command = CrossChannelCommands.CreateChannelGroupCommand,
                        };
                        topLevelAdd.Items.Add(setting);
                    }

                    var addedGroups = new List<MenuItem>();
                    var removedGroups = new List<MenuItem>();

                    // Groups are sorted by name, so both the add and remove submenus are
                    // alphabetical. Each group goes into exactly one list, depending on whether
                    // the channel is already in it.
                    foreach (var group in viewModel.AvailableChannelGroups.OrderBy(x => x.GroupName))
                    {
                        if (group.IsChannelInGroup(selectedChannel))
                        {
                            var header = new StackPanel
                            {
                                Orientation = Orientation.Horizontal
                            };
                            // An 8x8 border with corner radius 8 draws a colour dot in the group's
                            // colour before the group name.
                            header.Children.Add(new Border()
                            {
                                Background = group.GroupColor,
                                Width = 8,
                                Height = 8,
                                CornerRadius = new CornerRadius(8)
                            });
                            header.Children.Add(new TextBlock()
                            {
                                Text = group.GroupName,
                                Margin = new Thickness(8, 0, 0, 0)
                            });
                            removedGroups.Add(new MenuItem()
                            {
                                Header = header,
                                Command = CrossChannelCommands.RemoveFromChannelGroupCommand,
                                CommandParameter = group
                            });
                        }
                        else
                        {
                            var header = new StackPanel
                            {
                                Orientation = Orientation.Horizontal
                            };
                            header.Children.Add(new Border()
                            {
                                Background = group.GroupColor,
                                Width = 8,
                                Height = 8,
                                CornerRadius = new CornerRadius(8)
                            });
                            header.Children.Add(new TextBlock()
                            {
                                Text = group.GroupName,
                                Margin = new Thickness(8, 0, 0, 0)
                            });
                            addedGroups.Add(new MenuItem()
                            {
                                Header = header,
                                Command = CrossChannelCommands.AddToChannelGroupCommand,
                                CommandParameter = group
                            });
                        }
                    }

                    // The group submenu is attached only when one of these three permissions
                    // holds; otherwise it is built and then dropped.
                    if (viewModel.CanEditChannelGroups || selectedChannel.EditChannelVisibilty == Visibility.Visible || selectedChannel.DefineDownloadLocationVisibility == Visibility.Visible)
                    {
                        // The separator is added only when there are groups to list below "New
                        // group".
                        if (addedGroups.Any())
                        {
                            topLevelAdd.Items.Add(new AutoVisibilitySeparator());
                            foreach (var item in addedGroups)
                            {
                                topLevelAdd.Items.Add(item);
                            }
                        }
                        // Add is always present under Manage, even if it ends up empty.
                        topLevel.Items.Add(topLevelAdd);

                        // Remove appears only when the channel belongs to at least one group.
                        if (removedGroups.Any())
                        {
                            var topLevelRemove = new MenuItem
                            {
                                Header = Properties.Resources.Label_remove_from_group,
                            };
                            foreach (var item in removedGroups)
                            {
                                topLevelRemove.Items.Add(item);
                            }
                            topLevel.Items.Add(topLevelRemove);
                        }
                        contextMenu.Items.Add(topLevel);
                    }
                }
                contextMenu.Items.Add(new AutoVisibilitySeparator());
            }
            // Refresh is always the final item, whatever the selection.
            contextMenu.Items.Add(new MenuItem
            {
                Header = Properties.Resources.Label_refresh,
                Command = MainChannelsCommand.HomeCommand
            });
        }



        /// <summary>
        /// Group items appear only when a group is selected and isVisible is true; by default only
        /// Refresh is shown.
        /// </summary>
        public void BuildChannelGroupContextMenu(ChannelGroupViewModel selectedChannelGroup, bool isVisible = false)
        {
            var contextMenu = (ContextMenu)this.Resources["ChannelGroupContextMenu"];
            contextMenu.Items.Clear();
            // The non-short-circuit & evaluates both operands, but with bools the result is the
            // same as &&.
            if (selectedChannelGroup != null & isVisible)
            {
                contextMenu.Items.Add(new MenuItem
                {
                    Header = Properties.Resources.Label_View_Group_Details,
                    Command = CrossChannelCommands.ShowEditChannelGroupCommand,
                    CommandParameter = selectedChannelGroup
                });
                contextMenu.Items.Add(new MenuItem
                {
                    Header = Properties.Resources.Lable_Delete_Channel_Group,
                    Command = CrossChannelCommands.DeleteChannelGroupCommand,
                    CommandParameter = selectedChannelGroup
                });
                contextMenu.Items.Add(new AutoVisibilitySeparator());
            }
            contextMenu.Items.Add(new MenuItem
            {
                Header = Properties.Resources.Label_refresh,
                Command = MainChannelsCommand.HomeCommand
            });
        }


        private void ChannelsListBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var viewModel = (CrossChannelViewModel)DataContext;
            BuildChannelContextMenu(viewModel.SelectedChannel, viewModel);
        }

        /// <summary>
        /// The "All" group can be neither edited nor deleted.
        /// </summary>
        private void ChannelGroupsListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var group = ChannelGroupsListView.SelectedItem as ChannelGroupViewModel;
            BuildChannelGroupContextMenu(group, group?.IsAll == false);
        }

        private void ScrollLeftButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as System.Windows.Controls.Primitives.RepeatButton;
            // Each scroll button carries its target ScrollViewer in Tag; without one, the click
            // does nothing.
            if (button.Tag is ScrollViewer viewer)
            {
                viewer.LineLeft();
            }
        }

        private void ScrollRightButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as System.Windows.Controls.Primitives.RepeatButton;
            if (button.Tag is ScrollViewer viewer)
            {
                viewer.LineRight();
            }

        }
        private void CircularProgressBar_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void SortDirection_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void SortDirection_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        #endregion Event Handlers
    }
}
