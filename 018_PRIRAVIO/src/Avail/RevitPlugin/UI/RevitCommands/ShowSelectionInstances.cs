using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.Infrastructure.Events;
using Common.Logging;

namespace Avail.RevitPlugin.UI.RevitCommands
{
    /// <summary>
    /// Context menu "Show Instance Navigator": opens the instance navigator for the selected
    /// element (its family type, group type, assembly type or schedule); the project navigator
    /// handles the event. Offered when exactly one element is selected.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ShowSelectionInstances : IExternalCommand, IExternalCommandAvailability
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin");

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var application = commandData.Application;
                var element = ContextMenuSelection.GetSelectedElement(application);
                if (element == null)
                {
                    return Result.Failed;
                }

                EventAggregator.GetEvent<Events.AvailEvents.ShowInstanceNavigator>().Publish(new Events.AvailEvents.ShowInstanceNavigatorEventArgs
                {
                    UIApplication = application,
                    ElementId = element.Id
                });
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
            return ContextMenuSelection.GetSelectedElement(applicationData) != null;
        }
    }
}
