using Autodesk.Revit.DB;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Finalizers;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Preprocessors;
using Avail.RevitPlugin.UI.Views;
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Avail.RevitPlugin.UI.Utils
{
    /// <summary>
    /// All members are static, and the only state is the logger and the static _copiedCollection
    /// map, so the class is used without creating instances.
    /// </summary>
    public class DuplicateViewUtils
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");


        public const string NO_TITLE = "No Title";
        /// <summary>
        /// Source-to-destination id map shared by every method. Public entry points clear it first.
        /// DuplicateSheets and DuplicateDraftingViewsImpl add entries but keep the first value
        /// recorded for a key. The DuplicateElementsAcrossDocuments pair look ids up here, so an
        /// element already copied in this operation is not copied again and its earlier destination
        /// id is reused instead.
        /// </summary>
        private static readonly Dictionary<ElementId, ElementId> _copiedCollection = new Dictionary<ElementId, ElementId>();

        public static Dictionary<ElementId, ElementId> DuplicateSheets(
            Document fromDocument,
            IEnumerable<ViewSheetDTO> sheets,
            Document toDocument,
            bool ignoreErrors = false)
        {
            // Cleared even when sheets is empty, so an empty call still discards entries left by a
            // previous operation.
            _copiedCollection.Clear();

            // sheets is enumerated here and again by the loop below, so a lazily built sequence is
            // evaluated twice.
            if (!sheets.Any())
            {
                return new Dictionary<ElementId, ElementId>();
            }

            // Every copied sheet, source to destination; CopyViewsOnCopiedSheets and
            // DuplicateSheetGuides both walk it after the per-sheet loop.
            Dictionary<ViewSheet, ViewSheet> sheetMappings = new Dictionary<ViewSheet, ViewSheet>();
            Dictionary<ViewSheet, Tuple<ViewSheet, Dictionary<ElementId, ElementId>>> sheetMappings2 = new Dictionary<ViewSheet, Tuple<ViewSheet, Dictionary<ElementId, ElementId>>>();
            // All destination transactions below, including the nested groups and transactions
            // opened by helpers, run inside this group. Assimilate at the end merges them into one
            // undo step, and the catch rolls them all back together.
            using (TransactionGroup tGroup = new TransactionGroup(toDocument, "AVAIL Duplicate of Sheets across Documents"))
            {
                tGroup.Start();
                try
                {
                    LOG.Debug($"Starting Transaction Group '{tGroup.GetName()}'");
                    foreach (ViewSheetDTO view in sheets)
                    {
                        LOG.Debug($"Loading '{view.ViewSheet.SheetNumber} - {view.ViewSheet.Name}'");
                        ViewSheet newSheet = null;
                        ViewSheet fromSheet = view.ViewSheet;
                        if (fromSheet != null)
                        {
                            // Replace first removes the destination sheet with the same name and
                            // number. When DeleteSheetAndViews reports false, the whole sheet is
                            // skipped and nothing is copied for it. Any other option copies
                            // without removing anything.
                            if (view.DuplicateOption == DuplicateOption.Replace)
                            {
                                ViewSheet match = toDocument.GetSheet(x => x.Name == fromSheet.Name &&
                                                                           x.SheetNumber == fromSheet.SheetNumber);
                                if (match != null)
                                {
                                    if (!match.DeleteSheetAndViews())
                                    {
                                        continue;
                                    }
                                }
                            }
                            // Holds the sheet-owned elements other than viewports, sun settings
                            // and reused groups; CopySheetViewSpecificElements later copies them
                            // view to view onto the new sheet.
                            ICollection<ElementId> viewportIds = new Collection<ElementId>();
                            Dictionary<ElementId, ElementId> duplicateGroups = new Dictionary<ElementId, ElementId>();
                            // OwnedByView on the sheet id yields elements owned by the sheet view
                            // itself, not the contents of views placed on it.
                            foreach (Element element in new FilteredElementCollector(fromDocument).OwnedByView(fromSheet.Id))
                            {
                                // Viewports are never copied as elements here; placed views are
                                // handled through the viewport deletion below and
                                // CopyViewsOnCopiedSheets.
                                if (element is Viewport)
                                {
                                    continue;
                                }
                                // SunAndShadowSettings elements owned by the sheet are left out of
                                // the copy.
                                if (element is SunAndShadowSettings)
                                {
                                    continue;
                                }
                                if (element is Group fromGroup)
                                {
                                    // The lookup compares names only, so a destination type with
                                    // the same name is reused whatever it contains.
                                    GroupType groupType = toDocument.GetGroup(x => x.Name == fromGroup.GroupType.Name);
                                    if (groupType != null)
                                    {
                                        duplicateGroups.Add(element.Id, groupType.Id);
                                    }
                                    else
                                    {
                                        viewportIds.Add(element.Id);
                                    }
                                }
                                else
                                {
                                    viewportIds.Add(element.Id);
                                }
                            }

                            using (Transaction t = new Transaction(fromDocument, "AVAIL Delete Viewports"))
                            {
                                t.Start();
                                //delete viewports
                                foreach (Viewport viewport in fromDocument.GetViewports(x => x.SheetId == fromSheet.Id).ToList())
                                {
                                    // The viewport list is materialised with ToList before any
                                    // deletion, so deleting does not disturb the enumeration.
                                    fromDocument.Delete(viewport.Id);
                                }

                                // CopySheetView returns a single entry for the sheet, or an empty
                                // map when its copy failed. In the empty case the indexer on the
                                // next line throws KeyNotFoundException, and the outer catch
                                // clears the results and rolls back every sheet copied so far.
                                Dictionary<ElementId, ElementId> copiedIdCollection1 = CopySheetView(fromDocument, fromSheet, toDocument, ignoreErrors);
                                newSheet = toDocument.GetElement(copiedIdCollection1[fromSheet.Id]) as ViewSheet;
                                sheetMappings.Add(fromSheet, newSheet);
                                // Merged into the shared map so that a key already recorded keeps
                                // its earlier value and is never overwritten.
                                foreach (ElementId key in copiedIdCollection1.Keys)
                                {
                                    if (!_copiedCollection.ContainsKey(key))
                                    {
                                        _copiedCollection.Add(key, copiedIdCollection1[key]);
                                    }
                                }

                                // Copies the collected sheet elements from the source sheet onto
                                // the new sheet with up to four attempts. A final failure yields
                                // an empty map rather than an exception.
                                Dictionary<ElementId, ElementId> copiedIdCollection = CopySheetViewSpecificElements(fromDocument, fromSheet, toDocument, newSheet, viewportIds, ignoreErrors);
                                foreach (ElementId key in copiedIdCollection.Keys)
                                {
                                    if (!_copiedCollection.ContainsKey(key))
                                    {
                                        _copiedCollection.Add(key, copiedIdCollection[key]);
                                    }
                                }

                                t.RollBack();
                            }

                            // Sheets whose groups all went out with the other elements need no
                            // second pass.
                            if (duplicateGroups.Any())
                            {
                                sheetMappings2.Add(fromSheet, new Tuple<ViewSheet, Dictionary<ElementId, ElementId>>(newSheet, duplicateGroups));
                            }
                        }
                    }

                    View activeView = RevitApp.UIApplication.ActiveUIDocument.ActiveView;
                    foreach (KeyValuePair<ViewSheet, Tuple<ViewSheet, Dictionary<ElementId, ElementId>>> sheetKeyValuePair in sheetMappings2)
                    {
                        ViewSheet oldSheet = sheetKeyValuePair.Key;
                        ViewSheet newSheet = sheetKeyValuePair.Value.Item1;
                        Dictionary<ElementId, ElementId> duplicateGroups = sheetKeyValuePair.Value.Item2;
                        if (duplicateGroups.Any())
                        {
                            // PlaceGroup takes no view argument, and the active view is switched
                            // to the new sheet before groups are placed on it.
                            RevitApp.UIApplication.ActiveUIDocument.ActiveView = newSheet;
                            using (Transaction t = new Transaction(toDocument, "AVAIL Copy Detail Groups on Sheet '" + newSheet.SheetNumber + " - " + newSheet.Name + "'"))
                            {
                                t.Start();
                                LOG.Debug($"Starting Transaction '{t.GetName()}'");
                                // Each group is placed in its own try, so a failure is logged and
                                // the remaining groups on the sheet are still placed and committed
                                // together.
                                foreach (ElementId fromGroupId in duplicateGroups.Keys)
                                {
                                    Element fromGroup = fromDocument.GetElement(fromGroupId);
                                    // The value is the GroupType found earlier by name; the type
                                    // checks below skip placement when either side is not of the
                                    // expected kind.
                                    Element toGroup = toDocument.GetElement(duplicateGroups[fromGroupId]);
                                    try
                                    {
                                        if (fromGroup is Group fromGroupInstance)
                                        {
                                            if (toGroup is GroupType toGroupType)
                                            {
                                                LOG.Warn($"Using existing group type '{toGroupType.Name}'");
                                                // The new instance goes at the source instance's
                                                // location point, with no rotation applied. A group
                                                // without a LocationPoint makes the cast null, the
                                                // dereference throws, and the catch logs it.
                                                LocationPoint locationPoint = fromGroupInstance.Location as LocationPoint;
                                                XYZ location = locationPoint.Point;
                                                toDocument.Create.PlaceGroup(location, toGroupType);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LOG.Error(ex);
                                    }
                                }
                                LOG.Debug($"Committing Transaction '{t.GetName()}'");
                                t.Commit();
                            }
                        }
                    }

                    //Copy View Refs and Viewports
                    Dictionary<ElementId, ElementId> copiedIdCollection2 = CopyViewsOnCopiedSheets(fromDocument, toDocument, sheetMappings, ignoreErrors);

                    // By now CopyViewsOnCopiedSheets has handled the drafting views and legends of
                    // all sheets in one pass; guides are then copied and assigned sheet by sheet.
                    foreach (KeyValuePair<ViewSheet, ViewSheet> keyValuePair in sheetMappings)
                    {
                        DuplicateSheetGuides(fromDocument, keyValuePair.Key, toDocument, keyValuePair.Value);
                    }

                    // Maps schedule views placed on the sheets. For each copied pair whose both
                    // sides are ScheduleSheetInstances, the source ScheduleId is mapped to the
                    // destination instance's ScheduleId. Example: instance 100→200 with schedules
                    // 50 and 60 adds 50→60, unless 50 is already recorded.
                    foreach (ElementId key in _copiedCollection.Keys)
                    {
                        if (!(fromDocument.GetElement(key) is ScheduleSheetInstance scheduleInstance))
                        {
                            continue;
                        }

                        if (!(toDocument.GetElement(_copiedCollection[key]) is ScheduleSheetInstance newScheduleInstance))
                        {
                            continue;
                        }

                        // A schedule already present in _copiedCollection keeps that mapping and
                        // is not remapped here.
                        if (_copiedCollection.ContainsKey(scheduleInstance.ScheduleId))
                        {
                            continue;
                        }

                        if (!copiedIdCollection2.ContainsKey(scheduleInstance.ScheduleId))
                        {
                            copiedIdCollection2.Add(scheduleInstance.ScheduleId, newScheduleInstance.ScheduleId);
                        }
                    }

                    // Merged last, so view mappings from CopyViewsOnCopiedSheets and schedule ids
                    // only fill keys not already taken.
                    foreach (ElementId key in copiedIdCollection2.Keys)
                    {
                        if (!_copiedCollection.ContainsKey(key))
                        {
                            _copiedCollection.Add(key, copiedIdCollection2[key]);
                        }
                    }

                    tGroup.Assimilate();
                }
                catch (Exception ex)
                {
                    LOG.Error(ex);
                    // Clearing here makes the return below an empty dictionary after any failure.
                    // HasEnded is checked in case the group has already ended when the exception
                    // arrives.
                    _copiedCollection.Clear();
                    if (!tGroup.HasEnded())
                    {
                        tGroup.RollBack();
                    }
                }
            }
            // A new dictionary is returned, so the caller's result is unaffected when a later
            // entry point clears the shared map.
            return new Dictionary<ElementId, ElementId>(_copiedCollection);
        }


        private static Dictionary<ElementId, ElementId> CopySheetView(
            Document fromDocument,
            ViewSheet fromSheet,
            Document toDocument,
            bool ignoreErrors = false)
        {
            Dictionary<ElementId, ElementId> copiedIdCollection = new Dictionary<ElementId, ElementId>();
            using (Transaction trans = new Transaction(toDocument, "AVAIL Copy Sheet"))
            {
                trans.Start();
                LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                // TransactionFinalizer is attached on every call; HideAllFailuresPreprocessor only
                // when ignoreErrors is set.
                FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                options.SetTransactionFinalizer(new TransactionFinalizer());
                if (ignoreErrors)
                {
                    options.SetFailuresPreprocessor(new HideAllFailuresPreprocessor());
                }
                CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
                copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                try
                {
                    ICollection<ElementId> elementIds = new List<ElementId> { fromSheet.Id };
                    ICollection<ElementId> newElementIds = ElementTransformUtils.CopyElements(fromDocument, elementIds, toDocument, Transform.Identity, copyPasteOptions);
                    // The first id CopyElements returns is taken as the new sheet.
                    copiedIdCollection.Add(fromSheet.Id, newElementIds.First());
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to copy Sheet '" + fromSheet.Name + "' during transaction '" + trans.GetName() + "' - ERROR ", ex);
                }
                LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                trans.Commit(options);
            }
            return copiedIdCollection;
        }

        /// <summary>
        /// Copies copyIdsViewSpecific from fromSheet into toSheet view to view and returns source
        /// ids paired with copies by name. Any failure, including a commit that ends RolledBack,
        /// rolls back the group and recurses with attemptCount + 1. Retries are allowed after
        /// attempts 1 to 3, so at most four attempts run; if all four fail, the fourth returns an
        /// empty map.
        /// </summary>
        private static Dictionary<ElementId, ElementId> CopySheetViewSpecificElements(
            Document fromDocument,
            ViewSheet fromSheet,
            Document toDocument,
            ViewSheet toSheet,
            ICollection<ElementId> copyIdsViewSpecific,
            bool ignoreErrors = false,
            int attemptCount = 1)
        {
            Dictionary<ElementId, ElementId> copiedIdCollection = new Dictionary<ElementId, ElementId>();
            bool retry = false;
            CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
            copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
            using (TransactionGroup tGroup = new TransactionGroup(toDocument, "AVAIL Copy View-Specific Elements on Sheet '" + toSheet.SheetNumber + " - " + toSheet.Name + "'"))
            {
                tGroup.Start();
                LOG.Debug($"Starting Transaction Group '{tGroup.GetName()}'");
                try
                {
                    using (Transaction trans = new Transaction(toDocument, "AVAIL Copy Sheet View-Specific Elements"))
                    {
                        trans.Start();
                        LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                        FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                        options.SetTransactionFinalizer(new TransactionFinalizer());
                        if (ignoreErrors)
                        {
                            options.SetFailuresPreprocessor(new HideAllFailuresPreprocessor());
                        }
                        CopyPasteOptions innerCopyPasteOptions = new CopyPasteOptions();
                        innerCopyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                        try
                        {
                            copiedIdCollection = DuplicateElementsAcrossViews(fromSheet, copyIdsViewSpecific, toSheet);
                        }
                        catch (Exception ex)
                        {
                            // Rolled back here before the wrapped exception reaches the outer
                            // catch, which then rolls back the group.
                            trans.RollBack(options);
                            throw new Exception("Failed to copy view-specific elements for Sheet '" + fromSheet.Name + "' during transaction '" + trans.GetName() + "'", ex);
                        }
                        LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                        // Commit returns RolledBack when failure processing aborts the
                        // transaction; that is turned into an exception so it is retried like any
                        // other failure.
                        if (trans.Commit(options) == TransactionStatus.RolledBack)
                        {
                            throw new Exception($"Transaction '{trans.GetName()}' was rolled back.");
                        }
                    }
                    LOG.Debug($"Committing Transaction Group '{tGroup.GetName()}'");
                    tGroup.Commit();
                }
                catch (Exception ex)
                {
                    LOG.Error($"Failure occurred while copying view-specific elements on Sheet during retry attempt #{attemptCount}. - ERROR ", ex);
                    // attemptCount <= 3 permits a retry after attempts 1, 2 and 3; a failure on
                    // attempt 4 stops.
                    retry = attemptCount <= 3;
                    tGroup.RollBack();
                }
            }

            if (retry)
            {
                attemptCount++;
                LOG.Info($"Retrying copying view-specific elements on Sheet - attempt #{attemptCount}");
                // The retry reuses the same inputs, and its result replaces this attempt's empty
                // map.
                copiedIdCollection = CopySheetViewSpecificElements(fromDocument, fromSheet, toDocument, toSheet, copyIdsViewSpecific, ignoreErrors, attemptCount);
            }
            return copiedIdCollection;
        }


        private static Dictionary<ElementId, ElementId> CopyViewsOnCopiedSheets(
            Document fromDocument,
            Document toDocument,
            Dictionary<ViewSheet, ViewSheet> sheetMapping,
            bool ignoreErrors = false)
        {
            if (!sheetMapping.Any())
            {
                return new Dictionary<ElementId, ElementId>();
            }

            // Source drafting views without a usable destination counterpart; they are duplicated
            // after the loop.
            List<ViewDrafting> orphanDraftingViews = new List<ViewDrafting>();
            List<View> orphanViews = new List<View>();
            // Source drafting view id to an existing same-named destination drafting view that can
            // be placed on the new sheet.
            Dictionary<ElementId, ElementId> draftingViewMapping = new Dictionary<ElementId, ElementId>();
            Dictionary<ElementId, ElementId> legendViewMapping = new Dictionary<ElementId, ElementId>();
            foreach (KeyValuePair<ViewSheet, ViewSheet> sheetMap in sheetMapping)
            {
                ViewSheet fromSheetView = sheetMap.Key;
                ViewSheet toSheetView = sheetMap.Value;

                // Queried once per sheet. Views duplicated for orphans are never among the
                // results, since duplication runs only after this loop.
                IEnumerable<ViewDrafting> draftingViewsInToDoc = toDocument.GetDraftingViews();
                IEnumerable<View> legendsInToDoc = toDocument.GetLegends();

                foreach (ElementId viewId in fromSheetView.GetAllPlacedViews())
                {
                    // Placed views of any type other than drafting or legend fall through both
                    // branches and are ignored.
                    View view = fromDocument.GetElement(viewId) as View;
                    if (view is ViewDrafting draftingView)
                    {
                        //Check for orphan drafting views
                        ViewDrafting matchingView = draftingViewsInToDoc.FirstOrDefault(x => x.Name == view.Name);
                        if (matchingView != null)
                        {
                            // CanAddViewToSheet is false, for instance, when the destination view
                            // is already placed on a sheet. Such a view cannot be reused, so the
                            // source view becomes an orphan and is duplicated.
                            if (Viewport.CanAddViewToSheet(toDocument, toSheetView.Id, matchingView.Id))
                            {
                                // Add is used for drafting views and the indexer for legends. A
                                // legend can sit on several source sheets, so its id can come up
                                // again, whereas a drafting view is placed on at most one sheet.
                                draftingViewMapping.Add(draftingView.Id, matchingView.Id);
                            }
                            else
                            {
                                orphanDraftingViews.Add(draftingView);
                            }
                            continue;
                        }
                        //new orphan
                        orphanDraftingViews.Add(draftingView);
                    }
                    else if (view.ViewType == ViewType.Legend)
                    {
                        //Check for orphan legend views
                        View matchingView = legendsInToDoc.FirstOrDefault(x => x.Name == view.Name);
                        if (matchingView != null)
                        {
                            if (Viewport.CanAddViewToSheet(toDocument, toSheetView.Id, matchingView.Id))
                            {
                                legendViewMapping[view.Id] = matchingView.Id;
                            }
                            else
                            {
                                orphanViews.Add(view);
                            }
                            continue;
                        }
                        //new orphan
                        orphanViews.Add(view);
                    }
                }
            }
            Dictionary<ElementId, ElementId> orphanDraftingViewMapping = DuplicateAndCaptureDraftingViewsOnSheet(fromDocument, orphanDraftingViews, toDocument, ignoreErrors, 1);
            Dictionary<ElementId, ElementId> orphanLegendsMapping = DuplicateAndCaptureLegendsOnSheet(fromDocument, orphanViews, toDocument, ignoreErrors, 1);

            // Reused views are merged after duplicated ones; a key already produced by duplication
            // keeps its duplicated id.
            foreach (KeyValuePair<ElementId, ElementId> draftingViewMap in draftingViewMapping)
            {
                if (!orphanDraftingViewMapping.ContainsKey(draftingViewMap.Key))
                {
                    orphanDraftingViewMapping.Add(draftingViewMap.Key, draftingViewMap.Value);
                }
            }

            foreach (KeyValuePair<ElementId, ElementId> legendViewMap in legendViewMapping)
            {
                if (!orphanLegendsMapping.ContainsKey(legendViewMap.Key))
                {
                    orphanLegendsMapping.Add(legendViewMap.Key, legendViewMap.Value);
                }
            }

            using (Transaction trans = new Transaction(toDocument, "AVAIL Updating Viewports"))
            {
                trans.Start();
                LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                options.SetTransactionFinalizer(new TransactionFinalizer());
                // When ignoreErrors is true this is replaced two lines down; the options hold one
                // preprocessor, and the later call wins.
                options.SetFailuresPreprocessor(new HidePasteDuplicateTypesPreprocessor());
                if (ignoreErrors)
                {
                    options.SetFailuresPreprocessor(new HideAllFailuresPreprocessor());
                }
                try
                {
                    foreach (KeyValuePair<ViewSheet, ViewSheet> sheetKeyValuePair in sheetMapping)
                    {
                        ViewSheet oldSheet = sheetKeyValuePair.Key;
                        ViewSheet newSheet = sheetKeyValuePair.Value;
                        if (newSheet != null)
                        {
                            // Read from the source sheet, whose viewports are present again after
                            // the rollback in DuplicateSheets.
                            ICollection<ElementId> viewportIds = oldSheet.GetAllViewports();
                            // Each mapping is passed separately, and UpdateViewports acts only on
                            // viewports whose view id is a key of the map it receives. Drafting
                            // and legend view ids never coincide, so each viewport is recreated at
                            // most once.
                            if (orphanDraftingViewMapping.Any())
                            {
                                foreach (ElementId viewportId in viewportIds)
                                {
                                    UpdateViewports(fromDocument, oldSheet, toDocument, newSheet, viewportId, orphanDraftingViewMapping);
                                }
                            }
                            if (orphanLegendsMapping.Any())
                            {
                                foreach (ElementId viewportId in viewportIds)
                                {
                                    UpdateViewports(fromDocument, oldSheet, toDocument, newSheet, viewportId, orphanLegendsMapping);
                                }
                            }
                        }
                    }
                    LOG.Debug($"Commiting Transaction '{trans.GetName()}'");
                    trans.Commit(options);
                }
                catch (Exception ex)
                {
                    LOG.Error(ex);
                    // Any exception, including one from Viewport.Create inside UpdateViewports,
                    // undoes every viewport made on every sheet and returns an empty map.
                    trans.RollBack(options);
                    return new Dictionary<ElementId, ElementId>();
                }
            }
            // One map is keyed by drafting view ids and the other by legend ids, so ToDictionary
            // after Union meets no clashing keys.
            return orphanDraftingViewMapping.Union(orphanLegendsMapping).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Runs DuplicateLegendsNoTransaction inside its own group and transaction, using
        /// preprocessors that receive the attempt number. Failures retry as in
        /// CopySheetViewSpecificElements, up to four attempts. OperationCanceledException is the
        /// exception: it rolls back and is rethrown without a retry. DuplicateLegendsNoTransaction
        /// logs and skips legends that fail, so the result may cover only some of them.
        /// </summary>
        private static Dictionary<ElementId, ElementId> DuplicateAndCaptureLegendsOnSheet(
            Document fromDocument,
            IEnumerable<View> legendsOnSheet,
            Document toDocument,
            bool ignoreErrors = false,
            int attemptCount = 1)
        {
            Dictionary<ElementId, ElementId> duplicateElementIdMapping = new Dictionary<ElementId, ElementId>();
            bool retry = false;
            CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
            copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
            using (TransactionGroup tGroup = new TransactionGroup(toDocument, $"AVAIL Duplicate Legends on Sheet"))
            {
                tGroup.Start();
                LOG.Debug($"Starting Transaction Group '{tGroup.GetName()}'");
                try
                {
                    using (Transaction trans = new Transaction(toDocument, $"AVAIL Duplicate Legends"))
                    {
                        trans.Start();
                        LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                        FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                        options.SetTransactionFinalizer(new TransactionFinalizer());
                        // When ignoreErrors is set, the next call replaces this preprocessor.
                        options.SetFailuresPreprocessor(new DraftingViewHidePasteDuplicateTypesPreprocessor(attemptCount));
                        if (ignoreErrors)
                        {
                            options.SetFailuresPreprocessor(new DraftingViewHideAllFailuresPreprocessor(attemptCount));
                        }
                        duplicateElementIdMapping = DuplicateLegendsNoTransaction(fromDocument, legendsOnSheet, toDocument);
                        LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                        if (trans.Commit(options) == TransactionStatus.RolledBack)
                        {
                            throw new Exception($"Transaction '{trans.GetName()}' was rolled back.");
                        }
                    }
                    LOG.Debug($"Committing Transaction Group '{tGroup.GetName()}'");
                    tGroup.Commit();
                }
                catch (OperationCanceledException ex)
                {
                    LOG.Warn("User has canceled the operation. ERROR ", ex);
                    retry = false;
                    tGroup.RollBack();
                    throw ex;
                }
                catch (Exception ex)
                {
                    LOG.Error($"Failure occurred while duplicating Legends on Sheet during retry attempt #{attemptCount}. - ERROR ", ex);
                    retry = attemptCount <= 3;
                    tGroup.RollBack();
                }
            }

            if (retry)
            {
                attemptCount++;
                LOG.Info($"Retrying duplication of Legends on Sheet - attempt #{attemptCount}");
                duplicateElementIdMapping = DuplicateAndCaptureLegendsOnSheet(fromDocument, legendsOnSheet, toDocument, ignoreErrors, attemptCount);
            }
            return duplicateElementIdMapping;
        }

        /// <summary>
        /// Uses the same attempt-and-retry pattern as the legend version, but for drafting views.
        /// DuplicateDraftingViewsNoTransaction copies the views, the drafting views they reference
        /// and their detailing in one transaction. Here the RolledBack check reads GetStatus after
        /// Commit instead of Commit's return value.
        /// </summary>
        private static Dictionary<ElementId, ElementId> DuplicateAndCaptureDraftingViewsOnSheet(
            Document fromDocument,
            IEnumerable<ViewDrafting> draftingViewsOnSheet,
            Document toDocument,
            bool ignoreErrors = false,
            int attemptCount = 1)
        {
            Dictionary<ElementId, ElementId> duplicateElementIdMapping = new Dictionary<ElementId, ElementId>();
            bool retry = false;
            CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
            copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
            using (TransactionGroup tGroup = new TransactionGroup(toDocument, "AVAIL Duplicate Drafting Views on Sheet"))
            {
                tGroup.Start();
                LOG.Debug($"Starting Transaction Group '{tGroup.GetName()}'");
                try
                {
                    using (Transaction trans = new Transaction(toDocument, "AVAIL Duplicate Drafting Views on Sheet"))
                    {
                        trans.Start();
                        LOG.Debug($"Transaction '{trans.GetName()}' started: attempt #{attemptCount}");
                        FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                        options.SetTransactionFinalizer(new TransactionFinalizer());
                        options.SetFailuresPreprocessor(new DraftingViewHidePasteDuplicateTypesPreprocessor(attemptCount));
                        // SetClearAfterRollback makes Revit clear the warnings left by this
                        // transaction if it is rolled back, before the next attempt starts.
                        options.SetClearAfterRollback(true);
                        if (ignoreErrors)
                        {
                            options.SetFailuresPreprocessor(new DraftingViewHideAllFailuresPreprocessor(attemptCount));
                        }
                        duplicateElementIdMapping = DuplicateDraftingViewsNoTransaction(fromDocument, draftingViewsOnSheet, toDocument, true);
                        LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                        trans.Commit(options);
                        if (trans.GetStatus() == TransactionStatus.RolledBack)
                        {
                            throw new Exception($"Transaction '{trans.GetName()}' was rolled back.");
                        }
                    }
                    LOG.Debug($"Committing Transaction Group '{tGroup.GetName()}'");
                    tGroup.Commit();
                }
                catch (OperationCanceledException ex)
                {
                    LOG.Warn("User has canceled the operation. ERROR ", ex);
                    retry = false;
                    tGroup.RollBack();
                    throw ex;
                }
                catch (Exception ex)
                {
                    LOG.Error($"Failure occurred while duplicating Drafting Views on Sheet during retry attempt #{attemptCount}. - ERROR ", ex);
                    retry = attemptCount <= 3;
                    tGroup.RollBack();
                }
            }

            if (retry)
            {
                attemptCount++;
                LOG.Info($"Retrying duplication of Drafting Views on Sheet - attempt #{attemptCount}");
                duplicateElementIdMapping = DuplicateAndCaptureDraftingViewsOnSheet(fromDocument, draftingViewsOnSheet, toDocument, ignoreErrors, attemptCount);
            }
            return duplicateElementIdMapping;
        }

        /// <summary>
        /// Recreates one source viewport on toSheet when its view id is a key of
        /// draftingViewMapping; this parameter receives the legend mapping too. The new viewport
        /// keeps the same box centre, shows the mapped view and gets a same-named viewport type and
        /// the source title. It runs inside the caller's transaction, and viewports whose view is
        /// not in the map are ignored.
        /// </summary>
        private static void UpdateViewports(Document fromDocument, ViewSheet fromSheet, Document toDocument, ViewSheet toSheet, ElementId viewportId, Dictionary<ElementId, ElementId> draftingViewMapping)
        {
            Viewport oldViewport = fromDocument.GetElement(viewportId) as Viewport;
            if (draftingViewMapping.ContainsKey(oldViewport.ViewId))
            {
                // VIEW_DESCRIPTION holds the viewport's title-on-sheet text. It is read before the
                // new viewport exists and written back only when a type is resolved.
                string title = oldViewport.get_Parameter(BuiltInParameter.VIEW_DESCRIPTION).AsString();
                XYZ point = oldViewport.GetBoxCenter();
                // The mapped id is either an existing destination view reused by name or a freshly
                // duplicated view.
                ElementId viewId = draftingViewMapping[oldViewport.ViewId];
                // Viewport.Create sits outside the try. The try catches only
                // OperationCanceledException, so any other failure propagates to the transaction
                // catch in CopyViewsOnCopiedSheets.
                Viewport newViewport = Viewport.Create(toDocument, toSheet.Id, viewId, point);
                try
                {
                    // The type name is the parameter's display string with the 'Viewport: ' prefix
                    // removed, so a value of the form 'Viewport: Title Only' becomes 'Title Only'.
                    // A string without that prefix is used unchanged.
                    string viewportTypeName = oldViewport.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM).AsValueString().Replace("Viewport: ", string.Empty);
                    ElementType newViewportType = toDocument.GetElementType(x => x.FamilyName == "Viewport" && x.Name == viewportTypeName);
                    if (newViewportType == null)
                    {
                        Element fromViewportType = fromDocument.GetElement(oldViewport.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM).AsElementId());
                        if (fromViewportType != null)
                        {
                            CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
                            copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                            ElementTransformUtils.CopyElements(fromDocument, new List<ElementId> { fromViewportType.Id }, toDocument, Transform.Identity, copyPasteOptions);
                            newViewportType = toDocument.GetElementType(x => x.FamilyName == "Viewport" && x.Name == viewportTypeName);
                        }
                    }
                    // The type and the title are both set only here. If the name lookup still
                    // fails after the copy, the new viewport keeps what Viewport.Create gave it.
                    if (newViewportType != null)
                    {
                        newViewport.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM).Set(newViewportType.Id);
                        newViewport.get_Parameter(BuiltInParameter.VIEW_DESCRIPTION).Set(title);
                    }
                }
                catch (OperationCanceledException ex)
                {
                    LOG.Warn("User has canceled the operation. ERROR ", ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Creates a viewport type called name by duplicating the first element type whose
        /// FamilyName is 'Viewport'. Its label parameter is set to InvalidElementId and its
        /// detail-number and extension-line parameters to 0, all in one transaction. Returns the
        /// new type, or null after rollback when anything throws, for example when there is no
        /// viewport type and FirstOrDefault yields null.
        /// </summary>
        public static ElementType TryCreateViewportType(Document document, string name)
        {
            ElementType elementType = null;
            IList<ElementType> elementTypes = document.GetElementTypes(q => q.FamilyName == "Viewport").ToList();
            using (Transaction trans = new Transaction(document, $"AVAIL Create Viewport Type '{name}'"))
            {
                try
                {
                    trans.Start();
                    LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                    ElementType newElementType = elementTypes.FirstOrDefault().Duplicate(name);
                    newElementType.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL).Set(ElementId.InvalidElementId);
                    newElementType.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_DETAIL_NUMBER).Set(0);
                    newElementType.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_SHOW_EXTENSION_LINE).Set(0);
                    elementType = newElementType;
                    LOG.Debug($"Committing Transaction '{trans.GetName()}'");

                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.RollBack();
                    LOG.Warn($"Unable to create viewport type. Transaction '{trans.GetName()}' rolled back. ERROR - ", ex);
                }
            }
            return elementType;
        }

        public static ElementType DuplicateViewportType(Document fromDocument, ElementType fromViewportType, Document toDocument)
        {
            ElementType newElementType = null;
            using (Transaction trans = new Transaction(toDocument, "AVAIL Duplicate Viewport Type '" + fromViewportType.Name + "'"))
            {
                try
                {
                    trans.Start();
                    LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                    CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
                    copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                    ICollection<ElementId> elementIds = new List<ElementId> { fromViewportType.Id };
                    ICollection<ElementId> copiedElementIds = ElementTransformUtils.CopyElements(fromDocument, elementIds, toDocument, Transform.Identity, copyPasteOptions);
                    newElementType = toDocument.GetElement(copiedElementIds.First()) as ElementType;
                    LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.RollBack();
                    LOG.Error($"Unable to duplicate viewport type. Transaction '{trans.GetName()}' rolled back. ERROR - ", ex);
                }
            }
            return newElementType;
        }

        /// <summary>
        /// Sets the viewport's type in its own transaction. A failure is logged and rolled back,
        /// and the caller is given no indication of it.
        /// </summary>
        public static void SetViewportType(Document document, Viewport viewport, ElementType viewportType)
        {
            using (Transaction trans = new Transaction(document, $"AVAIL Set Viewport Type {viewportType.Name}"))
            {
                try
                {
                    trans.Start();
                    LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                    viewport.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM).Set(viewportType.Id);
                    LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    LOG.Error($"Unable to set Viewport type. Transaction '{trans.GetName()}' rolled back. ERROR - ", ex);
                    trans.RollBack();
                }
            }
        }

        /// <summary>
        /// Public entry for drafting views: clears the shared map, then copies the views, every
        /// drafting view they reference and their detailing inside one assimilated group. On an
        /// exception the group is rolled back and the empty map created at the start is returned.
        /// </summary>
        public static Dictionary<ElementId, ElementId> DuplicateDraftingViews(Document fromDocument, IEnumerable<ViewDrafting> views, Document toDocument, bool ignoreErrors = false)
        {
            _copiedCollection.Clear();
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            if (!views.Any())
            {
                return returnCollection;
            }
            using (TransactionGroup tGroup = new TransactionGroup(toDocument, "AVAIL Duplication of Drafting Views across documents"))
            {
                tGroup.Start();
                LOG.Debug($"Starting Transaction '{tGroup.GetName()}'");
                try
                {
                    // findMatchingElements is true, so the result pairs source views with their
                    // copies by name.
                    returnCollection = DuplicateDraftingViewsImpl(fromDocument, views, toDocument, true, ignoreErrors);
                    LOG.Debug($"Committing Transaction '{tGroup.GetName()}'");
                    tGroup.Assimilate();
                }
                catch (Exception ex)
                {
                    LOG.Error($"Failure occurred on Transaction '{tGroup.GetName()}' - ERROR ", ex);
                    tGroup.RollBack();
                }
            }
            return returnCollection;
        }

        private static Dictionary<ElementId, ElementId> DuplicateDraftingViewsNoTransaction(Document fromDocument, IEnumerable<ViewDrafting> views, Document toDocument, bool findMatchingElements = false)
        {
            int elementCount = 0;
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            if (!views.Any())
            {
                return returnCollection;
            }

            // GetViewIdCollection runs ViewConvertToElementId on each view, which opens and
            // commits a transaction on the view's own document.
            List<ElementId> detailingIdCollection = GetViewIdCollection(fromDocument, views);
            // With findMatchingElements false the map is empty, and the detailing step below has
            // no pairs to work on.
            returnCollection = DuplicateElementsAcrossDocumentsNoTransaction(fromDocument, detailingIdCollection, toDocument, findMatchingElements);

            elementCount += DuplicateDetailingAcrossViewsNoTransaction(fromDocument, toDocument, returnCollection);

            return returnCollection;
        }

        /// <summary>
        /// Copies the views and the drafting views they reference in one
        /// DuplicateElementsAcrossDocuments transaction and records the pairs in _copiedCollection.
        /// It then copies each view's detailing with DuplicateDetailingAcrossViews, which opens its
        /// own groups and retries.
        /// </summary>
        private static Dictionary<ElementId, ElementId> DuplicateDraftingViewsImpl(Document fromDocument, IEnumerable<ViewDrafting> views, Document toDocument, bool findMatchingElements = false, bool ignoreErrors = false)
        {
            int elementCount = 0;
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            if (!views.Any())
            {
                return returnCollection;
            }

            List<ElementId> elementIds = GetViewIdCollection(fromDocument, views);
            returnCollection = DuplicateElementsAcrossDocuments(fromDocument, elementIds, toDocument, findMatchingElements, ignoreErrors);
            foreach (ElementId elementId in returnCollection.Keys)
            {
                if (!_copiedCollection.ContainsKey(elementId))
                {
                    _copiedCollection.Add(elementId, returnCollection[elementId]);
                }
            }

            // Keys are the requested view ids. The whole map is passed on so reference callouts
            // and sections can be pointed at the copied views.
            foreach (ElementId fromId in returnCollection.Keys)
            {
                View fromView = fromDocument.GetElement(fromId) as View;
                View toView = toDocument.GetElement(returnCollection[fromId]) as View;
                elementCount += DuplicateDetailingAcrossViews(fromView, toView, returnCollection, ignoreErrors);
            }

            return returnCollection;
        }

        /// <summary>
        /// Returns the ids of views followed by the ids of drafting views reached from them through
        /// reference callouts, elevations and sections, recursively and without repeats.
        /// recordedViewIds carries the ids gathered so far into each nested call, so a view already
        /// found is not descended into again. Example: if A references B and B references A, the
        /// top call yields [A, B]; the nested call for B skips A as recorded and adds nothing.
        /// </summary>
        public static List<ElementId> GetViewIdCollection(Document fromDocument, IEnumerable<View> views, IEnumerable<ElementId> recordedViewIds = null)
        {
            // ConvertAll runs ViewConvertToElementId on every view in the list, including
            // referenced views when the nested call handles them, deleting their monitored link
            // elements before the ids are taken.
            List<ElementId> viewIds = views.ToList().ConvertAll(ViewConvertToElementId);
            foreach (View view in views)
            {
                IEnumerable<ElementId> refViewIds = GetReferenceViewIds(view);
                List<ViewDrafting> childDraftingViews = new List<ViewDrafting>();

                foreach (ElementId refViewId in refViewIds)
                {
                    // The reference element's id is resolved to the id of the view it points at;
                    // only referenced views that are ViewDrafting are followed.
                    ElementId refElementViewId = Autodesk.Revit.DB.ReferenceableViewUtils.GetReferencedViewId(fromDocument, refViewId);
                    ViewDrafting viewDraft = fromDocument.GetElement(refElementViewId) as ViewDrafting;
                    if (viewDraft != null)
                    {
                        if (recordedViewIds != null && recordedViewIds.Any(id => id == refElementViewId))
                        {
                            continue;
                        }
                        childDraftingViews.Add(viewDraft);
                    }
                }

                foreach (ViewDrafting viewDraft in childDraftingViews)
                {
                    if (!viewIds.Contains(viewDraft.Id))
                    {
                        viewIds.Add(viewDraft.Id);
                    }
                }

                if (childDraftingViews.Count > 0)
                {
                    // The same viewIds list is passed as recordedViewIds, so the nested call sees
                    // every id gathered so far, including the children just added.
                    List<ElementId> childViewIds = GetViewIdCollection(fromDocument, childDraftingViews, viewIds);
                    foreach (ElementId childViewId in childViewIds)
                    {
                        if (!viewIds.Contains(childViewId))
                        {
                            viewIds.Add(childViewId);
                        }
                    }
                }

            }
            return viewIds;
        }

        /// <summary>
        /// Returns the ids of the reference callout, elevation and section elements shown in the
        /// view, not the views they point at; GetViewIdCollection resolves those.
        /// </summary>
        private static IEnumerable<ElementId> GetReferenceViewIds(View view)
        {
            List<ElementId> referenceViewIds = view.GetReferenceCallouts().ToList();
            referenceViewIds.AddRange(view.GetReferenceElevations());
            referenceViewIds.AddRange(view.GetReferenceSections());
            return referenceViewIds;
        }

        /// <summary>
        /// Clears the shared map and copies the legends without allowing same-named duplicates.
        /// </summary>
        public static Dictionary<ElementId, ElementId> DuplicateLegends(Document fromDocument, IEnumerable<View> views, Document toDocument, bool ignoreErrors = false)
        {
            _copiedCollection.Clear();
            return DuplicateLegendsImpl(fromDocument, views, toDocument, ignoreErrors);
        }

        private static Dictionary<ElementId, ElementId> DuplicateLegendsImpl(Document fromDocument, IEnumerable<View> views, Document toDocument, bool ignoreErrors = false)
        {
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            if (!views.Any())
            {
                return returnCollection;
            }

            using (TransactionGroup tGroup = new TransactionGroup(toDocument, "AVAIL Duplication of legends across documents"))
            {
                tGroup.Start();
                LOG.Debug($"Starting Transaction Group '{tGroup.GetName()}'");

                //find the matching elements
                //duplicate them along with any elements on it
                foreach (View legend in views)
                {
                    // allowDuplicate is false here, so the name check inside DuplicateLegendImpl
                    // applies.
                    var newElements = DuplicateLegendImpl(fromDocument, legend, toDocument, false, ignoreErrors);
                    if (newElements.Count > 0)
                    {
                        returnCollection.Add(newElements.First().Key, newElements.First().Value);
                    }
                }

                LOG.Debug($"Committing Transaction Group '{tGroup.GetName()}'");
                tGroup.Assimilate();
            }
            return returnCollection;
        }

        /// <summary>
        /// Copies legends inside the caller's open transaction. A legend that throws is logged and
        /// skipped, so the rest still go through.
        /// </summary>
        public static Dictionary<ElementId, ElementId> DuplicateLegendsNoTransaction(Document fromDocument, IEnumerable<View> views, Document toDocument)
        {
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            if (!views.Any())
            {
                return returnCollection;
            }

            foreach (View legend in views)
            {
                try
                {
                    var newElements = DuplicateLegendNoTransaction(fromDocument, legend, toDocument);
                    if (newElements.Count > 0)
                    {
                        returnCollection.Add(newElements.First().Key, newElements.First().Value);
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error(ex);
                }
            }
            return returnCollection;
        }

        /// <summary>
        /// Single-legend entry point. It clears the shared map and runs DuplicateLegendImpl inside
        /// a group that is committed rather than assimilated, so the inner transactions stay as
        /// separate undo steps. Any exception rolls the group back and yields an empty map.
        /// </summary>
        public static Dictionary<ElementId, ElementId> DuplicateLegend(
            Document fromDocument,
            View legend,
            Document toDocument,
            bool allowDuplicate = false,
            bool ignoreErrors = false)
        {
            _copiedCollection.Clear();
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            using (TransactionGroup trgroup = new TransactionGroup(toDocument, "AVAIL Duplicate Legend view"))
            {
                try
                {
                    trgroup.Start();
                    LOG.Debug($"Starting Transaction Group '{trgroup.GetName()}'");
                    //find the matching elements
                    //duplicate them along with any elements on it
                    var newElements = DuplicateLegendImpl(fromDocument, legend, toDocument, allowDuplicate, ignoreErrors);
                    if (newElements.Count > 0)
                    {
                        returnCollection.Add(newElements.First().Key, newElements.First().Value);
                    }
                    LOG.Debug($"Committing Transaction Group '{trgroup.GetName()}'");
                    trgroup.Commit();
                }
                catch (Exception ex)
                {
                    LOG.Error($"Failed to duplicate legend. Transaction Group '{trgroup.GetName()}' rolled back. ERROR - ", ex);
                    trgroup.RollBack();
                }
            }
            return returnCollection;
        }

        public static Dictionary<ElementId, ElementId> DuplicateLegendImpl(
            Document fromDocument,
            View legend,
            Document toDocument,
            bool allowDuplicate = false,
            bool ignoreErrors = false)
        {
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            View match = null;
            if (!allowDuplicate)
            {
                match = toDocument.GetLegend(x => x.Name == legend.Name);
            }
            List<ElementId> detailingElementIds = new List<ElementId>();
            try
            {
                // Only elements with a Category are collected; the list serves only to decide
                // whether the rename below runs.
                foreach (Element detailingElement in fromDocument.GetElements(legend))
                {
                    if (detailingElement.Category != null)
                    {
                        detailingElementIds.Add(detailingElement.Id);
                    }
                }
            }
            catch
            {
            }
            View newView = null;
            if (match == null)
            {
                //copy the view over
                try
                {
                    returnCollection = DuplicateElementsAcrossDocuments(fromDocument, new List<ElementId> { legend.Id }, toDocument, true, ignoreErrors);
                    if (returnCollection.Any())
                    {
                        newView = toDocument.GetElement(returnCollection[legend.Id]) as View;
                    }
                }
                catch
                {
                }
            }
            else if (allowDuplicate)
            {
                using (Transaction trans = new Transaction(toDocument, $"AVAIL Create base legend view '{match.Name}'"))
                {
                    trans.Start();
                    LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                    try
                    {
                        newView = toDocument.GetElement(match.Duplicate(ViewDuplicateOption.WithDetailing)) as View;
                        LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.RollBack();
                    }
                }
            }

            if (detailingElementIds.Count > 0 && newView != null)
            {
                int originalDetailingCount = detailingElementIds.Count();
                using (Transaction t = new Transaction(toDocument, "AVAIL Rename Legend View"))
                {
                    try
                    {
                        t.Start();
                        LOG.Debug($"Starting Transaction '{t.GetName()}'");
                        newView.Name = legend.Name;
                        LOG.Debug($"Committing Transaction '{t.GetName()}'");
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        LOG.Error($"Failed to rename legend view. Transaction '{t.GetName()}' rolled back. ERROR - ", ex);
                        t.RollBack();
                    }
                }
            }
            return returnCollection;
        }


        public static Dictionary<ElementId, ElementId> DuplicateLegendNoTransaction(
            Document fromDocument,
            View legend,
            Document toDocument)
        {
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();

            View match = toDocument.GetLegend(x => x.Name == legend.Name);

            //find the matching elements
            //duplicate them along with any elements on it
            List<ElementId> detailingElementIds = new List<ElementId>();
            try
            {
                foreach (Element detailingElement in fromDocument.GetElements(legend))
                {
                    if (detailingElement.Category != null)
                    {
                        detailingElementIds.Add(detailingElement.Id);
                    }
                }
            }
            catch
            {
            }
            View newView = null;
            if (match == null)
            {
                //copy the view over
                try
                {
                    returnCollection = DuplicateElementsAcrossDocumentsNoTransaction(fromDocument, new List<ElementId> { legend.Id }, toDocument, true);
                    if (returnCollection.Any())
                    {
                        newView = toDocument.GetElement(returnCollection[legend.Id]) as View;
                    }
                }
                catch
                {
                }
            }
            else
            {
                newView = toDocument.GetElement(match.Duplicate(ViewDuplicateOption.WithDetailing)) as View;
            }

            // The new view is renamed to the source legend's name whenever the source has
            // categorised elements; the setter runs in the caller's transaction.
            if (detailingElementIds.Count > 0)
            {
                int originalDetailingCount = detailingElementIds.Count();
                newView.Name = legend.Name;
            }
            return returnCollection;
        }

        /// <summary>
        /// Copies templates one by one, each in its own transaction; a failing template is logged
        /// and skipped. Each template contributes its single pair when the copy succeeded.
        /// </summary>
        public static Dictionary<ElementId, ElementId> DuplicateViewTemplates(Document fromDocument, IEnumerable<View> viewTemplates,
            Document toDocument, bool ignoreErrors = false)
        {
            _copiedCollection.Clear();
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            if (!viewTemplates.Any())
            {
                return returnCollection;
            }
            using (TransactionGroup tGroup = new TransactionGroup(toDocument, "AVAIL Duplication of view templates across documents"))
            {
                tGroup.IsFailureHandlingForcedModal = false;
                tGroup.Start();
                LOG.Debug($"Starting Transaction Group '{tGroup.GetName()}'");
                foreach (View viewTemplate in viewTemplates)
                {
                    try
                    {
                        Dictionary<ElementId, ElementId> outputDict = DuplicateViewTemplate(fromDocument, viewTemplate, toDocument, ignoreErrors);
                        if (outputDict.Any())
                        {
                            returnCollection.Add(outputDict.First().Key, outputDict.First().Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        LOG.Error(ex);
                        continue;
                    }
                }
                LOG.Debug($"Committing Transaction Group '{tGroup.GetName()}'");
                tGroup.Assimilate();
            }
            return returnCollection;
        }

        /// <summary>
        /// Copies one view template in its own transaction and maps its id to the first copied id.
        /// Failure options are chosen after the copy because failures are processed at Commit. With
        /// ignoreErrors all failures are hidden; otherwise modal handling is turned off and
        /// warnings are delayed as mini warnings. An empty copy or an exception rolls back and
        /// returns an empty map.
        /// </summary>
        public static Dictionary<ElementId, ElementId> DuplicateViewTemplate(Document fromDocument, View viewTemplate, Document toDocument, bool ignoreErrors = false)
        {
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            using (Transaction trans = new Transaction(toDocument, $"Copy View Template '{viewTemplate.Name}'"))
            {
                trans.Start();
                LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                options.SetTransactionFinalizer(new TransactionFinalizer());
                try
                {
                    ICollection<ElementId> newElementIds = new Collection<ElementId>();
                    ICollection<ElementId> elementIds = new List<ElementId> { viewTemplate.Id };
                    CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
                    copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                    newElementIds = ElementTransformUtils.CopyElements(fromDocument, elementIds, toDocument, Transform.Identity, copyPasteOptions);
                    if (newElementIds.Count > 0)
                    {
                        Element newElement = toDocument.GetElement(newElementIds.First());
                        returnCollection.Add(viewTemplate.Id, newElement.Id);
                        if (ignoreErrors)
                        {
                            options.SetFailuresPreprocessor(new HideAllFailuresPreprocessor());
                        }
                        else
                        {
                            var currentForcedModalHandling = options.GetForcedModalHandling();
                            options.SetForcedModalHandling(false);
                            options.SetDelayedMiniWarnings(true);
                        }
                        LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                        trans.Commit(options);
                    }
                    else
                    {
                        LOG.Error($"CopyViewTemplates failed to copy elements to project. Element collection is empty. File: '{fromDocument.PathName}', ViewTemplate: '{viewTemplate.Name}', ViewTemplateId: '{viewTemplate.Id}'");
                        trans.RollBack();
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error($"Unable to copy View Template. Transaction '{trans.GetName()}' rolled back - ERROR ", ex);
                    // HasEnded is checked in case the exception came from Commit after the
                    // transaction had already ended.
                    if (!trans.HasEnded())
                    {
                        trans.RollBack();
                    }
                }
            }
            return returnCollection;
        }

        /// <summary>
        /// Copies all schedules in one DuplicateElementsAcrossDocuments transaction inside an
        /// assimilated group and returns the name-based map. There is no ignoreErrors option and no
        /// catch, so a failing copy propagates to the caller. Each schedule first passes through
        /// ViewConvertToElementId, which deletes its monitored link elements in its own document.
        /// </summary>
        public static Dictionary<ElementId, ElementId> DuplicateSchedules(Document fromDocument, IEnumerable<ViewSchedule> schedules, Document toDocument)
        {
            _copiedCollection.Clear();
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            if (!schedules.Any())
            {
                // The shared map was cleared just above, so this returns an empty dictionary.
                return new Dictionary<ElementId, ElementId>(_copiedCollection);
            }

            using (TransactionGroup tGroup = new TransactionGroup(toDocument, "AVAIL Duplication of schedules across documents with detailing"))
            {
                tGroup.Start();
                LOG.Debug($"Starting Transaction Group '{tGroup.GetName()}'");
                List<ElementId> elementIds = schedules.ToList().ConvertAll(ViewConvertToElementId);
                returnCollection = DuplicateElementsAcrossDocuments(fromDocument, elementIds, toDocument, true);
                LOG.Debug($"Committing Transaction Group '{tGroup.GetName()}'");
                tGroup.Assimilate();
            }
            return returnCollection;
        }

        /// <summary>
        /// Copies materials one by one in their own transactions; failures are logged at Debug
        /// level and skipped.
        /// </summary>
        public static Dictionary<ElementId, ElementId> DuplicateMaterials(Document fromDocument, IEnumerable<Material> materials, Document toDocument, bool ignoreErrors = false)
        {
            _copiedCollection.Clear();
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            if (!materials.Any())
            {
                return returnCollection;
            }
            using (TransactionGroup tGroup = new TransactionGroup(toDocument, "AVAIL Duplication of Materials across documents"))
            {
                tGroup.IsFailureHandlingForcedModal = false;
                tGroup.Start();
                LOG.Debug($"Starting Transaction Group '{tGroup.GetName()}'");
                foreach (Material material in materials)
                {
                    try
                    {
                        Dictionary<ElementId, ElementId> outputDict = DuplicateMaterial(fromDocument, material, toDocument, ignoreErrors);
                        if (outputDict.Any())
                        {
                            returnCollection.Add(outputDict.First().Key, outputDict.First().Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        LOG.Debug($"Failed to Duplicate Material '{material.Name}'. ERROR - ", ex);
                    }
                }
                LOG.Debug($"Committing Transaction Group '{tGroup.GetName()}'");
                tGroup.Assimilate();
            }
            return returnCollection;
        }

        public static Dictionary<ElementId, ElementId> DuplicateMaterial(
            Document fromDocument,
            Material material,
            Document toDocument,
            bool ignoreErrors = false)
        {
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            IEnumerable<Material> matchingMaterialsInDoc = toDocument.GetMaterials();
            ICollection<ElementId> elementIds = new List<ElementId> { material.Id };
            Material match = matchingMaterialsInDoc.FirstOrDefault(s => s.Name == material.Name);
            using (Transaction trans = new Transaction(toDocument, "AVAIL Copy Material '" + material.Name + "'"))
            {
                trans.Start();
                LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                options.SetTransactionFinalizer(new TransactionFinalizer());
                CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
                copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                ICollection<ElementId> copiedElementIds = new List<ElementId>();
                try
                {
                    copiedElementIds = ElementTransformUtils.CopyElements(fromDocument, elementIds, toDocument, Transform.Identity, copyPasteOptions);
                    if (copiedElementIds.Count > 0)
                    {
                        Material newElement = toDocument.GetElement(copiedElementIds.First()) as Material;
                        string newElementName = newElement.Name;
                        // Added before the match check, so when a match exists this entry holds
                        // the id of the copy deleted further down.
                        returnCollection.Add(material.Id, newElement.Id);
                        if (match != null)
                        {
                            match.CutBackgroundPatternColor = newElement.CutBackgroundPatternColor;
                            match.CutBackgroundPatternId = newElement.CutBackgroundPatternId;
                            match.CutForegroundPatternColor = newElement.CutForegroundPatternColor;
                            match.CutForegroundPatternId = newElement.CutForegroundPatternId;
                            match.SurfaceBackgroundPatternColor = newElement.SurfaceBackgroundPatternColor;
                            match.SurfaceBackgroundPatternId = newElement.SurfaceBackgroundPatternId;
                            match.SurfaceForegroundPatternColor = newElement.SurfaceForegroundPatternColor;
                            match.SurfaceForegroundPatternId = newElement.SurfaceForegroundPatternId;
                            match.AppearanceAssetId = newElement.AppearanceAssetId;
                            match.Color = newElement.Color;
                            match.MaterialCategory = newElement.MaterialCategory;
                            match.MaterialClass = newElement.MaterialClass;
                            match.Shininess = newElement.Shininess;
                            match.Smoothness = newElement.Smoothness;
                            match.StructuralAssetId = newElement.StructuralAssetId;
                            match.ThermalAssetId = newElement.ThermalAssetId;
                            match.Transparency = newElement.Transparency;
                            match.UseRenderAppearanceForShading = newElement.UseRenderAppearanceForShading;
                            // LookupParameter returns null when no parameter has that name. The
                            // resulting exception reaches the catch, which rolls back the whole
                            // transaction, including the copy.
                            match.LookupParameter("Description").Set(newElement.LookupParameter("Description").AsString());
                            match.LookupParameter("Comments").Set(newElement.LookupParameter("Comments").AsString());
                            match.LookupParameter("Manufacturer").Set(newElement.LookupParameter("Manufacturer").AsString());
                            match.LookupParameter("Model").Set(newElement.LookupParameter("Model").AsString());
                            match.LookupParameter("Cost").Set(newElement.LookupParameter("Cost").AsDouble());
                            match.LookupParameter("URL").Set(newElement.LookupParameter("URL").AsString());
                            match.LookupParameter("Keynote").Set(newElement.LookupParameter("Keynote").AsString());
                            match.LookupParameter("Mark").Set(newElement.LookupParameter("Mark").AsString());
                            toDocument.Delete(newElement.Id);
                        }
                        if (ignoreErrors)
                        {
                            options.SetFailuresPreprocessor(new HideAllFailuresPreprocessor());
                        }
                        else
                        {
                            var currentForcedModalHandling = options.GetForcedModalHandling();
                            options.SetForcedModalHandling(false);
                            options.SetDelayedMiniWarnings(true);
                        }
                        LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                        trans.Commit(options);
                    }
                    else
                    {
                        LOG.Error($"CopyMaterial failed to copy elements to project. Copied element collection is empty. File: '{fromDocument.PathName}', Material: '{material.Name}', MaterialId: '{material.Id}'");
                        trans.RollBack();
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error($"Unable to copy Material. Transaction '{trans.GetName()}' rolled back. - ERROR ", ex);
                    trans.RollBack();
                }
            }
            return returnCollection;
        }

        //duplicate assemblies to the document
        public static Dictionary<ElementId, ElementId> CopyAssemblies(Document fromDocument, IEnumerable<AssemblyInstance> assemblies, Document toDocument,
            bool ignoreErrors = false)
        {
            // Clears the shared map, then copies assemblies one at a time; any that throw are
            // logged and skipped, and each success contributes its single pair.
            _copiedCollection.Clear();
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            if (!assemblies.Any())
            {
                return returnCollection;
            }

            using (TransactionGroup tGroup = new TransactionGroup(toDocument, "AVAIL Duplication of assemblies across documents"))
            {
                tGroup.IsFailureHandlingForcedModal = false;
                tGroup.Start();
                LOG.Debug($"Starting Transaction Group '{tGroup.GetName()}'");
                foreach (AssemblyInstance assembly in assemblies)
                {
                    try
                    {
                        Dictionary<ElementId, ElementId> outputDict = CopyAssembly(fromDocument, assembly, toDocument, ignoreErrors);
                        if (outputDict.Any())
                        {
                            returnCollection.Add(outputDict.First().Key, outputDict.First().Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        LOG.Error(ex);
                        continue;
                    }
                }
                LOG.Debug($"Committing Transaction Group '{tGroup.GetName()}'");
                tGroup.Assimilate();
            }
            return returnCollection;
        }

        public static Dictionary<ElementId, ElementId> CopyAssembly(Document fromDocument, AssemblyInstance assembly, Document toDocument,
            bool ignoreErrors = false)
        {
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            ICollection<ElementId> elementIds = new List<ElementId> { assembly.Id };
            using (Transaction trans2 = new Transaction(fromDocument, $"AVAIL Unique Assembly Name for {assembly.Name}"))
            {
                trans2.Start();
                AssemblyType match = toDocument.GetAssembly(x => x.Name == assembly.Name);
                if (match != null)
                {
                    // PathUtils.Increment builds the replacement from AssemblyTypeName; the
                    // destination receives the copy under the new name.
                    string name = PathUtils.Increment(assembly.AssemblyTypeName);
                    assembly.AssemblyTypeName = name;
                }
                using (Transaction trans = new Transaction(toDocument, $"AVAIL Copy Assemblies {assembly.Name}"))
                {
                    trans.Start();
                    LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                    FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                    options.SetTransactionFinalizer(new TransactionFinalizer());
                    CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
                    copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                    ICollection<ElementId> newElementIds = new List<ElementId>();
                    try
                    {
                        Transform canonicalTransform = assembly.GetTransform();
                        // Example: an origin of (10, 5, 3) becomes (10, 5, -3); X, Y and the basis
                        // vectors stay as they are.
                        canonicalTransform.Origin = new XYZ(canonicalTransform.Origin.X, canonicalTransform.Origin.Y, -canonicalTransform.Origin.Z);
                        newElementIds = ElementTransformUtils.CopyElements(fromDocument, elementIds, toDocument, canonicalTransform, copyPasteOptions);
                        if (newElementIds.Any())
                        {
                            Element newElement = toDocument.GetElement(newElementIds.First());
                            returnCollection.Add(assembly.Id, newElement.Id);
                            if (ignoreErrors)
                            {
                                options.SetFailuresPreprocessor(new HideAllFailuresPreprocessor());
                            }
                            else
                            {
                                var currentForcedModalHandling = options.GetForcedModalHandling();
                                options.SetForcedModalHandling(false);
                                options.SetDelayedMiniWarnings(true);
                            }
                            LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                            trans.Commit(options);
                        }
                        else
                        {
                            LOG.Error($"Failed to copy assembly elements. Copied element collection is empty. File: '{fromDocument.PathName}', Assembly: '{assembly.Name}', AssemblyId: '{assembly.Id}'");
                            trans.RollBack();
                        }
                    }
                    catch (Exception ex)
                    {
                        LOG.Error($"Unable to copy assembly. Transaction '{trans.GetName()}' rolled back. - ERROR ", ex);
                        trans.RollBack();
                    }
                }
                // Runs whatever the outcome of the destination transaction, undoing the rename in
                // fromDocument.
                trans2.RollBack();
            }
            return returnCollection;
        }

        /// <summary>
        /// Copies group types one by one, each with its attached detail group types; a failing type
        /// is logged and skipped.
        /// </summary>
        public static Dictionary<ElementId, ElementId> DuplicateGroups(Document fromDocument, IEnumerable<GroupType> groupTypes, Document toDocument, bool ignoreErrors = false)
        {
            _copiedCollection.Clear();
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            if (!groupTypes.Any())
            {
                return returnCollection;
            }

            using (TransactionGroup tGroup = new TransactionGroup(toDocument, "AVAIL Duplication of groups across documents"))
            {
                tGroup.IsFailureHandlingForcedModal = false;
                tGroup.Start();
                LOG.Debug($"Starting Transaction Group '{tGroup.GetName()}'");
                foreach (GroupType groupType in groupTypes)
                {
                    try
                    {
                        Dictionary<ElementId, ElementId> outputDict = DuplicateGroup(fromDocument, groupType, toDocument, ignoreErrors);
                        if (outputDict.Any())
                        {
                            returnCollection.Add(outputDict.First().Key, outputDict.First().Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        LOG.Error(ex);
                        continue;
                    }
                }
                LOG.Debug($"Committing Transaction Group '{tGroup.GetName()}'");
                tGroup.Assimilate();
            }
            return returnCollection;
        }

        public static Dictionary<ElementId, ElementId> DuplicateGroupNoTransaction(
            Document fromDocument,
            GroupType groupType,
            Document toDocument,
            bool ignoreErrors = false)
        {
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            List<ElementId> elementIds = new List<ElementId> { groupType.Id };

            // Attached detail group types go in the same CopyElements call as the group type.
            ISet<ElementId> subGroupTypeIds = groupType.GetAvailableAttachedDetailGroupTypeIds();
            if (subGroupTypeIds.Count > 0)
            {
                elementIds.AddRange(subGroupTypeIds);
            }
            CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
            copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
            ICollection<ElementId> copiedElementIds = new List<ElementId>();
            try
            {
                copiedElementIds = ElementTransformUtils.CopyElements(fromDocument, elementIds, toDocument, Transform.Identity, copyPasteOptions);
                if (copiedElementIds.Any())
                {
                    Element newElement = toDocument.GetElement(copiedElementIds.First());
                    returnCollection.Add(groupType.Id, newElement.Id);
                }
                else
                {
                    LOG.Error($"Failed to copy group elements. File: '{fromDocument.PathName}', Group: '{groupType.Name}', GroupId: '{groupType.Id}'");
                }
            }
            catch (Exception ex)
            {
                LOG.Error("Unable to copy group - ERROR ", ex);
            }
            return returnCollection;
        }

        /// <summary>
        /// Makes the same copy as DuplicateGroupNoTransaction but in its own transaction, with
        /// failure options applied at Commit as in DuplicateViewTemplate. An empty copy or an
        /// exception rolls back.
        /// </summary>
        public static Dictionary<ElementId, ElementId> DuplicateGroup(
            Document fromDocument,
            GroupType groupType,
            Document toDocument,
            bool ignoreErrors = false)
        {
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            List<ElementId> elementIds = new List<ElementId> { groupType.Id };

            ISet<ElementId> subGroupTypeIds = groupType.GetAvailableAttachedDetailGroupTypeIds();
            if (subGroupTypeIds.Count > 0)
            {
                elementIds.AddRange(subGroupTypeIds);
            }

            using (Transaction trans = new Transaction(toDocument, "AVAIL Copy Group " + groupType.Name))
            {
                trans.Start();
                LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                options.SetTransactionFinalizer(new TransactionFinalizer());

                CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
                copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                ICollection<ElementId> copiedElementIds = new List<ElementId>();
                try
                {
                    copiedElementIds = ElementTransformUtils.CopyElements(fromDocument, elementIds, toDocument, Transform.Identity, copyPasteOptions);
                    if (copiedElementIds.Any())
                    {
                        Element newElement = toDocument.GetElement(copiedElementIds.First());
                        returnCollection.Add(groupType.Id, newElement.Id);
                        if (ignoreErrors)
                        {
                            options.SetFailuresPreprocessor(new HideAllFailuresPreprocessor());
                        }
                        else
                        {
                            var currentForcedModalHandling = options.GetForcedModalHandling();
                            options.SetForcedModalHandling(false);
                            options.SetDelayedMiniWarnings(true);
                        }
                        LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                        trans.Commit(options);
                    }
                    else
                    {
                        LOG.Error($"Failed to copy group elements. Copied element collection is empty. File: '{fromDocument.PathName}', Group: '{groupType.Name}', GroupId: '{groupType.Id}'");
                        trans.RollBack();
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error($"Unable to copy group. Transaction '{trans.GetName()}' rolled back. - ERROR ", ex);
                    trans.RollBack();
                }
            }
            return returnCollection;
        }

        private static Dictionary<ElementId, ElementId> DuplicateElementsAcrossDocumentsNoTransaction(
            Document fromDocument,
            ICollection<ElementId> elementIds,
            Document toDocument,
            bool findMatchingElements = true)
        {
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            ICollection<ElementId> copiedElementIds = new List<ElementId>();
            List<ElementId> ids = new List<ElementId>();
            List<ElementId> copiedIds = new List<ElementId>();
            foreach (ElementId elementId in elementIds)
            {
                // Example: given [A, B] with A → A' already recorded, only B is copied, and A' is
                // appended to the copied ids so BuildCopyElementIdsMap can still pair A by name.
                if (_copiedCollection.ContainsKey(elementId))
                {
                    copiedIds.Add(_copiedCollection[elementId]);
                    continue;
                }
                ids.Add(elementId);
            }

            CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
            copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
            // CopyElements is not called with an empty list; if every id was already recorded, the
            // copied set holds only the reused ids.
            if (ids.Count > 0)
            {
                copiedElementIds = ElementTransformUtils.CopyElements(fromDocument, ids, toDocument, Transform.Identity, copyPasteOptions);
            }
            foreach (ElementId elementId in copiedIds)
            {
                copiedElementIds.Add(elementId);
            }

            if (findMatchingElements)
            {
                // All requested ids are passed, including reused ones, so reused elements appear
                // in the result as well.
                returnCollection = BuildCopyElementIdsMap(fromDocument, elementIds, toDocument, copiedElementIds);
            }

            return returnCollection;
        }

        /// <summary>
        /// Splits ids into reused and new ones as the variant above does, but the copy runs in its
        /// own transaction with a finalizer and preprocessors. A CopyElements exception leaves the
        /// using block without Commit.
        /// </summary>
        public static Dictionary<ElementId, ElementId> DuplicateElementsAcrossDocuments(
            Document fromDocument,
            ICollection<ElementId> elementIds,
            Document toDocument,
            bool findMatchingElements = true,
            bool ignoreErrors = false)
        {
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();
            ICollection<ElementId> copiedElementIds = new List<ElementId>();
            List<ElementId> ids = new List<ElementId>();
            List<ElementId> copiedIds = new List<ElementId>();
            foreach (ElementId elementId in elementIds)
            {
                if (_copiedCollection.ContainsKey(elementId))
                {
                    copiedIds.Add(_copiedCollection[elementId]);
                    continue;
                }
                ids.Add(elementId);
            }
            using (Transaction trans2 = new Transaction(toDocument, "AVAIL Duplicate elements"))
            {
                trans2.Start();
                LOG.Debug($"Starting Transaction '{trans2.GetName()}'");
                FailureHandlingOptions options = trans2.GetFailureHandlingOptions();
                options.SetTransactionFinalizer(new TransactionFinalizer());
                CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
                copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                if (ids.Count > 0)
                {
                    copiedElementIds = ElementTransformUtils.CopyElements(fromDocument, ids, toDocument, Transform.Identity, copyPasteOptions);
                }
                foreach (ElementId elementId in copiedIds)
                {
                    copiedElementIds.Add(elementId);
                }
                // Set after the copy because failures are processed at Commit; with ignoreErrors
                // the next call replaces this preprocessor.
                options.SetFailuresPreprocessor(new HidePasteDuplicateTypesPreprocessor());
                if (ignoreErrors)
                {
                    options.SetFailuresPreprocessor(new HideAllFailuresPreprocessor());
                }
                LOG.Debug($"Committing Transaction '{trans2.GetName()}'");
                trans2.Commit(options);
            }

            if (findMatchingElements)
            {
                returnCollection = BuildCopyElementIdsMap(fromDocument, elementIds, toDocument, copiedElementIds);
            }

            return returnCollection;
        }

        /// <summary>
        /// Copies elementIds from fromView into toView with an identity transform, inside the
        /// caller's transaction, and pairs them by name when findMatchingElements is true.
        /// </summary>
        private static Dictionary<ElementId, ElementId> DuplicateElementsAcrossViews(
            View fromView,
            ICollection<ElementId> elementIds,
            View toView,
            bool findMatchingElements = true)
        {
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();

            CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
            copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
            ICollection<ElementId> copyElementIds = ElementTransformUtils.CopyElements(fromView, elementIds, toView, Transform.Identity, copyPasteOptions);

            if (findMatchingElements)
            {
                returnCollection = BuildCopyElementIdsMap(fromView.Document, elementIds, toView.Document, copyElementIds);
            }

            return returnCollection;
        }

        /// <summary>
        /// Pairs source ids with copied ids by element name. On each side, missing or unnamed
        /// elements are skipped and the first id seen for a name is kept. A source name is matched
        /// exactly first, otherwise to the first copied name that starts with it. Sources without a
        /// match get no entry, and two source names can pair with the same copy.
        /// </summary>
        private static Dictionary<ElementId, ElementId> BuildCopyElementIdsMap(
            Document fromDocument,
            ICollection<ElementId> elementIds,
            Document toDocument,
            ICollection<ElementId> copiedIds)
        {
            Dictionary<ElementId, ElementId> returnCollection = new Dictionary<ElementId, ElementId>();

            Dictionary<string, ElementId> existingElementIdMap = new Dictionary<string, ElementId>();

            foreach (ElementId id in elementIds)
            {
                Element element = fromDocument.GetElement(id);
                if (element == null) continue;
                string name = element.Name;
                if (string.IsNullOrEmpty(name)) continue;
                if (!existingElementIdMap.ContainsKey(name))
                {
                    existingElementIdMap.Add(name, id);
                }
            }

            Dictionary<string, ElementId> newElementIdMap = new Dictionary<string, ElementId>();
            foreach (ElementId id in copiedIds)
            {
                Element element = toDocument.GetElement(id);
                if (element == null) continue;
                string name = element.Name;
                if (string.IsNullOrEmpty(name)) continue;
                if (!newElementIdMap.ContainsKey(name))
                {
                    newElementIdMap.Add(name, id);
                }
            }

            foreach (string elementName in existingElementIdMap.Keys)
            {
                if (newElementIdMap.TryGetValue(elementName, out ElementId newId))
                {
                    returnCollection.Add(existingElementIdMap[elementName], newId);
                    continue;
                }
                // Example: source 'Plan A' with copies named 'Plan A2' and 'Plan B' pairs with
                // 'Plan A2'. A copy named 'Plan AB' would also qualify, so the first qualifying
                // name in dictionary order wins.
                foreach (string newElementName in newElementIdMap.Keys)
                {
                    if (newElementName.StartsWith(elementName))
                    {
                        returnCollection.Add(existingElementIdMap[elementName], newElementIdMap[newElementName]);
                        break;
                    }
                }
            }
            return returnCollection;
        }

        /// <summary>
        /// Copies the detailing of each view pair in viewMap inside the caller's transaction and
        /// returns the number of copied elements. Elements belonging to groups are left out because
        /// they travel with their group instance. Reference callouts, elevations and sections are
        /// also left out. The rest is copied view to view, then detail group types are repaired,
        /// graphic overrides are reapplied by position, and reference views are recreated pointing
        /// at the copied views.
        /// </summary>
        private static int DuplicateDetailingAcrossViewsNoTransaction(
            Document fromDocument,
            Document toDocument,
            Dictionary<ElementId, ElementId> viewMap)
        {
            int elementCount = 0;

            CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
            copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
            foreach (KeyValuePair<ElementId, ElementId> map in viewMap)
            {
                View fromView = fromDocument.GetElement(map.Key) as View;
                View toView = toDocument.GetElement(map.Value) as View;

                IEnumerable<Element> fromElements = fromView.Document.GetElements(fromView);

                ICollection<ElementId> transferrableElementIds = new Collection<ElementId>();
                List<ElementId> groupedElementIds = new List<ElementId>();
                foreach (Element element in fromElements)
                {
                    if (element is Group groupInstance)
                    {
                        // GetDependentElements with a null filter lists everything that depends on
                        // the group. The group's own id is dropped, so only its members are
                        // excluded from the copy.
                        IList<ElementId> elementIds = groupInstance.GetDependentElements(null);
                        groupedElementIds.AddRange(elementIds.Where(x => x != element.Id).ToList());
                    }
                }

                foreach (Element element in fromElements)
                {
                    if (!groupedElementIds.Contains(element.Id))
                    {
                        transferrableElementIds.Add(element.Id);
                    }
                }

                Dictionary<ElementId, ElementId> matchedViewIds = new Dictionary<ElementId, ElementId>();
                if (transferrableElementIds.Any())
                {
                    Dictionary<ElementId, string> referenceViewIds = ViewExtensions.GetReferenceViewIds(fromView);
                    foreach (ElementId refViewId in referenceViewIds.Keys)
                    {
                        ElementId viewId = Autodesk.Revit.DB.ReferenceableViewUtils.GetReferencedViewId(fromView.Document, refViewId);
                        // A reference element found among the transferable ids is taken out of the
                        // copy set and remembered with its target view. A reference not in that
                        // set stays only in referenceViewIds and later fails the matchedViewIds
                        // lookup, which the per-reference catch logs.
                        if (transferrableElementIds.Contains(refViewId))
                        {
                            matchedViewIds.Add(refViewId, viewId);
                            transferrableElementIds.Remove(refViewId);
                        }
                    }

                    // Overrides are read from fromView before the copy, only for elements still in
                    // the copy set.
                    ICollection<ElementId> elementsWithOverrides = ElementsWithOverrides(fromView, transferrableElementIds);
                    Dictionary<ElementId, ElementId> detailGroupHostMap = new Dictionary<ElementId, ElementId>();
                    ICollection<ElementId> copiedElementIds = ElementTransformUtils.CopyElements(fromView, transferrableElementIds, toView, Transform.Identity, copyPasteOptions);
                    BuildCopyElementIdsMap(fromDocument, transferrableElementIds, toDocument, copiedElementIds);
                    elementCount += copiedElementIds.Count;

                    // Runs after the copy so pasted groups whose type name only starts with a
                    // source type's name can be switched to the existing type of that exact name.
                    RepairDetailGroups(fromView, toView);

                    // Pairs source and copy by list position, and only when both counts match.
                    // Example: 3 sources and 3 copies give 3 pairs; 3 sources and 2 copies give an
                    // empty map, and overrides are then skipped.
                    detailGroupHostMap = MapSourceToDestinationIds(fromView.Document, toView.Document, transferrableElementIds.ToList(), copiedElementIds.ToList());

                    if (elementsWithOverrides.Count > 0 && detailGroupHostMap.Count > 0)
                    {
                        ICollection<Element> overridePatterns = toView.Document.GetPatterns();
                        foreach (ElementId elementId in elementsWithOverrides)
                        {
                            try
                            {
                                OverrideGraphicSettings ogs = fromView.GetElementOverrides(elementId);
                                if (ogs != null)
                                {
                                    // A source id without a pair leaves copiedId null and is
                                    // skipped; any failure while applying an override is
                                    // swallowed.
                                    detailGroupHostMap.TryGetValue(elementId, out ElementId copiedId);
                                    if (copiedId != null)
                                    {
                                        GraphicOverrideHelper.UpdatePatternElements(fromView.Document, overridePatterns, ogs);
                                        toView.SetElementOverrides(copiedId, ogs);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    if (referenceViewIds.Any())
                    {
                        foreach (KeyValuePair<ElementId, string> refViewId in referenceViewIds)
                        {
                            try
                            {
                                // Throws when the reference was not moved into matchedViewIds or
                                // its target view has no copy in viewMap; the catch logs it and
                                // moves on to the next reference.
                                ElementId oldViewId = matchedViewIds[refViewId.Key];
                                ElementId newViewId = viewMap[oldViewId];
                                Tuple<XYZ, XYZ> lineSegment = fromView.Document.GetElement(refViewId.Key).GetSectionLine(fromView);
                                if (refViewId.Value == "Section")
                                {
                                    ViewSection.CreateReferenceSection(toView.Document, toView.Id, newViewId, lineSegment.Item1, lineSegment.Item2);
                                }
                                else if (refViewId.Value == "Callout" || refViewId.Value == "Elevation")
                                {
                                    // Elevation references are recreated with
                                    // CreateReferenceCallout too; any other kind string creates
                                    // nothing.
                                    ViewSection.CreateReferenceCallout(toView.Document, toView.Id, newViewId, lineSegment.Item1, lineSegment.Item2);
                                }
                            }
                            catch (Exception ex)
                            {
                                LOG.Error($"Failed to duplicate referenced view for Drafting View '{toView.Name}' - ERROR ", ex);
                            }
                        }
                    }
                }
            }

            return elementCount;
        }

        /// <summary>
        /// Transaction-owning counterpart for one view pair, with the same filtering, copy, group
        /// repair and positional mapping. Here the copy runs in its own group and transaction with
        /// preprocessors that receive the attempt number, and a failed or rolled-back commit
        /// retries, up to four attempts. Overrides and reference views are then applied in separate
        /// transactions. Returns the number of copied elements, or 0 when nothing was transferable
        /// or the last attempt failed.
        /// </summary>
        private static int DuplicateDetailingAcrossViews(
            View fromView,
            View toView,
            Dictionary<ElementId, ElementId> viewMap,
            bool ignoreErrors = false,
            int attemptCount = 1)
        {
            IEnumerable<Element> fromElements = fromView.Document.GetElements(fromView);

            ICollection<ElementId> transferrableElementIds = new Collection<ElementId>();
            List<ElementId> groupedElementIds = new List<ElementId>();
            foreach (Element element in fromElements)
            {
                if (element is Group groupInstance)
                {
                    IList<ElementId> elementIds = groupInstance.GetDependentElements(null);
                    groupedElementIds.AddRange(elementIds.Where(x => x != element.Id).ToList());
                }
            }

            foreach (Element element in fromElements)
            {
                if (!groupedElementIds.Contains(element.Id))
                {
                    transferrableElementIds.Add(element.Id);
                }
            }

            int elementCount = 0;
            Dictionary<ElementId, ElementId> matchedViewIds = new Dictionary<ElementId, ElementId>();
            // Nothing to copy also means no reference views are recreated for this view, since
            // those steps come after this return.
            if (!transferrableElementIds.Any())
            {
                return elementCount;
            }

            Dictionary<ElementId, string> referenceViewIds = ViewExtensions.GetReferenceViewIds(fromView);
            foreach (ElementId refViewId in referenceViewIds.Keys)
            {
                ElementId viewId = Autodesk.Revit.DB.ReferenceableViewUtils.GetReferencedViewId(fromView.Document, refViewId);
                if (transferrableElementIds.Contains(refViewId))
                {
                    matchedViewIds.Add(refViewId, viewId);
                    transferrableElementIds.Remove(refViewId);
                }
            }

            ICollection<ElementId> elementsWithOverrides = ElementsWithOverrides(fromView, transferrableElementIds);
            Dictionary<ElementId, ElementId> detailGroupHostMap = new Dictionary<ElementId, ElementId>();
            bool retry = false;
            CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
            copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
            using (TransactionGroup tGroup = new TransactionGroup(toView.Document, "AVAIL Duplicate View detailing"))
            {
                tGroup.Start();
                LOG.Debug($"Starting Transaction Group '{tGroup.GetName()}'");
                try
                {
                    using (Transaction trans = new Transaction(toView.Document, $"AVAIL Duplicate View detailing '{toView.Name}'"))
                    {
                        trans.Start();
                        LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                        FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                        options.SetTransactionFinalizer(new TransactionFinalizer());
                        options.SetFailuresPreprocessor(new DraftingViewHidePasteDuplicateTypesPreprocessor(attemptCount));
                        options.SetClearAfterRollback(true);
                        if (ignoreErrors)
                        {
                            options.SetFailuresPreprocessor(new DraftingViewHideAllFailuresPreprocessor(attemptCount));
                        }
                        ICollection<ElementId> copiedElementIds = ElementTransformUtils.CopyElements(fromView, transferrableElementIds, toView, Transform.Identity, copyPasteOptions);
                        elementCount = copiedElementIds.Count;
                        RepairDetailGroups(fromView, toView);
                        detailGroupHostMap = MapSourceToDestinationIds(fromView.Document, toView.Document, transferrableElementIds.ToList(), copiedElementIds.ToList());
                        LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                        trans.Commit(options);
                        LOG.Info($"Transaction '{trans.GetName()}' - HasEnded: '{trans.HasEnded()}' Status: '{trans.GetStatus()}' attempt #{attemptCount}");
                        // GetStatus after Commit shows whether failure processing rolled the
                        // transaction back; that case is turned into an exception so it is
                        // retried.
                        if (trans.GetStatus() == TransactionStatus.RolledBack)
                        {
                            throw new Exception($"Transaction '{trans.GetName()}' was rolled back.");
                        }
                    }
                    tGroup.Commit();
                }
                catch (Exception ex)
                {
                    LOG.Error($"Failure occurred while duplicating Drafting Views on attempt #{attemptCount}. - ERROR ", ex);
                    retry = attemptCount <= 3;
                    elementCount = 0;
                    tGroup.RollBack();
                }
            }

            if (retry)
            {
                attemptCount++;
                LOG.Debug($"Retrying duplication of View Detailing for '{toView.Name}' - attempt #{attemptCount}");
                // The recursive attempt recreates the reference views itself; clearing the list
                // here makes this frame skip that step, so they are not created twice.
                referenceViewIds.Clear();
                elementCount = DuplicateDetailingAcrossViews(fromView, toView, viewMap, ignoreErrors, attemptCount);
            }

            // Overrides go in a transaction of their own after the group commits, and each
            // element's failure is swallowed.
            if (elementsWithOverrides.Count > 0 && detailGroupHostMap.Count > 0)
            {
                ICollection<Element> overridePatterns = toView.Document.GetPatterns();
                using (Transaction trans = new Transaction(toView.Document, "AVAIL Duplicating graphic overrides"))
                {
                    trans.Start();
                    foreach (ElementId elementId in elementsWithOverrides)
                    {
                        try
                        {
                            OverrideGraphicSettings ogs = fromView.GetElementOverrides(elementId);
                            if (ogs != null)
                            {
                                detailGroupHostMap.TryGetValue(elementId, out ElementId copiedId);
                                if (copiedId != null)
                                {
                                    GraphicOverrideHelper.UpdatePatternElements(fromView.Document, overridePatterns, ogs);
                                    toView.SetElementOverrides(copiedId, ogs);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    trans.Commit();
                }
            }

            if (!referenceViewIds.Any())
            {
                return elementCount;
            }
            // Each reference view is created in its own transaction, so one failure is rolled back
            // and logged without affecting the others.
            foreach (KeyValuePair<ElementId, string> refViewId in referenceViewIds)
            {
                using (Transaction trans = new Transaction(toView.Document, "AVAIL Duplicate callout"))
                {
                    trans.Start();
                    LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                    FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                    options.SetTransactionFinalizer(new TransactionFinalizer());
                    try
                    {
                        ElementId oldViewId = matchedViewIds[refViewId.Key];
                        ElementId newViewId = viewMap[oldViewId];
                        Tuple<XYZ, XYZ> lineSegment = fromView.Document.GetElement(refViewId.Key).GetSectionLine(fromView);
                        if (refViewId.Value == "Section")
                        {
                            ViewSection.CreateReferenceSection(toView.Document, toView.Id, newViewId, lineSegment.Item1, lineSegment.Item2);
                        }
                        else if (refViewId.Value == "Callout" || refViewId.Value == "Elevation")
                        {
                            ViewSection.CreateReferenceCallout(toView.Document, toView.Id, newViewId, lineSegment.Item1, lineSegment.Item2);
                        }
                        options.SetFailuresPreprocessor(new HidePasteDuplicateTypesPreprocessor());
                        LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                        trans.Commit(options);
                    }
                    catch (Exception ex)
                    {
                        LOG.Error($"Failed to duplicate referenced view for Drafting View '{toView.Name}' - ERROR ", ex);
                        trans.RollBack();
                    }
                }
            }

            return elementCount;
        }

        private static void RepairDetailGroups(View fromView, View toView)
        {
            ICollection<Group> elements = toView.Document.GetElementsOfType<Group>(toView);
            if (elements.Any())
            {
                // Ordered by name, so among several prefix matches the alphabetically first source
                // wins. Example: for source types 'Det' and 'Det A' and a pasted 'Det A2', both
                // are prefixes, and 'Det' sorts first and is chosen.
                ICollection<Group> fromElements = fromView.Document.GetElementsOfType<Group>(fromView).OrderBy(x => x.Name).ToList();
                HashSet<ElementId> deleteGroupTypeIds = new HashSet<ElementId>();
                IEnumerable<GroupType> existingDetailGroupTypes = toView.Document.GetDetailGroups();
                foreach (Group toGroupInstance in elements)
                {
                    Group fromGroupInstance = fromElements.FirstOrDefault(x => x.GroupType.Name == toGroupInstance.GroupType.Name);
                    if (fromGroupInstance == null)
                    {
                        fromGroupInstance = fromElements.FirstOrDefault(x => toGroupInstance.GroupType.Name.StartsWith(x.GroupType.Name));
                        if (fromGroupInstance == null)
                        {
                            continue;
                        }
                        GroupType existingMatch = existingDetailGroupTypes.FirstOrDefault(x => x.Name == fromGroupInstance.GroupType.Name);
                        if (existingMatch == null)
                        {
                            continue;
                        }
                        deleteGroupTypeIds.Add(toGroupInstance.GroupType.Id);
                        toGroupInstance.ChangeTypeId(existingMatch.Id);
                    }
                }
                foreach (ElementId badGroupTypeId in deleteGroupTypeIds)
                {
                    // A queued type that still has groups using it is kept.
                    if (toView.Document.FindGroupsByGroupTypeId(badGroupTypeId).Any())
                    {
                        continue;
                    }
                    toView.Document.Delete(badGroupTypeId);
                }
            }
        }

        private static void DuplicateSheetGuides(Document fromDocument, ViewSheet fromSheet, Document toDocument, ViewSheet toSheet)
        {
            Parameter guideParameter = fromSheet.get_Parameter(BuiltInParameter.SHEET_GUIDE_FILENAME);
            // A sheet without a guide gives an id that resolves to no element, and nothing further
            // happens.
            Element fromSheetGuide = fromDocument.GetElement(guideParameter.AsElementId());
            if (fromSheetGuide != null)
            {
                // The copy is made only when FindGuide does not find the name; the assignment
                // step below depends on it being found afterwards.
                if (!toDocument.FindGuide(fromSheetGuide.Name, out Element existingSheetGuide))
                {
                    CopyPasteOptions copyPasteOptions = new CopyPasteOptions();
                    copyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                    using (Transaction trans = new Transaction(toDocument, $"AVAIL Copy Sheet Guide '{fromSheetGuide.Name}'"))
                    {
                        trans.Start();
                        LOG.Debug($"Starting Transaction '{trans.GetName()}'");
                        try
                        {
                            ElementTransformUtils.CopyElements(fromDocument, new List<ElementId> { fromSheetGuide.Id }, toDocument, Transform.Identity, copyPasteOptions);
                            LOG.Debug($"Committing Transaction '{trans.GetName()}'");
                            trans.Commit();
                        }
                        catch (Exception ex)
                        {
                            LOG.Error($"Failed to copy guide with sheet '{fromSheet.Name}'. Transaction '{trans.GetName()}' rolled back. ERROR - ", ex);
                            trans.RollBack();
                        }
                    }
                }
                if (toDocument.FindGuide(fromSheetGuide.Name, out Element newSheetGuide))
                {
                    using (Transaction trans2 = new Transaction(toDocument, "AVAIL Set Sheet Guide"))
                    {
                        trans2.Start();
                        LOG.Debug($"Starting Transaction '{trans2.GetName()}'");
                        try
                        {
                            toSheet.get_Parameter(BuiltInParameter.SHEET_GUIDE_FILENAME).Set(newSheetGuide.Id);
                            LOG.Debug($"Committing Transaction '{trans2.GetName()}'");
                            trans2.Commit();
                        }
                        catch (Exception ex)
                        {
                            LOG.Error($"Failed to set sheet guide '{fromSheetGuide.Name}'. Transaction '{trans2.GetName()}' rolled back. ERROR - ", ex);
                            trans2.RollBack();
                        }
                    }
                }
                else
                {
                    // Reached when, even after the copy step, FindGuide finds no guide with the
                    // source guide's name.
                    LOG.Error($"Error copying and setting sheet guide '{fromSheetGuide.Name}' for sheet '{fromSheet.Name}'. No sheet guide in destination document.");
                }
            }
        }


        /// <summary>
        /// Deletes the monitored link elements of the view and returns its id
        /// </summary>
        private static ElementId ViewConvertToElementId(View view)
        {
            // Runs and commits on the view's own document, so unlike the rolled-back edits in
            // DuplicateSheets and CopyAssembly, this deletion stays. Starting the transaction
            // requires that no other transaction is open on that document.
            IList<ElementId> elementsReferenced = view.GetMonitoredLinkElementIds();
            if (elementsReferenced.Any())
            {
                using (Transaction t = new Transaction(view.Document, "AVAIL Removing Links"))
                {
                    t.Start();
                    LOG.Debug($"Starting Transaction '{t.GetName()}'");
                    view.Document.Delete(elementsReferenced);
                    LOG.Debug($"Commiting Transaction '{t.GetName()}'");
                    t.Commit();
                }
            }
            return view.Id;
        }

        /// <summary>
        /// Pairs fromList[i] with toList[i] when both lists have the same length, and returns an
        /// empty map otherwise. Example: [a, b] and [x, y] give a→x and b→y.
        /// </summary>
        private static Dictionary<ElementId, ElementId> MapSourceToDestinationIds(
            Document fromDocument,
            Document toDocument,
            IList<ElementId> fromList,
            IList<ElementId> toList)
        {
            if (fromList.Count == toList.Count)
            {
                return fromList.Zip(toList, (key, value) => new { key, value })
                               .ToDictionary(x => x.key, x => x.value);
            }
            return new Dictionary<ElementId, ElementId>();
        }

        /// <summary>
        /// Keeps the ids whose per-view override settings in view report graphic overrides, in the
        /// order of elementIds.
        /// </summary>
        private static ICollection<ElementId> ElementsWithOverrides(View view, ICollection<ElementId> elementIds)
        {
            ICollection<ElementId> elementsWithOverrides = new List<ElementId>();
            foreach (ElementId elementId in elementIds)
            {
                if (view.GetElementOverrides(elementId).HasGraphicOverrides())
                {
                    elementsWithOverrides.Add(elementId);
                }
            }
            return elementsWithOverrides;
        }
    }
}
