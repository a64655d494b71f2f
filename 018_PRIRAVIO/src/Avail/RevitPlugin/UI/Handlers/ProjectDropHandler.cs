using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using Avail.RevitPlugin.UI.ViewModels;
using Common.Logging;
using Hydrogen.Net.Core.Models.Analytics;
using OperationCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;

namespace Avail.RevitPlugin.UI.Handlers
{
    /// <summary>
    /// Drop of a project navigator item (the first entry of the dragged data) into a view of the
    /// same document: a view, drafting view or legend dropped on a sheet is placed on it, a
    /// schedule is added to it; dropped elsewhere a view or sheet is opened. A family or type
    /// (family type, system family, group, assembly) starts the placement of that type.
    /// </summary>
    public class ProjectDropHandler : IDropHandler
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");
        private readonly IPluginService _pluginService;

        public ProjectDropHandler(IPluginService pluginService)
        {
            _pluginService = pluginService;
        }

        public void Execute(UIDocument uiDocument, object data)
        {
            if (!(data is object[] dataObjects) || dataObjects.Length == 0 || !(dataObjects[0] is ItemViewModel item))
            {
                return;
            }

            try
            {
                var document = uiDocument.Document;
                var element = document.GetElement(item.Id);
                string action;

                if (element is View view && !(element is ViewSheet))
                {
                    if (document.ActiveView is ViewSheet sheet)
                    {
                        if (view is ViewSchedule)
                        {
                            using (var transaction = new Transaction(document, "AVAIL Place Schedule"))
                            {
                                transaction.Start();
                                ScheduleSheetInstance.Create(document, sheet.Id, view.Id, XYZ.Zero);
                                transaction.Commit();
                            }
                        }
                        else
                        {
                            uiDocument.PromptToPlaceViewOnSheet(view, false);
                        }

                        action = "Drop On Sheet";
                    }
                    else
                    {
                        uiDocument.ActiveView = view;
                        action = "Drop Open";
                    }
                }
                else if (element is ViewSheet viewSheet)
                {
                    uiDocument.ActiveView = viewSheet;
                    action = "Drop Open";
                }
                else
                {
                    var elementType = element is Family family
                        ? family.GetFamilySymbolIds().Select(document.GetElement).OfType<FamilySymbol>().FirstOrDefault()
                        : element as ElementType;

                    if (elementType == null || !uiDocument.CanPlaceElementType(elementType))
                    {
                        LOG.Warn($"'{item.ItemTitle}' cannot be placed");
                        return;
                    }

                    uiDocument.PostRequestForElementTypePlacement(elementType);
                    action = "Drop Place";
                }

                _pluginService.SendAnalytics(null, new PluginEventActivity(action, Mappings.ITEM_TYPE_MAPPING[item.ItemType], item.ItemTitle, 1, true)
                {
                    SourceMode = "Navigation Mode",
                    ElementName = item.ItemTitle
                });
            }
            catch (OperationCanceledException)
            {
                // The user ended the placement.
            }
            catch (Exception e)
            {
                LOG.Error($"Unable to drop '{item.ItemTitle}' - ERROR ", e);
            }
        }
    }
}
