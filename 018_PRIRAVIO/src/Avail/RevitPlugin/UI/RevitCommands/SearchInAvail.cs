using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Helpers;
using Common.Logging;

namespace Avail.RevitPlugin.UI.RevitCommands
{
    /// <summary>
    /// Context menu "Search in AVAIL": sends the selected element's name to the desktop app as a
    /// search, starting the app when needed. Offered when exactly one element is selected.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class SearchInAvail : IExternalCommand, IExternalCommandAvailability
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin");

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var element = ContextMenuSelection.GetSelectedElement(commandData.Application);
                var presenter = ContextMenuCreator.MainPresenter;
                if (element == null || presenter == null)
                {
                    return Result.Failed;
                }

                if (AvailDesktop.LaunchAvailDesktop() == null)
                {
                    return Result.Failed;
                }

                presenter.PluginService.SendSearch(ContextMenuSelection.GetListedName(element));
                return Result.Succeeded;
            }
            catch (Exception e)
            {
                LOG.Error(e);
                return Result.Failed;
            }
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return ContextMenuCreator.MainPresenter != null && ContextMenuSelection.GetSelectedElement(applicationData) != null;
        }
    }
}
