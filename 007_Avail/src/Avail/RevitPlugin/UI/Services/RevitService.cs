using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Models;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.Views;
using Common.Logging;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Avail.RevitPlugin.UI.Services
{
    /// <summary>
    /// Event arguments for search events.
    /// </summary>
    public class SearchEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchEventArgs"/> class.
        /// </summary>
        /// <param name="query">The search query.</param>
        /// <param name="addinId">Optional addin id.</param>
        /// <param name="groupId">Optional group id.</param>
        public SearchEventArgs(string query, Guid? addinId = null, Guid? groupId = null)
        {
            Query = query;
            AddinId = addinId;
            GroupId = groupId;
        }

        /// <summary>
        /// Gets or sets the search query.
        /// </summary>
        public string? Query { get; set; }

        /// <summary>
        /// Gets or sets the addin id.
        /// </summary>
        public Guid? AddinId { get; set; }

        /// <summary>
        /// Gets or sets the group id.
        /// </summary>
        public Guid? GroupId { get; set; }
    }

    /// <summary>
    /// Provides utility methods and application context for Revit plugin operations. Centralizes access to the Revit API,
    /// UI, and application instances, and offers helpers for element querying and view management.
    /// </summary>
    public class RevitService
    {
        /// <summary>
        /// Revit Instance Structure. Keys represent ZoneId, LevelId, RoomId, SpaceId, CategoryId, FamilyId, FamilyTypeId, holding the FamilyInstanceIds
        /// </summary>
        // <ZoneId, <LevelId, <RoomId, <SpaceId, <CategoryId, <FamilyId, <FamilyTypeId, <InstanceIds>>>>>>>>
        public static Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>>>>> RevitInstanceMap { get; set; }

        /// <summary>
        /// The log
        /// </summary>
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

        /// <summary>
        /// Searches the document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="selectedParams">The selected parameters.</param>
        /// <returns>IEnumerable&lt;ElementId&gt;.</returns>
        public static IEnumerable<ElementId> Search(Document document, List<IRevitParameter> selectedParams)
        {
            // Returned unchanged when no filter is built, so an empty or unfilterable parameter
            // list yields no ids rather than every element.
            IEnumerable<ElementId> elemIds = new List<ElementId>();
            
            FilteredElementCollector elements = new FilteredElementCollector(document);

            // Only "Filter by" parameters whose value is exactly "In View" narrow the collector to
            // the active view; "Not In View" keeps the whole document so the filter below can
            // exclude elements visible in the active view.
            foreach(IRevitParameter parameter in selectedParams.Where(x=>x.Key == "Filter by"))
            {
                if(parameter.Value == "In View")
                {
                    //Use only elements in the current view
                    elements = new FilteredElementCollector(document, document.ActiveView.Id);
                }
            }

            List<ElementFilter> elementFilters = new List<ElementFilter>();
            List<ElementFilter> categoryFilters = new List<ElementFilter>();
            // Every filter gathered here is combined with AND, except categories, which are ORed
            // together first so one element can match any chosen category.
            foreach (IRevitParameter param in selectedParams)
            {
                if(param is QueryableParameter qp)
                {
                    switch(param.Key)
                    {
                        case "Category":
                            categoryFilters.Add(qp.Query);
                            break;
                        case "Level":
                            // The level id comes from qp.Id, while the Space case reads param.Id;
                            // both become ElementIds compared with numeric equality.
                            FilterRule filter = new FilterElementIdRule(new ParameterValueProvider(new ElementId(BuiltInParameter.FAMILY_LEVEL_PARAM)), new FilterNumericEquals(), new ElementId(qp.Id));
                            elementFilters.Add(new ElementParameterFilter(filter));
                            break;
                        case "Phase":
                            elementFilters.Add(qp.Query);
                            break;
                        case "Room":
                            elementFilters.Add(qp.Query);
                            break;
                        case "Space":
                            filter = new FilterElementIdRule(new ParameterValueProvider(new ElementId((BuiltInParameter)(-1114172))), new FilterNumericEquals(), new ElementId(param.Id));
                            elementFilters.Add(new ElementParameterFilter(filter));
                            break;
                        case "Zone":
                            // Zone is matched as a string rule against the parameter's displayed
                            // value, not as an element id like Level and Space.
                            filter = new FilterStringRule(new ParameterValueProvider(new ElementId(BuiltInParameter.SPACE_ASSOC_ZONE_PHASE0_ID)), new FilterStringEquals(), param.Value);
                            elementFilters.Add(new ElementParameterFilter(filter));
                            break;
                    }
                }
                else if(param.Key == "Filter by")
                {
                    // A value such as "Not In View" sets isNot, which excludes elements
                    // visible in the active view.
                    bool isNot = param.Value.Contains("Not");

                    if (param.Value.Contains("In View")) 
                    {
                        //isNot true/false
                        //This is already being scoped at the selection stage
                        if (!isNot)
                        {
                            elementFilters.Add(new ElementIsElementTypeFilter(true));
                        }
                        else
                        {
                            ICollection<ElementId> inViewIds = new FilteredElementCollector(document, document.ActiveView.Id).WhereElementIsNotElementType().ToElementIds();
                            if (inViewIds.Count > 0)
                            {
                                elementFilters.Add(new ExclusionFilter(inViewIds));
                            }
                        }
                    }
                }
            }

            if (categoryFilters.Count > 0)
            {
                LogicalOrFilter orFilters = new LogicalOrFilter(categoryFilters);
                elementFilters.Add(orFilters);
            }

            // With no filters at all the collector is never run, because Revit rejects an
            // unfiltered collector and an empty LogicalAndFilter.
            if (elementFilters.Count > 0)
            {
                LogicalAndFilter andFilters = new LogicalAndFilter(elementFilters);
                elemIds = elements.WherePasses(andFilters).ToElementIds();
            }
            
            return elemIds;
        }

        /// <summary>
        /// Gets the map of all revit instances in the project. (ZoneId, (LevelId, (RoomId, (SpaceId, (CategoryId, (FamilyId, (FamilyTypeId, (FamilyInstanceIds)))))))).
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>Dictionary&lt;ElementId, Dictionary&lt;ElementId, Dictionary&lt;ElementId, Dictionary&lt;ElementId, Dictionary&lt;ElementId, Dictionary&lt;ElementId, Dictionary&lt;ElementId, HashSet&lt;ElementId&gt;&gt;&gt;&gt;&gt;&gt;&gt;&gt;&gt;.</returns>
        public static Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>>>>> TraverseInstances(Document document)
        {
            //<ZoneId, <LevelId, <RoomId, <SpaceId, <CategoryId, <FamilyId, <FamilyTypeId, <InstanceIds>>>>>>>>
            RevitInstanceMap = new Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>>>>>();

            FilteredElementCollector elements = new FilteredElementCollector(document);
            ElementClassFilter classFilter = new ElementClassFilter(typeof(FamilyInstance));

            foreach(FamilyInstance instance in elements.WherePasses(classFilter).Cast<FamilyInstance>())
            {
                // -1 marks "no zone" and groups all such instances under one key; room and space
                // use the same sentinel.
                ElementId zoneId = new ElementId(-1);

                // Spatial lookups can throw for some instances; a failure just leaves the sentinel
                // and the instance is still mapped.
                try
                {
                    zoneId = instance.HasSpatialElementCalculationPoint && instance.Space != null && instance.Space.Zone != null ? instance.Space.Zone.Id : new ElementId(-1);
                }
                catch { }

                ElementId roomId = new ElementId(-1);

                try
                {
                    // When the instance has both a space and a room, the space's room wins over
                    // the instance's own room.
                    roomId = instance.HasSpatialElementCalculationPoint && instance.Room != null ? (instance.Space != null && instance.Space.Room != null ? instance.Space.Room.Id : instance.Room.Id) : new ElementId(-1);
                }
                catch { }

                ElementId spaceId = new ElementId(-1);

                try
                {
                    spaceId = instance.HasSpatialElementCalculationPoint && instance.Space != null ? instance.Space.Id : new ElementId(-1);
                }
                catch { }

                // Anything missing here, such as a null Category, drops only this instance and
                // logs it; traversal continues.
                try
                {
                    ElementId levelId = instance.LevelId;
                    ElementId categoryId = instance.Category.Id;
                    ElementId familyId = instance.Symbol.Family.Id;
                    ElementId familyTypeId = instance.Symbol.Id;
                    ElementId instanceId = instance.Id;

                    // Each level is created on first use, so the map holds only paths that lead to
                    // at least one instance.
                    if (!RevitInstanceMap.ContainsKey(zoneId))
                    {
                        RevitInstanceMap.Add(zoneId, new Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>>>>());
                    }

                    if (!RevitInstanceMap[zoneId].ContainsKey(levelId))
                    {
                        RevitInstanceMap[zoneId].Add(levelId, new Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>>>());
                    }

                    if (!RevitInstanceMap[zoneId][levelId].ContainsKey(roomId))
                    {
                        RevitInstanceMap[zoneId][levelId].Add(roomId, new Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>>());
                    }

                    if (!RevitInstanceMap[zoneId][levelId][roomId].ContainsKey(spaceId))
                    {
                        RevitInstanceMap[zoneId][levelId][roomId].Add(spaceId, new Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>());
                    }

                    if (!RevitInstanceMap[zoneId][levelId][roomId][spaceId].ContainsKey(categoryId))
                    {
                        RevitInstanceMap[zoneId][levelId][roomId][spaceId].Add(categoryId, new Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>());
                    }

                    if (!RevitInstanceMap[zoneId][levelId][roomId][spaceId][categoryId].ContainsKey(familyId))
                    {
                        RevitInstanceMap[zoneId][levelId][roomId][spaceId][categoryId].Add(familyId, new Dictionary<ElementId, HashSet<ElementId>>());
                    }

                    if (!RevitInstanceMap[zoneId][levelId][roomId][spaceId][categoryId][familyId].ContainsKey(familyTypeId))
                    {
                        RevitInstanceMap[zoneId][levelId][roomId][spaceId][categoryId][familyId].Add(familyTypeId, new HashSet<ElementId>());
                    }

                    // HashSet keeps an instance from being listed twice under the same type.
                    RevitInstanceMap[zoneId][levelId][roomId][spaceId][categoryId][familyId][familyTypeId].Add(instanceId);
                }
                catch (Exception ex)
                {
                    LOG.Error("ERROR ", ex);
                }
              
            }
            return RevitInstanceMap;
        }

        /// <summary>
        /// Alerts view exists on another sheet contains the specified found view location.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="foundView">The found view.</param>
        /// <returns>System.Boolean.</returns>
        public static bool AlertViewExistsOnAnotherSheet(Document document, View foundView)
        {
            // True means continue; it stays true when the view is not on any sheet, and a
            // dismissed dialog gives false.
            bool result = true;

            ViewSheet placedOnSheet = document.GetSheetWithPlacedView(foundView);
            if (placedOnSheet != null)
            {
                //Prompt user to alert them that the view being loaded is already placed on another sheet
                string foundInSheet = placedOnSheet.SheetNumber + " - " + placedOnSheet.Name;
                // Different message depending on whether the sheet holding the view is the one
                // currently open.
                if (document.ActiveView.Id != placedOnSheet.Id)
                {
                    var loadedForcefullyAlert = new ExistingViewOnSheetAlertView(foundView.Name, foundInSheet) { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen };
                    result = loadedForcefullyAlert.ShowDialog() ?? false;
                }
                else
                {
                    var moveViewAlert = new MoveExistingViewOnSheetAlertView(foundView.Name, foundInSheet) { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen };
                    result = moveViewAlert.ShowDialog() ?? false;
                }
            }

            return result;
        }

        /// <summary>
        /// Alerts view exists on current sheet contains the specified found view location.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="foundView">The found view.</param>
        /// <returns>System.Boolean.</returns>
        public static bool AlertViewExistsOnCurrentSheet(Document document, View foundView)
        {
            bool result = true;

            IEnumerable<ViewSheet> placedOnSheets = document.GetSheetsWithPlacedView(foundView);
            View activeView = document.ActiveView;

            // Only prompts when the active view is a sheet that already holds this view; otherwise
            // the load proceeds.
            if (activeView is ViewSheet && placedOnSheets.Any(x => x.Id == activeView.Id))
            {
                ViewSheet activeSheet = activeView as ViewSheet;
                //Prompt user to alert them that the view being loaded is already placed on the current sheet
                string activeSheetText = activeSheet.SheetNumber + " - " + activeSheet.Name;
                // Always true once inside the outer check, since activeSheet is the active view.
                if (document.ActiveView.Id == activeSheet.Id)
                {
                    var currentSheetAlert = new ExistingViewOnCurrentSheetAlertView(foundView.Name, activeSheetText) { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen };
                    result = currentSheetAlert.ShowDialog() ?? false;
                }
            }

            return result;
        }

        /// <summary>
        /// Alerts user that an existing view with a matching name was found.
        /// </summary>
        /// <param name="document">The application's <see cref="Document"/>.</param>
        /// <param name="viewToLoad">The <see cref="View"/> to be loaded.</param>
        /// <param name="isDrag">If the user is dragging the View into the project.</param>
        /// <returns>Returns whether the user wishes to continue.</returns>
        public static bool AlertViewMatchesByName(Document document, View viewToLoad, bool isDrag = false)
        {
            bool result = true;
            // Any matching view found by FindMatchingView triggers the prompt; the dialog result
            // decides whether loading continues.
            if (document.FindMatchingView(viewToLoad) != null)
            {
                var matchingViewExistsForcefullyAlert = new DuplicateViewAlert(viewToLoad.Name, isDrag) { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen };
                result = matchingViewExistsForcefullyAlert.ShowDialog() ?? false;
            }

            return result;
        }

        /// <summary>
        /// Alerts and prompts user to handle duplicate loading of the <see cref="ViewSheetDTO"/>
        /// </summary>
        /// <param name="application">The application's <see cref="Autodesk.Revit.DB.Document"/>.</param>
        /// <param name="sourceSheet">The <see cref="ViewSheet"/> to be loaded.</param>
        /// <param name="dto">The <see cref="ViewSheetDTO"/> to pass through cloud manager.</param>
        /// <returns>Returns whether the user wishes to continue.</returns>
        public static bool PromptDuplicateSheetWarning(UIApplication application, ViewSheet sourceSheet, out ViewSheetDTO dto)
        {
            // Starts false so an exception while checking blocks the load; the dto defaults to
            // Duplicate.
            bool result = false;
            dto = new ViewSheetDTO(sourceSheet, DuplicateOption.Duplicate);
            try
            {
                //Check if there is a sheet with the same number and name
                ViewSheet? existingSheet = application.ActiveUIDocument.Document.GetSheet(x => sourceSheet.Name == x.Name && sourceSheet.SheetNumber == x.SheetNumber);
                if (existingSheet != null)
                {
                    var forcefullyLoadedAlert = new DuplicateSheetDeleteAlertView(existingSheet.SheetNumber + " - " + existingSheet.Name) { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen };
                    if (forcefullyLoadedAlert.ShowDialog() ?? false)
                    {
                        var option = forcefullyLoadedAlert.DuplicateOption;
                        // Replace and Duplicate both continue and Skip stops; the chosen option
                        // travels in the dto either way. Cancelling the dialog keeps result false
                        // and the dto as Duplicate.
                        switch (option)
                        {
                            case DuplicateOption.Replace:
                                result = true;
                                break;
                            case DuplicateOption.Duplicate:
                                result = true;
                                break;
                            case DuplicateOption.Skip:
                                result = false;
                                break;
                        }

                        dto.DuplicateOption = option;
                    }               
                }
                else
                {
                    //Check if there is a sheet with the same name
                    existingSheet = application.ActiveUIDocument.Document.GetSheet(x => sourceSheet.Name == x.Name);
                    // Same name but different number only prompts when the existing sheet's views
                    // match by name.
                    if (existingSheet != null && CheckMatchingViews(sourceSheet, existingSheet))
                    {
                        string fromSheet = sourceSheet.SheetNumber + " - " + sourceSheet.Name;
                        var duplicateSheetNumberAlert = new DuplicateSheetAlertView(existingSheet.SheetNumber + " - " + existingSheet.Name, fromSheet) { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen };
                        result = duplicateSheetNumberAlert.ShowDialog() ?? false;
                        // Confirming this dialog means Skip, so result true here does not mean a
                        // new sheet is loaded.
                        dto.DuplicateOption = result ? DuplicateOption.Skip : DuplicateOption.Duplicate;
                    }
                    else
                    {
                        //Unique sheet number and/or unique sheet number and matching sheet name
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error("Failed to Check for Duplicate sheet. ERROR ", ex);
            }
            return result;
        }
        /// <summary>
        /// Check if existing sheet contains views with matching names
        /// </summary>
        /// <param name="fromSheet"></param>
        /// <param name="matchingSheet"></param>
        /// <returns>A bool that indicates whether all the nested views from sheetB matches with the name of a view on sheetA</returns>
        private static bool CheckMatchingViews(ViewSheet fromSheet, ViewSheet matchingSheet)
        {
            bool result = false;
            try
            {
                IEnumerable<View> fromViews = fromSheet.GetAllPlacedViews().Select(viewId => fromSheet.Document.GetElement(viewId) as View);
                IEnumerable<View> matchingViews = matchingSheet.GetAllPlacedViews().Select(viewId => matchingSheet.Document.GetElement(viewId) as View);
                int countCheck = 0;
                foreach (var toView in matchingViews)
                {
                    // Names match by prefix in either direction, e.g. "Plan" matches "Plan (1)".
                    if (fromViews.Any(fromView => fromView.Name.StartsWith(toView.Name) || toView.Name.StartsWith(fromView.Name)))
                    {
                        countCheck++;
                    }
                }
                // Counts matches over the existing sheet's views but compares with the source
                // sheet's view count, so sheets with different numbers of views can fail even when
                // names overlap. Two empty sheets give 0 == 0, which is true.
                result = countCheck == fromViews.Count();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Prompts the duplicate sheet delete.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="sourceSheet">The source sheet.</param>
        /// <returns>System.Boolean.</returns>
        public static bool PromptDeleteDuplicateSheet(UIApplication application, ViewSheet sourceSheet)
        {
            // Starts true, so with no exact duplicate or after an exception the caller continues.
            bool result = true;
            Document document = application.ActiveUIDocument.Document;
            try
            {
                //Check if there is a sheet with the same number and name
                FilteredElementCollector coll = new FilteredElementCollector(document);
                ElementMulticlassFilter filter = new ElementMulticlassFilter(new List<Type> { typeof(ViewSheet) });
                coll.WherePasses(filter).WhereElementIsViewIndependent();
                ViewSheet existingSheet = coll.OfType<ViewSheet>().FirstOrDefault(x => sourceSheet.Name == x.Name && sourceSheet.SheetNumber == x.SheetNumber);
                if (existingSheet != null)
                {
                    var forcefullyLoadedAlert = new DuplicateSheetDeleteAlertView(existingSheet.SheetNumber + " - " + existingSheet.Name) { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen };
                    result = forcefullyLoadedAlert.ShowDialog() ?? false;
                    DuplicateOption option = forcefullyLoadedAlert.DuplicateOption;
                    // Only Replace deletes the existing sheet and its views; the outcome of that
                    // deletion becomes the result.
                    if (result && option == DuplicateOption.Replace)
                    {
                        result = existingSheet.DeleteSheetAndViews();
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error("Failed to Check for Duplicate sheet. ERROR ", ex);
            }
            return result;
        }
    }
}
