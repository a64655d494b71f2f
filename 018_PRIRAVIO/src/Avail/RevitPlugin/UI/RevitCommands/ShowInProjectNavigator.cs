using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Helpers;
using Common.Logging;

namespace Avail.RevitPlugin.UI.RevitCommands
{
    /// <summary>
    /// Context menu "Show in Project Navigator": shows the dock pane and filters the navigator to
    /// the selected element's name. Offered when exactly one element is selected and the
    /// navigator is running.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ShowInProjectNavigator : IExternalCommand, IExternalCommandAvailability
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin");

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var application = commandData.Application;
                var element = ContextMenuSelection.GetSelectedElement(application);
                var presenter = ContextMenuCreator.MainPresenter;
                if (element == null || presenter?.ViewModel?.CurrentProject == null)
                {
                    return Result.Failed;
                }

                ToggleCommand.ShowDockablePane(application);
                presenter.ViewModel.CurrentProject.ProjectData.TextSearch = ContextMenuSelection.GetListedName(element);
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
