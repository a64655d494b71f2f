/*
 * Code-behind for a Revit dockable page that navigates project items. It turns mouse, scroll,
 * combo-box and toggle events into calls on the shared AvailCommands, taking the view model from
 * the sender's DataContext or Tag. BuildContextMenu refills a single context menu resource on each
 * call, choosing entries by the item's ItemType and whether a project is given. SetupDockablePane
 * registers the page as a pane tabbed behind the Project Browser, shown at startup according to
 * RevitApp.LaunchOnStartup.
 */
using Avail.RevitPlugin.UI.Controls;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.ViewModels;
using AVAIL.UI.Core;
using AVAIL.UI.Core.Commands;
using AVAIL.UI.Core.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ComboBox = System.Windows.Controls.ComboBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;

namespace Avail.RevitPlugin.UI.Views;

public partial class ProjectNavigatorView : Page, IView, IDockablePaneProvider
{
    public ProjectNavigatorView()
    {
        this.InitializeComponent();
        // Set here and again in Page_Loaded if it has become null, so the viewbox has a parent
        // visual whenever the page is shown.
        this.mainViewbox.ParentVisual = this;
    }

    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        if (this.mainViewbox.ParentVisual is null)
        {
            this.mainViewbox.ParentVisual = this;
        }
    }

    private void ScrollLeftButton_Click(object sender, RoutedEventArgs e)
    {
        // The button's Tag must hold the ScrollViewer to move. With any other Tag the click does
        // nothing.
        if (sender is RepeatButton { Tag: ScrollViewer scrollViewer })
        {
            scrollViewer.LineLeft();
        }
    }

    private void ScrollRightButton_Click(object sender, RoutedEventArgs e)
    {
        if (sender is RepeatButton { Tag: ScrollViewer scrollViewer })
        {
            scrollViewer.LineRight();
        }
    }

    private void CommandListViewItem_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is CommandListViewItem { DataContext: ItemViewModel itemViewModel })
        {
            AvailCommands.DoubleClickCommand.TryExecute(itemViewModel);
        }

        // Marked handled even when no item view model matched, so the double-click goes no further
        // than this handler.
        e.Handled = true;
    }

    private void ProjectComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Leaves early for a sender that is not a ComboBox with text search enabled, or while
            // RevitApp.IsActivatingView is set. A selection change made during view activation
            // therefore does not start ActivateProjectCommand again.
            if (sender is not ComboBox { IsTextSearchEnabled: true } comboBox
                || RevitApp.IsActivatingView)
            {
                return;
            }

            if (comboBox.SelectedItem is ProjectViewModel { } projectViewModel)
            {
                AvailCommands.ActivateProjectCommand.TryExecute(projectViewModel);
            }
        }
        finally
        {
            // In finally, so the event is marked handled on the early-return path as well.
            e.Handled = true;
        }
    }

    public void BuildContextMenu(ProjectViewModel projectViewModel)
    {
        // With no item, the menu holds only the project refresh entry (when a project is given)
        // and the desktop launch entry.
        this.BuildContextMenu(null, projectViewModel);
    }

    public void BuildContextMenu(ItemViewModel itemViewModel, ProjectViewModel projectViewModel)
    {
        var contextMenu = (ContextMenu)this.Resources[@"ProjectNavigatorContextMenu"];

        // The same resource menu is reused, so it is cleared first to keep entries from a previous
        // build from piling up.
        contextMenu.Items.Clear();

        if (itemViewModel is not null)
        {
            var viewCategories = new[] { ItemType.DraftingView, ItemType.View, ItemType.Sheet, ItemType.Schedule, ItemType.Legend };
            var familyCategories = new[] { ItemType.FamilyType, ItemType.SystemFamily, ItemType.Group, ItemType.Assembly };
            // FamilyType, Assembly and Group sit in both this list and the family list, and
            // Schedule sits in both this list and the view list. A FamilyType item with instances
            // gets "View Properties", then "Show Instance Navigator", then a separator. A Links
            // item without instances gets neither item entry and no separator.
            var instanceCategories = new[] { ItemType.FamilyType, ItemType.Assembly, ItemType.Group, ItemType.Schedule, ItemType.Links };
            var addedMenuItem = false;

            if (viewCategories.Contains(itemViewModel.ItemType))
            {
                contextMenu.Items.Add(new MenuItem()
                {
                    Header = @"Open View",
                    Command = AvailCommands.DoubleClickCommand,
                    CommandParameter = itemViewModel
                });

                addedMenuItem = true;
            }
            else if (familyCategories.Contains(itemViewModel.ItemType))
            {
                contextMenu.Items.Add(new MenuItem()
                {
                    Header = @"View Properties",
                    Command = AvailCommands.DoubleClickCommand,
                    CommandParameter = itemViewModel
                });

                addedMenuItem = true;
            }

            if (itemViewModel.HasInstances && instanceCategories.Contains(itemViewModel.ItemType))
            {
                contextMenu.Items.Add(new MenuItem()
                {
                    Header = @"Show Instance Navigator",
                    Command = AvailCommands.OpenChildCommand,
                    CommandParameter = itemViewModel
                });

                addedMenuItem = true;
            }

            // The separator appears only when an item entry was added, so it always divides item
            // entries from the entries below.
            if (addedMenuItem)
            {
                contextMenu.Items.Add(new Separator());
            }
        }

        if (projectViewModel is not null)
        {
            contextMenu.Items.Add(new MenuItem()
            {
                Header = @"Refresh Project",
                Command = AvailCommands.RefreshActiveProjectCommand,
                CommandParameter = projectViewModel
            });
        }

        // Added on every call, so the menu is never empty.
        contextMenu.Items.Add(new MenuItem()
        {
            Header = @"Launch AVAIL Desktop",
            Command = AvailCommands.ShowAvailWindowCommand,
        });
    }

    private void CommandListView_MouseMove(object sender, MouseEventArgs e)
    {
        // A move with the left button down drags the selected items.
        if (e.LeftButton == MouseButtonState.Pressed
            && this.DataContext is ProjectNavigatorViewModel { CurrentProject: { } project }
            && project.ProjectData.SelectedListItems.Count > 0)
        {
            // Runs on every mouse-move event that meets these conditions, not once per press.
            AvailCommands.DragCommand.TryExecute(project.ProjectData.SelectedListItems);
        }
    }

    private void ToggleButton_Checked(object sender, RoutedEventArgs e)
    {
        if (sender is ToggleButton { DataContext: ItemViewModel itemViewModel })
        {
            // The single checked item is wrapped in a one-element list before it is handed to
            // ClickCommand.
            AvailCommands.ClickCommand.TryExecute(new List<ItemViewModel>() { itemViewModel });
        }
    }

    #region Implementation of IDockablePaneProvider

    public void SetupDockablePane(DockablePaneProviderData data)
    {
        data.FrameworkElement = this;

        // A tabbed position with TabBehind set to the Project Browser opens the pane as a tab in
        // the Project Browser's group.
        DockablePaneState state = new DockablePaneState
        {
            DockPosition = DockPosition.Tabbed,
            TabBehind = DockablePanes.BuiltInDockablePanes.ProjectBrowser
        };

        data.InitialState = state;

        // Assign the Dockable Pane data.
        data.FrameworkElement = this;

        data.VisibleByDefault = RevitApp.LaunchOnStartup;
    }

    #endregion
}
