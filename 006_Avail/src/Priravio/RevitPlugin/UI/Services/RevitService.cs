/*
 * Builds Revit element queries and a nested instance index for the plugin's UI, and shows WPF
 * dialogs that ask the user how to handle views or sheets that already exist. Search turns a list
 * of parameter key/value selections into collector filters. Category selections are OR'd together,
 * everything else is AND'd, and the view scope comes from the "Filter by" entry. TraverseInstances
 * walks every family instance once and files its id under zone, level, room, space, category,
 * family and type keys in the static RevitInstanceMap, which it replaces on each call. On their
 * normal path, the alert and prompt methods return true when no conflict is found; otherwise they
 * return a value taken from the dialog, with a null dialog result read as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Avail.RevitPlugin.UI.Models;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Views;
using View = Autodesk.Revit.DB.View;
using Avail.RevitPlugin.UI.Utils;
using Autodesk.Revit.UI;
using Common.Logging;
using System.Windows;

namespace Avail.RevitPlugin.UI.Services
{
    /// <summary>
    /// Event arguments raised when searching a query
    /// </summary>
    public class SearchEventArgs : EventArgs
    {
        /// <summary>
        /// Only the query is required; the addin and group ids stay null when they are not
        /// supplied.
        /// </summary>
        public SearchEventArgs(string query, Guid? addinId = null, Guid? groupId = null)
        {
            Query = query;
            AddinId = addinId;
            GroupId = groupId;
        }

        /// <summary>
        /// The Search Query
        /// </summary>
        public string Query { get; set; }

        /// <summary>
        /// The Addin that the search occurred
        /// </summary>
        public Guid? AddinId { get; set; }

        /// <summary>
        /// The Group that the search occurred
        /// </summary>
        public Guid? GroupId { get; set; }
    }

    /// <summary>
    /// Service View. Handles all user notifications
    /// </summary>
    public class RevitService
    {
        /// <summary>
        /// Shared index filled by TraverseInstances, keyed in order by zone, level, room, space,
        /// category, family and family type, and ending in a set of instance ids. It is null until
        /// TraverseInstances first runs, and each run replaces it rather than merging into it.
        /// </summary>
        public static Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>>>>> RevitInstanceMap { get; set; }

        /// <summary>
        /// Search the Revit Environment to Present Query Results
        /// </summary>
        /// <param name="document"></param>
        public static IEnumerable<ElementId> Search(Document document, List<IRevitParameter> selectedParams)
        {
            // Starts as an empty list, so a call with no usable selections returns no ids rather
            // than every element in the document.
            IEnumerable<ElementId> ids = new List<ElementId>();
            var col = new FilteredElementCollector(document);

            // A "Filter by" value of exactly "In View" swaps in a collector limited to the active
            // view. Any other value, including "Not In View", keeps the whole-document collector
            // so the exclusion filter built below can remove the view's elements.
            foreach (var f in selectedParams.Where(x => x.Key == "Filter by"))
            {
                if (f.Value == "In View")
                {
                    col = new FilteredElementCollector(document, document.ActiveView.Id);
                }
            }

            // Category filters are kept apart so they can be OR'd into one filter, and all other
            // filters, that OR included, are AND'd at the end. Example: Category = Doors, Category
            // = Windows and Level = L1 gives (Doors or Windows) and on L1.
            var filters = new List<ElementFilter>();
            var CategoryFilters = new List<ElementFilter>();
            
            foreach (var p2 in selectedParams)
            {
                // Only QueryableParameter entries build spatial or category filters, while plain
                // parameters are checked for the "Filter by" key in the else branch. A "Filter by"
                // entry that is a QueryableParameter matches no case in the switch and adds
                // nothing.
                var param = p2 as QueryableParameter;
                if (param != null)
                {
                    switch (p2.Key)
                    {
                        case "Category":
                            // For category, phase and room selections, the parameter supplies its
                            // own prebuilt filter through Query.
                            CategoryFilters.Add(param.Query);
                            break;
                        case "Level":
                            // Level matching compares an element-id parameter with an ElementId
                            // built from the selected parameter's Id, so that Id has to carry the
                            // level's element id value.
                            ElementParameterFilter levelFilter = new ElementParameterFilter(
                                new FilterElementIdRule(
                                    new ParameterValueProvider(new ElementId((BuiltInParameter)(-1001352))), new FilterNumericEquals(), new ElementId(param.Id)));
                            filters.Add(levelFilter);
                            break;
                        case "Phase":
                            filters.Add(param.Query);
                            break;
                        case "Room":
                            filters.Add(param.Query);
                            break;
                        case "Space":
                            // Space matching works the same way as Level, comparing an element-id
                            // parameter with an id built from the entry's Id.
                            var filterRule = new FilterElementIdRule(
                                new ParameterValueProvider(
                                    new ElementId((BuiltInParameter)(-1114172))), new FilterNumericEquals(), new ElementId(p2.Id));
                            ElementParameterFilter spaceFilter = new ElementParameterFilter(filterRule);
                            filters.Add(spaceFilter);
                            break;
                        case "Zone":
                            // Zone is matched by text rather than by id, so the parameter's string
                            // value has to equal the entry's Value.
                            var zoneFilterRule = new FilterStringRule(new ParameterValueProvider(new ElementId((BuiltInParameter)(-1114384))), new FilterStringEquals(), p2.Value);
                            ElementParameterFilter zoneFilter = new ElementParameterFilter(zoneFilterRule);
                            filters.Add(zoneFilter);
                            break;
                    }
                }
                else
                {
                    // Elements in View
                    if (p2.Key == "Filter by")
                    {
                        // "Not In View" contains "In View"; the "In View" case relies on the
                        // view-scoped collector, and the "Not" text excludes the view's elements.
                        var inverted = p2.Value.Contains("Not");
                        if (p2.Value.Contains("In View"))
                        {
                            // Elements In View
                            if (inverted)
                            {
                                // The ids come from a separate view-scoped collector because the
                                // main collector stays document-wide in this case. A view with no
                                // elements adds no filter at all.
                                var inViewIds = new FilteredElementCollector(document, document.ActiveView.Id).ToElementIds();
                                if (inViewIds.Count > 0)
                                {
                                    filters.Add(new ExclusionFilter(inViewIds));
                                }
                            }
                            else
                            {
                                // Passing true inverts the type filter, so only non-type elements
                                // pass. It also keeps filters non-empty, so a bare "In View"
                                // selection still returns the view's elements.
                                filters.Add(new ElementIsElementTypeFilter(true));
                            }
                        }
                    }
                }
            }

            // The OR filter is built only when at least one category was chosen.
            if (CategoryFilters.Count > 0)
            {
                LogicalOrFilter categoryFilter = new LogicalOrFilter(CategoryFilters);
                filters.Add(categoryFilter);
            }

            // With no filters, the empty list from the start is returned, so a selection set with
            // no recognised entries yields nothing.
            if (filters.Count > 0)
            {
                LogicalAndFilter filter2 = new LogicalAndFilter(filters);
                // WherePasses narrows the collector chosen above, so the view scope and the AND of
                // all filters apply together.
                ids = col.WherePasses(filter2)
                         .ToElementIds();
            }

            return ids;
        }

        public static Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>>>>> TraverseInstances(Document document)
        {
            // The map is rebuilt from scratch, so instances deleted since the last call are not
            // carried over.
            RevitInstanceMap = new Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>>>>>();

            FilteredElementCollector collector = new FilteredElementCollector(document);
            ElementClassFilter elementClassFilter = new ElementClassFilter(typeof(FamilyInstance));
            // Only FamilyInstance elements are indexed; system elements such as walls are not
            // family instances and never enter the map.
            IEnumerable<FamilyInstance> element = collector.WherePasses(elementClassFilter).Cast<FamilyInstance>();

            foreach (FamilyInstance f in element)
            {
                // Each spatial lookup sits in its own try block with -1 as its default key. A
                // failure in one lookup leaves that key at -1 without blocking the other lookups
                // or skipping the instance.
                ElementId zoneId = new ElementId(-1);
                try
                {
                    zoneId = (f.HasSpatialElementCalculationPoint && f.Space != null && f.Space.Zone != null) 
                                ? f.Space.Zone.Id 
                                : new ElementId(-1);
                }
                catch {}
                
                // If instance is hosted in a Room, get room ID
                ElementId roomId = new ElementId(-1);
                try
                {
                    // Both branches require a calculation point and a non-null Room. When the
                    // instance's space has a room, that room wins; otherwise the instance's own
                    // Room is used. Example: an instance whose Room is R1, inside a space whose
                    // Room is R2, is filed under R2.
                    roomId = (f.HasSpatialElementCalculationPoint && f.Room != null) 
                            ? (f.Space != null && f.Space.Room != null) 
                                ? f.Space.Room.Id 
                                : f.Room.Id 
                            : new ElementId(-1);
                }
                catch {}

                // If instance is hosted in a Space, get space ID
                ElementId spaceId = new ElementId(-1);
                try
                {
                    spaceId = (f.HasSpatialElementCalculationPoint && f.Space != null) 
                            ? f.Space.Id 
                            : new ElementId(-1);
                }
                catch {}
                
                try
                {
                    // Each ContainsKey/Add pair creates the next level only when it is missing, so
                    // instances that share leading keys share branches. Example: two doors of one
                    // type in one room end up as two ids in one HashSet.
                    if (!RevitInstanceMap.ContainsKey(zoneId))
                    {
                        RevitInstanceMap.Add(zoneId, new Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>>>>());

                    }

                    if (!RevitInstanceMap[zoneId].ContainsKey(f.LevelId))
                    {
                        RevitInstanceMap[zoneId].Add(f.LevelId, new Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>>>());

                    }

                    if (!RevitInstanceMap[zoneId][f.LevelId].ContainsKey(roomId))
                    {
                        RevitInstanceMap[zoneId][f.LevelId].Add(roomId, new Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>>());

                    }

                    if (!RevitInstanceMap[zoneId][f.LevelId][roomId].ContainsKey(spaceId))
                    {
                        RevitInstanceMap[zoneId][f.LevelId][roomId].Add(spaceId, new Dictionary<ElementId, Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>>());

                    }

                    // A null Category or Symbol throws from here on, and the catch logs it and
                    // moves to the next instance. Entries this instance already added for its
                    // zone, level, room and space stay in the map with nothing under them.
                    if (!RevitInstanceMap[zoneId][f.LevelId][roomId][spaceId].ContainsKey(f.Category.Id))
                    {
                        RevitInstanceMap[zoneId][f.LevelId][roomId][spaceId].Add(f.Category.Id, new Dictionary<ElementId, Dictionary<ElementId, HashSet<ElementId>>>());

                    }

                    if (!RevitInstanceMap[zoneId][f.LevelId][roomId][spaceId][f.Category.Id].ContainsKey(f.Symbol.Family.Id))
                    {
                        RevitInstanceMap[zoneId][f.LevelId][roomId][spaceId][f.Category.Id].Add(f.Symbol.Family.Id, new Dictionary<ElementId, HashSet<ElementId>>());

                    }

                    if (!RevitInstanceMap[zoneId][f.LevelId][roomId][spaceId][f.Category.Id][f.Symbol.Family.Id].ContainsKey(f.Symbol.Id))
                    {
                        RevitInstanceMap[zoneId][f.LevelId][roomId][spaceId][f.Category.Id][f.Symbol.Family.Id].Add(f.Symbol.Id, new HashSet<ElementId>());

                    }

                    // The HashSet holds each instance id at most once.
                    RevitInstanceMap[zoneId][f.LevelId][roomId][spaceId][f.Category.Id][f.Symbol.Family.Id][f.Symbol.Id].Add(f.Id);
                }
                catch (Exception ex)
                {
                    log.Error("ERROR ",ex);
                    // FailSafe if Instance does not have a F/S/T for somereason
                }
            }
            // The same object is both stored in RevitInstanceMap and returned, so callers holding
            // either one see the same data.
            return RevitInstanceMap;
        }

        /// <summary>
        /// Checks if drag/dropped view is already placed on another sheet. 
        /// Prompts dialog box for response.
        /// </summary>
        /// <returns></returns>
        public static bool AlertViewExistsOnAnotherSheet(Document document, View foundView)
        {
            var result = true;
            // GetSheetWithPlacedView is treated as returning one sheet or null. Null means the
            // method returns true without showing any dialog.
            var existingSheets = document.GetSheetWithPlacedView(foundView);
            if (existingSheets != null)
            {
                var sheetTitle = $"{existingSheets.SheetNumber} - {existingSheets.Name}";
                // Which dialog appears depends on whether the active view is the sheet that holds
                // the view. Another view gets the existing-view alert, while that sheet itself
                // gets the move alert.
                if (document.ActiveView.Id != existingSheets.Id)
                {
                    Window alertWindow = new ExistingViewOnSheetAlertView(foundView.Name, sheetTitle);
                    alertWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // GetValueOrDefault turns a null dialog result into false.
                    result = alertWindow.ShowDialog().GetValueOrDefault();
                }
                else
                {
                    Window alertWindow = new MoveExistingViewOnSheetAlertView(foundView.Name, sheetTitle);
                    alertWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    result = alertWindow.ShowDialog().GetValueOrDefault();
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if drag/dropped view is already placed on active sheet. 
        /// Prompts dialog box for response.
        /// </summary>
        /// <returns></returns>
        public static bool AlertViewExistsOnCurrentSheet(Document document, View foundView)
        {
            var result = true;
            // This asks for every sheet holding the view and warns only when the active view is a
            // sheet among them. In every other case it returns true.
            var existingSheets = document.GetSheetsWithPlacedView(foundView);
            var view = document.ActiveView;
            if (view is ViewSheet activeSheet)
            {
                if (existingSheets.Any(x => x.Id == activeSheet.Id))
                {
                    string sheetTitle = $"{activeSheet.SheetNumber} - {activeSheet.Name}";
                    if (document.ActiveView.Id == activeSheet.Id)
                    {
                        Window alertWindow = new ExistingViewOnCurrentSheetAlertView(foundView.Name, sheetTitle);
                        alertWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        result = alertWindow.ShowDialog().GetValueOrDefault();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Alert User that there is already a view with the same name as the one we are going to load.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="viewToLoad"></param>
        /// <returns></returns>
        public static bool AlertViewMatchesByName(Document document, View viewToLoad, bool isDrag = false)
        {
            var result = true;
            // A non-null result from FindMatchingView opens the duplicate dialog, and isDrag is
            // passed through to that dialog unchanged.
            var matchingView = document.FindMatchingView(viewToLoad);

            if (matchingView != null)
            {
                Window alertWindow = new DuplicateViewAlert(viewToLoad.Name, isDrag);
                alertWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                result = alertWindow.ShowDialog().GetValueOrDefault();
            }

            return result;
        }

        /// <summary>
        /// Displays a warning to user with information about the duplicate sheet.
        /// </summary>
        /// <param name="application"></param>
        /// <param name="sourceSheet"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static bool PromptDuplicateSheetWarning(UIApplication application, ViewSheet sourceSheet, out ViewSheetDTO dto)
        {
            var result = false;
            // dto starts with the Duplicate option and keeps it when no dialog runs or when the
            // first dialog is not confirmed.
            dto = new ViewSheetDTO(sourceSheet, DuplicateOption.Duplicate);

            try
            {
                // Check for a match by name and number
                var matchingSheet = application.ActiveUIDocument.Document.GetSheet(x =>
                    sourceSheet.Name == x.Name && sourceSheet.SheetNumber == x.SheetNumber);
                if (matchingSheet is not null)
                {
                    Window duplicateSheetDeleteAlertView = new DuplicateSheetDeleteAlertView($"{matchingSheet.SheetNumber} - {matchingSheet.Name}");
                    
                    duplicateSheetDeleteAlertView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    var view = duplicateSheetDeleteAlertView as DuplicateSheetDeleteAlertView; 
                    // A dialog that is not confirmed leaves result false and the dto option
                    // untouched. A confirmed dialog copies the chosen option into the dto and
                    // returns true for Replace or Duplicate, or false for Skip or any other value.
                    if (view.ShowDialog().GetValueOrDefault())
                    {
                        var duplicateOption = view.DuplicateOption;
                        switch (duplicateOption)
                        {
                            case DuplicateOption.Replace:
                                result = true;
                                break;
                            case DuplicateOption.Duplicate:
                                result = true;
                                break;
                            case DuplicateOption.Skip:
                            default:
                                result = false;
                                break;
                        }
                        dto.DuplicateOption = duplicateOption;
                    }
                }
                else
                {
                    // No dice, Check for a match by only name
                    matchingSheet = application.ActiveUIDocument.Document.GetSheet(x => sourceSheet.Name == x.Name);
                    // A name-only match counts as a duplicate only when CheckMatchingViews says
                    // the two sheets hold corresponding views; otherwise result is simply true.
                    if (matchingSheet is not null && CheckMatchingViews(sourceSheet, matchingSheet))
                    {
                        string SheetTitle = $"{sourceSheet.SheetNumber} - {sourceSheet.Name}";
                        Window alertWindow = new DuplicateSheetAlertView($"{matchingSheet.SheetNumber} - {matchingSheet.Name}", SheetTitle);
                        alertWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        result = alertWindow.ShowDialog().GetValueOrDefault();
                        // Confirming records Duplicate in the dto, while declining records Skip.
                        dto.DuplicateOption = result ? DuplicateOption.Duplicate : DuplicateOption.Skip;
                    }
                    else
                    {
                        // New Sheet not Match by Name. Simply Import
                        result = true;                        
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged rather than rethrown, and result keeps whatever it held,
                // usually false from its initial value.
                log.Error("Failed to Check for Duplicate sheet. ERROR ", ex);
            }

            return result;
        }

        /// <summary>
        /// Decides whether two sheets hold corresponding views by name prefix. It counts the views
        /// on matchingSheet whose name starts with, or is the start of, some view name on
        /// fromSheet, and requires that count to equal the number of views on fromSheet. Example:
        /// from-views "Plan" and "Section" against matching views "Plan 2" and "Section" give 2 ==
        /// 2, so true. Any exception is logged and yields false.
        /// </summary>
        private static bool CheckMatchingViews(ViewSheet fromSheet, ViewSheet matchingSheet)
        {
            var result = false;
            try
            {
                var fromDocViews = fromSheet.GetAllPlacedViews().Select(viewId => fromSheet.Document.GetElement(viewId) as View);
                var toDocViews = matchingSheet.GetAllPlacedViews().Select(viewId => matchingSheet.Document.GetElement(viewId) as View);

                var viewMatchCount = 0;
                foreach(var toView in toDocViews)
                {
                    // The prefix test runs in both directions, so extra trailing text on either
                    // name still matches, and an empty name on either side matches every name.
                    if(fromDocViews.Any(fromView => fromView.Name.StartsWith(toView.Name) || toView.Name.StartsWith(fromView.Name)))
                    {
                        viewMatchCount++;
                    }
                }

                // Unmatched views on matchingSheet leave the count unchanged, but extra matched
                // ones push it past fromSheet's count and give false. Two sheets with no placed
                // views give 0 == 0, which is true.
                result = viewMatchCount == fromDocViews.Count();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Displays a warning to user with information about the duplicate sheet, purely for purging
        /// </summary>
        /// <param name="application"></param>
        /// <param name="sourceSheet"></param>
        /// <returns></returns>
        public static bool PromptDeleteDuplicateSheet(UIApplication application, ViewSheet sourceSheet)
        {
            // result starts true, so both "no match" and an exception before any dialog return
            // true.
            var result = true;
            var doc = application.ActiveUIDocument.Document;

            try
            {
                // Check for a match by name and number
                FilteredElementCollector col = new FilteredElementCollector(doc);
                // Both WherePasses and WhereElementIsViewIndependent narrow col itself, so their
                // return values are not kept.
                ElementMulticlassFilter multiSheetFilter = new ElementMulticlassFilter(new List<Type>() { typeof(ViewSheet) });

                col.WherePasses(multiSheetFilter).WhereElementIsViewIndependent();

                // Only an exact name-and-number match triggers the prompt here, with no name-only
                // fallback as in PromptDuplicateSheetWarning.
                var matchingSheet = col.OfType<ViewSheet>().FirstOrDefault(x =>
                    sourceSheet.Name == x.Name && sourceSheet.SheetNumber == x.SheetNumber);

                if (matchingSheet is not null)
                {
                    Window duplicateSheetDeleteAlertView = new DuplicateSheetDeleteAlertView($"{matchingSheet.SheetNumber} - {matchingSheet.Name}")
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                    var view = duplicateSheetDeleteAlertView as DuplicateSheetDeleteAlertView;
                    result = view.ShowDialog().GetValueOrDefault();
                    var duplicateOption =  view.DuplicateOption;
                    // Sheets and their views are deleted only when the dialog is confirmed with
                    // Replace, and the return value then reports whether that deletion succeeded.
                    // A confirmed Duplicate or Skip returns true, and a dialog that is not
                    // confirmed returns false.
                    if (result && duplicateOption == DuplicateOption.Replace)
                    {
                        result = matchingSheet.DeleteSheetAndViews();
                    }
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, leaving result at its last assigned value.
                log.Error("Failed to Check for Duplicate sheet. ERROR ", ex);
            }

            return result;
        }

        /// <summary>
        /// One logger serves every static method here. It is declared last, but static field
        /// initialisation still runs before the field is first used.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("Priravio.RevitPlugin.UI");
    }
}
