/*
 * Builds a Revit context menu with a "Launch AVAIL" item, a separator, and then items for showing
 * the selection in the project navigator, opening the instance navigator and searching in AVAIL.
 * Each item names its command class by full type name and by the file of that class's assembly. It
 * also uses that same class for its availability check.
 */
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Presenters;

namespace Avail.RevitPlugin.UI.RevitCommands
{
    public class ContextMenuCreator : IContextMenuCreator
    {
        /// <summary>
        /// Static, so each new creator replaces the presenter seen by all readers of this field.
        /// </summary>
        public static ProjectNavigatorPresenter MainPresenter;
        public ContextMenuCreator(ProjectNavigatorPresenter mainPresenter)
        {
            MainPresenter = mainPresenter;
        }

        public void BuildContextMenu(ContextMenu menu)
        {
            CommandMenuItem itemLaunchApp = new CommandMenuItem("Launch AVAIL", typeof(ShowAvailDesktop).FullName, typeof(ShowAvailDesktop).Assembly.Location);
            // Revit expects this class to implement IExternalCommandAvailability, because it is
            // also registered as the availability class.
            itemLaunchApp.SetAvailabilityClassName(typeof(ShowAvailDesktop).FullName);
            menu.AddItem(itemLaunchApp);
            menu.AddItem(new SeparatorItem());
            CommandMenuItem itemShowProjectNavigator = new CommandMenuItem("Show in Project Navigator", typeof(ShowInProjectNavigator).FullName, typeof(ShowInProjectNavigator).Assembly.Location);
            itemShowProjectNavigator.SetAvailabilityClassName(typeof(ShowInProjectNavigator).FullName);
            menu.AddItem(itemShowProjectNavigator);
            CommandMenuItem itemShowInstanceNavigator = new CommandMenuItem("Show Instance Navigator", typeof(ShowSelectionInstances).FullName, typeof(ShowSelectionInstances).Assembly.Location);
            itemShowInstanceNavigator.SetAvailabilityClassName(typeof(ShowSelectionInstances).FullName);
            menu.AddItem(itemShowInstanceNavigator);

            CommandMenuItem itemHelp = new CommandMenuItem("Search in AVAIL", typeof(SearchInAvail).FullName, typeof(SearchInAvail).Assembly.Location);
            itemHelp.SetAvailabilityClassName(typeof(SearchInAvail).FullName);
            menu.AddItem(itemHelp);
        }
    }
}
