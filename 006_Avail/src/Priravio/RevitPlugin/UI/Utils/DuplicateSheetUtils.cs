/*
 * Copies a Revit sheet, and the views placed on it, from one document into another. CopySheet runs
 * everything inside one transaction group. CopyView finds or creates the target sheet and copies
 * its own elements, CopySheetViewports then finds or copies each placed view and places it, and
 * CopySheetGuides brings over the sheet guide. Existing sheets and views are matched by view type
 * and name, and sheets also by number, so a repeated import reuses them instead of creating
 * duplicates. Each step runs its own transaction and most steps log and swallow their errors, so a
 * partial copy can still be committed.
 */
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;

using Autodesk.Revit.DB;

using Common.Logging;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Avail.RevitPlugin.UI.Utils
{
    /// <summary>
    /// Stateless helpers: every member is static and the only shared field is the logger.
    /// </summary>
    public class DuplicateSheetUtils
    {
        /// <summary>
        /// Shared logger for every method here; most caught errors are written to it instead of
        /// propagating.
        /// </summary>
        static readonly ILog LOG = LogManager.GetLogger("Priravio.RevitPlugin.UI");

        /// <summary>
        /// Returns the target sheet, either an existing match or a newly created one, or null when
        /// creation fails or an exception escapes to the catch below. For a placeholder target
        /// sheet only the sheet itself is handled; viewports and guide are skipped.
        /// </summary>
        public static ViewSheet CopySheet(Document fromDocument, ViewSheet fromSheet, Document toDocument)
        {
            LOG.Debug("Copying sheet " + fromSheet.Name + " to document " + toDocument.Title);
            // Reset to null on the exception path, so callers never get an element from a
            // rolled-back group.
            ViewSheet newSheet = null;
            // Create a new TransactionGroup
            using (TransactionGroup tg = new TransactionGroup(toDocument, "PRIRAVIO Import Sheet"))
            {
                // Start the TransactionGroup
                tg.Start();
                // The inner transactions commit one by one; rolling back the group in the catch
                // undoes all of them, while committing the group keeps them.
                try
                {
                    // CopyView returns the existing sheet when one with the same name and number
                    // is already in the target, so viewports and guide are then merged into that
                    // sheet.
                    newSheet = (ViewSheet)CopyView(fromDocument, fromSheet, toDocument);
                    if (newSheet != null)
                    {
                        // This checks the target sheet, so a reused match keeps its own
                        // placeholder state.
                        if (!newSheet.IsPlaceholder)
                        {
                            CopySheetViewports(fromDocument, fromSheet, toDocument, newSheet);
                            CopySheetGuides(fromDocument, fromSheet, toDocument, newSheet);
                        }
                    }
                    else
                    {
                        LOG.Error("Failed copying sheet: " + fromSheet.Name);
                    }
                    // The group is committed even when the sheet came back null, which is only
                    // logged.
                    tg.Commit();
                }
                catch (Exception e)
                {
                    LOG.Error(e);
                    tg.RollBack();
                    newSheet = null;
                }
            }

            return newSheet;
        }

        /// <summary>
        /// For views, when titleOnSheet is true and the parameter held in titleParam has a
        /// non-empty value, returns that value; otherwise returns element.Name. For example, a view
        /// named X whose parameter is empty gives X.
        /// </summary>
        public static string GetName(Element element, bool titleOnSheet = false)
        {
            // CopyViewProperties casts the same number, so it writes the parameter read here.
            BuiltInParameter titleParam = (BuiltInParameter)(-1005114);
            if (element is View)
            {
                string viewTitle = null;
                // Every call in this file uses the default false, so views also fall through to
                // element.Name for matching and lookups.
                if (titleOnSheet)
                {
                    viewTitle = element.get_Parameter(titleParam).AsString();
                }
                if (!string.IsNullOrEmpty(viewTitle))
                {
                    return viewTitle;
                }
            }
            return element.Name;
        }

        /// <summary>
        /// Renaming must run inside an open transaction; the callers here do this within their
        /// create transactions.
        /// </summary>
        public static void SetName(Element element, string newName)
        {
            element.Name = newName;
        }

        /// <summary>
        /// CopyView uses this to pick the view family type for new drafting views.
        /// </summary>
        public static ElementId GetDefaultType(Document document, ElementTypeGroup typeGroup)
        {
            return document.GetDefaultElementTypeId(typeGroup);
        }

        /// <summary>
        /// Returns the first view in the target whose view type and name equal the source's, or
        /// null. A sheet candidate must also have the same sheet number, otherwise the search
        /// continues: source sheet A101 "Plans" will not match target sheet A102 "Plans".
        /// </summary>
        public static View FindMatchingView(Document toDocument, View fromView)
        {
            foreach (View view in toDocument.GetViews(v =>
                v.ViewType == fromView.ViewType &&
                DuplicateSheetUtils.GetName(v) == GetName(fromView)))
            {
                if (fromView is ViewSheet fromSheet)
                {
                    if (view is ViewSheet toSheet)
                    {
                        if (fromSheet.SheetNumber != toSheet.SheetNumber)
                        {
                            continue;
                        }
                        return view;
                    }
                }
                // Non-sheet views match on type and name alone.
                return view;
            }
            return null;
        }

        /// <summary>
        /// CopyView duplicates this view as the template for new legends; null when the document
        /// has none.
        /// </summary>
        public static View FindFirstLegend(Document document)
        {
            return document.GetLegends().FirstOrDefault();
        }

        /// <summary>
        /// The name comparison ignores case, so "Grid A" matches "GRID a".
        /// </summary>
        public static Element FindGuide(Document document, string guideName)
        {
            return document.GetSheetGuide(x => x.Name.ToLowerInvariant() == guideName.ToLowerInvariant());
        }

        /// <summary>
        /// Collects the ids of the elements GetElements returns for the view, minus viewports,
        /// elements whose name contains "ExtentElem", elements whose category name contains "guide"
        /// in any case, and elements whose category name is exactly "views" ignoring case. Elements
        /// with no category pass both category checks. The result feeds both deletion and copying.
        /// </summary>
        public static List<ElementId> GetViewContents(Document document, View view)
        {
            var viewElements = new List<ElementId>();
            foreach (Element element in document.GetElements(view))
            {
                // Viewports are left to CopySheetViewports, which recreates them together with
                // their views.
                if (!(element is Viewport) && !GetName(element).Contains("ExtentElem"))
                {
                    // Guide elements are left out here; CopySheetGuides sets the sheet guide
                    // through the sheet's parameter.
                    if (element.Category == null || !element.Category.Name.ToString().ToLowerInvariant().Contains("guide"))
                    {
                        if (element.Category == null || !("views" == element.Category.Name.ToLowerInvariant()))
                        {
                            viewElements.Add(element.Id);
                        }
                    }
                }
            }
            return viewElements;
        }

        /// <summary>
        /// Deletes the ids from GetViewContents in one transaction, skipping any delete that throws
        /// so the rest still go. Returns true in every case.
        /// </summary>
        public static bool ClearViewContents(Document document, View view)
        {
            // get view contents
            var viewElements = GetViewContents(document, view);
            using (Transaction trans = new Transaction(document, "PRIRAVIO Delete View Contents"))
            {
                trans.Start();
                foreach (var item in viewElements)
                {
                    try
                    {
                        // Deleting an element also removes its dependents, so a later id in the
                        // list can already be gone; the empty catch lets the loop go on.
                        document.Delete(item);
                    }
                    catch (Exception)
                    {

                    }
                }
                trans.Commit();
            }
            return true;
        }

        /// <summary>
        /// Copies the source view's filtered elements into toView, optionally clearing toView
        /// first. Copy failures are logged and rolled back but still return true; false is returned
        /// only when clearing reports failure. CopyView calls it without clearing.
        /// </summary>
        public static bool CopyViewContents(Document fromDocument, View fromView, Document toDocument, View toView, bool clearContents = false)
        {
            // get view contents
            var viewElements = GetViewContents(fromDocument, fromView);
            //copy to view
            if (clearContents)
            {
                // delete view contents
                if (!ClearViewContents(toDocument, toView))
                {
                    return false;
                }
            }
            CopyPasteOptions pasteOptions = new CopyPasteOptions();
            // The handler set here decides how type name clashes are resolved during the paste.
            pasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
            // An empty list opens no transaction at all.
            if (viewElements.Count > 0)
            {
                using (Transaction trans = new Transaction(toDocument, "PRIRAVIO Copy View Contents"))
                {
                    trans.Start();
                    try
                    {
                        // The view-to-view overload keeps element positions relative to the views;
                        // the null transform adds no extra offset.
                        ElementTransformUtils.CopyElements(fromView,
                            viewElements, toView,
                            null, pasteOptions);
                        trans.Commit();
                    }
                    catch (Exception e)
                    {
                        LOG.Error(e);
                        trans.RollBack();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the scale and the string value of the parameter cast from -1005114, the one
        /// GetName reads when titleOnSheet is true. Must run inside an open transaction.
        /// </summary>
        public static void CopyViewProperties(View fromView, View toView)
        {
            toView.Scale = fromView.Scale;
            toView.get_Parameter((BuiltInParameter)(-1005114)).Set(
                fromView.get_Parameter((BuiltInParameter)(-1005114)).AsString());
        }

        /// <summary>
        /// Returns an existing matching view untouched, or creates a sheet, drafting view or legend
        /// and copies its elements into it. Any other view type with no match yields null.
        /// Exceptions from sheet and drafting creation are caught here, so callers only ever see
        /// null.
        /// </summary>
        public static View CopyView(Document fromDocument, View fromView, Document toDocument)
        {
            // make sure sheet does not already exist
            View toView = FindMatchingView(toDocument, fromView);

            // A matched view is returned without copying its contents again, so re-importing does
            // not duplicate elements.
            if (toView != null) return toView;

            View newView = null;
            // Sheet creation errors end in the empty outer catch with no log, leaving newView
            // null.
            if (fromView is ViewSheet fromSheet)
            {
                // create sheet
                try
                {
                    // Start a transaction
                    using (Transaction txCreateSheet = new Transaction(toDocument, "PRIRAVIO Create Sheet"))
                    {
                        // start the transaction
                        txCreateSheet.Start();
                        try
                        {
                            if (!fromSheet.IsPlaceholder)
                            {
                                // InvalidElementId creates the sheet with no title block.
                                newView = ViewSheet.Create(toDocument, ElementId.InvalidElementId);
                            }
                            else
                            {
                                newView = ViewSheet.CreatePlaceholder(toDocument);
                            }
                            // Name and number are set before commit, so FindMatchingView finds
                            // this sheet on a later import.
                            SetName(newView, GetName(fromView));
                            ((ViewSheet)newView).SheetNumber = fromSheet.SheetNumber;
                            txCreateSheet.Commit();
                        }
                        catch (Exception e)
                        {
                            txCreateSheet.RollBack();
                            newView = null;
                            // Rethrows to the outer catch once the rollback is done.
                            throw e;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (fromView is ViewDrafting fromDrafting)
            {
                // create drafting view
                try
                {
                    // Start a transaction
                    using (Transaction txCreateSheet = new Transaction(toDocument, "PRIRAVIO Create Drafting View"))
                    {
                        // start the transaction
                        txCreateSheet.Start();
                        try
                        {
                            // The default type id for the group cast from 69 is passed as the view
                            // family type.
                            newView = ViewDrafting.Create(toDocument, GetDefaultType(toDocument, (ElementTypeGroup)69));
                            SetName(newView, GetName(fromDrafting));
                            // Copies the scale and that parameter value onto the new drafting
                            // view.
                            CopyViewProperties(fromDrafting, newView);
                            txCreateSheet.Commit();
                        }
                        catch (Exception e)
                        {
                            txCreateSheet.RollBack();
                            newView = null;
                            // The outer catch logs the error; newView is cleared, so the contents
                            // copy below is skipped.
                            throw e;
                        }
                    }
                }
                catch (Exception e)
                {
                    LOG.Error(e);
                }
            }
            else if (fromView.ViewType == ViewType.Legend)
            {
                // create legend view
                try
                {
                    // Legends are created by duplicating an existing legend, so the target must
                    // already contain one.
                    View legendView = FindFirstLegend(toDocument);
                    if (legendView != null)
                    {
                        // Start a transaction
                        using (Transaction txCreateSheet = new Transaction(toDocument, "PRIRAVIO Create Legend View"))
                        {
                            // start the transaction
                            txCreateSheet.Start();
                            try
                            {
                                // Duplicate returns an id; GetElement resolves it to the new view,
                                // which is then renamed.
                                newView = (View)(toDocument.GetElement(legendView.Duplicate(ViewDuplicateOption.Duplicate)));
                                SetName(newView, GetName(fromView));

                                CopyViewProperties(fromView, newView);
                                txCreateSheet.Commit();
                            }
                            catch (Exception e)
                            {
                                // Legend errors are logged and rolled back here without
                                // rethrowing.
                                LOG.Error(e);
                                txCreateSheet.RollBack();
                                newView = null;
                            }
                        }
                    }
                    else
                    {
                        LOG.Error("Destination document must have at least one Legend view. Skipping legend.");
                    }
                }
                catch (Exception e)
                {
                    // Reached only by exceptions thrown outside the inner transaction block.
                    LOG.Error("Error creating drafting view. - ERROR ", e);
                }
            }

            // copy elements
            if (newView != null)
            {
                // Copies the source view's own elements; for a new sheet this leaves out viewports
                // and guides.
                CopyViewContents(fromDocument, fromView, toDocument, newView);
            }

            return newView;
        }

        /// <summary>
        /// Links the target sheet to a guide with the same name as the source sheet's guide, first
        /// copying the guide element across when no guide of that name exists. The guide is read
        /// from the source sheet's parameter cast from -1007419 and written to the same parameter
        /// on toSheet. Nothing happens when the source parameter resolves to no element.
        /// </summary>
        public static void CopySheetGuides(Document fromDocument, ViewSheet fromSheet, Document toDocument, ViewSheet toSheet)
        {
            var paramId = fromSheet.get_Parameter((BuiltInParameter)(-1007419));
            var fromSheetGuide = fromDocument.GetElement(paramId.AsElementId());
            if (fromSheetGuide != null)
            {
                // The lookup ignores case.
                var guide = FindGuide(toDocument, fromSheetGuide.Name);
                if (guide == null)
                {
                    CopyPasteOptions pasteOptions = new CopyPasteOptions();
                    pasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                    List<ElementId> elementIds = new List<ElementId>();
                    elementIds.Add(fromSheetGuide.Id);
                    // copy sheet guide view
                    using (Transaction txCopyGuide = new Transaction(toDocument, "PRIRAVIO Copy Sheet Guide"))
                    {
                        // start the transaction
                        txCopyGuide.Start();
                        try
                        {
                            // The document-to-document overload copies without a view; the null
                            // transform adds no offset.
                            ElementTransformUtils.CopyElements(fromDocument,
                                elementIds, toDocument,
                                null, pasteOptions);
                            txCopyGuide.Commit();
                        }
                        catch (Exception e)
                        {
                            LOG.Error(e);
                            txCopyGuide.RollBack();
                        }
                    }
                }
                // get sheet guide
                var toSheetGuide = FindGuide(toDocument, fromSheetGuide.Name);
                // Looked up again after the copy attempt; null here means the copy failed or
                // produced no guide with that name.
                if (toSheetGuide != null)
                {
                    using (Transaction txSetGuide = new Transaction(toDocument, "PRIRAVIO Set Sheet Guide"))
                    {
                        // start the transaction
                        txSetGuide.Start();
                        try
                        {
                            // Runs in its own transaction after the copy has committed.
                            toSheet.get_Parameter((BuiltInParameter)(-1007419)).Set(toSheetGuide.Id);
                            txSetGuide.Commit();
                        }
                        catch (Exception e)
                        {
                            LOG.Error(e);
                            txSetGuide.RollBack();
                        }
                    }
                } 
                else
                {
                    LOG.Error("Error copying and setting sheet guide for sheet " + fromSheet.Name);
                }
            }
        }

        public static void CopyViewportTypes(Document fromDocument, Element viewportType, string viewportTypeName, Document toDocument, Element newViewport)
        {
            // The names come from GetName on each valid type id, resolved in the target document.
            var viewportTypes = newViewport.GetValidTypes().Select(x => DuplicateSheetUtils.GetName(toDocument.GetElement(x))).ToList();
            CopyPasteOptions pasteOptions = new CopyPasteOptions();
            pasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
            if (!viewportTypes.Contains(viewportTypeName))
            {
                List<ElementId> elementIds = new List<ElementId>();
                elementIds.Add(viewportType.Id);
                // copy viewport type
                using (Transaction txCopyGuide = new Transaction(toDocument, "PRIRAVIO Copy Viewport Types"))
                {
                    // start the transaction unless the caller already has one open
                    bool ownsTransaction = !toDocument.IsModifiable;
                    // Starting a second transaction while one is open would throw, hence the
                    // check.
                    if (ownsTransaction) txCopyGuide.Start();
                    try
                    {
                        ElementTransformUtils.CopyElements(fromDocument,
                            elementIds, toDocument,
                            null, pasteOptions);
                        if (ownsTransaction) txCopyGuide.Commit();
                    }
                    catch (Exception e)
                    {
                        // When called from ApplyViewportType, the error is only logged and the
                        // caller's transaction carries on.
                        LOG.Error(e);
                        if (ownsTransaction) txCopyGuide.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// Gives the new viewport the type whose name matches the source viewport's type, copying
        /// that type over when it is missing. Everything, including CopyViewportTypes, runs inside
        /// this one transaction, which rolls back on any error.
        /// </summary>
        public static void ApplyViewportType(Document fromDocument, ElementId viewportId, Document toDocument, ElementId newViewportId)
        {
            using (Transaction txApply = new Transaction(toDocument, "PRIRAVIO Apply Viewport Type"))
            {
                txApply.Start();
                try
                {
                    var viewport = fromDocument.GetElement(viewportId);
                    var viewportType = fromDocument.GetElement(viewport.GetTypeId());
                    var viewportTypeName = DuplicateSheetUtils.GetName(viewportType);

                    var newViewport = toDocument.GetElement(newViewportId);

                    CopyViewportTypes(fromDocument, viewportType, viewportTypeName, toDocument, newViewport);

                    // Set the view type parameter
                    foreach (ElementId typeId in newViewport.GetValidTypes())
                    {
                        // Every valid type with a matching name triggers ChangeTypeId, so when
                        // several share the name the last one in the list wins. If none match, the
                        // viewport keeps its type.
                        if (DuplicateSheetUtils.GetName(toDocument.GetElement(typeId)) == viewportTypeName)
                        {
                            newViewport.ChangeTypeId(typeId);
                        }
                    }
                    txApply.Commit();
                }
                catch (Exception e)
                {
                    LOG.Error(e);
                    txApply.RollBack();
                }
            }
        }

        /// <summary>
        /// Returns the document's sheets, optionally filtered. includeNoAppear false keeps only
        /// sheets whose integer parameter cast from -1007406 is above zero; includePlaceholders
        /// false drops placeholders. Both default to true, which returns every sheet.
        /// </summary>
        public static IEnumerable<ViewSheet> GetSheets(Document document, bool includePlaceholders = true, bool includeNoAppear = true)
        {
            var sheets = document.GetSheets();
            if (!includeNoAppear)
            {
                // The Where filters are lazy and run only when the result is enumerated.
                sheets = sheets.Where(x => x.get_Parameter((BuiltInParameter)(-1007406)).AsInteger() > 0);
            }
            if (!includePlaceholders)
            {
                return sheets.Where(x => !x.IsPlaceholder);
            }
            return sheets;
        }

        /// <summary>
        /// Returns the first sheet whose number equals sheetNumber exactly, placeholders included,
        /// or null.
        /// </summary>
        public static ViewSheet GetSheetByNumber(string sheetNumber, Document document)
        {
            return GetSheets(
                document: document, includePlaceholders: true, includeNoAppear: true).FirstOrDefault(x => x.SheetNumber == sheetNumber);
        }

        /// <summary>
        /// Returns the viewport on the numbered sheet whose string parameter cast from -1005201
        /// equals detailNumber, or null when either the sheet or such a viewport is missing.
        /// </summary>
        public static Element GetViewportByNumber(Document document, string sheetNumber, string detailNumber)
        {
            // get the view from the current doc
            var currentSheet = GetSheetByNumber(sheetNumber, document);
            if (currentSheet != null)
            {
                // get the old viewports
                var currentViewports = currentSheet.GetAllViewports().Select(x => document.GetElement(x)).ToList();
                // get matching viewports from destination
                foreach (var newViewport in currentViewports)
                {
                    var viewNum = newViewport.get_Parameter((BuiltInParameter)(-1005201)).AsString();
                    if (viewNum == detailNumber)
                    {
                        return newViewport;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the id of the view shown by that viewport, or null.
        /// </summary>
        public static ElementId GetViewBySheetRef(Document document, string sheetNumber, string detailNumber)
        {
            var viewport = GetViewportByNumber(document, sheetNumber, detailNumber);
            if (viewport != null)
            {
                return ((Viewport)viewport).ViewId;
            }
            return null;
        }

        /// <summary>
        /// Reads a view's sheet reference from two parameter sets. If the first sheet number is
        /// non-empty, returns it with the name and detail values and a null view id. Otherwise it
        /// reads the second set, looks up the sheet name by number and resolves the view id via
        /// GetViewBySheetRef. Returns null when both sheet numbers are empty.
        /// </summary>
        public static SheetRefInfo GetViewSheetRefInfo(View view)
        {
            var sheetNum = view.get_Parameter((BuiltInParameter)(-1005206)).AsString();
            var sheetName = view.get_Parameter((BuiltInParameter)(-1005207)).AsString();
            var detailNum = view.get_Parameter((BuiltInParameter)(-1005201)).AsString();
            if (!string.IsNullOrEmpty(sheetNum))
            {
                return new SheetRefInfo(sheetNum, sheetName, detailNum, null);
            }
            // check if is title
            sheetNum = view.get_Parameter((BuiltInParameter)(-1005170)).AsString();
            // This lookup runs before the emptiness check below; sheetName falls back to an empty
            // string when no sheet has that number.
            var toSheet = DuplicateSheetUtils.GetSheetByNumber(sheetNum, view.Document);
            sheetName = toSheet != null ? DuplicateSheetUtils.GetName(toSheet) : string.Empty;
            detailNum = view.get_Parameter((BuiltInParameter)(-1005171)).AsString();
            if (!string.IsNullOrEmpty(sheetNum))
            {
                return new SheetRefInfo(sheetNum, sheetName, detailNum, GetViewBySheetRef(view.Document, sheetNum, detailNum));
            }
            return null;
        }

        /// <summary>
        /// For each viewport on fromSheet, finds or copies its view, places it on toSheet at the
        /// source viewport's box centre, then applies the matching viewport type. Views whose sheet
        /// reference names another sheet number, and views already on toSheet, are skipped with a
        /// log entry.
        /// </summary>
        public static void CopySheetViewports(Document fromDocument, ViewSheet fromSheet, Document toDocument, ViewSheet toSheet)
        {
            // The list holds the ids of the views already placed on the sheet.
            var currentViews = toSheet.GetAllViewports().Select(x => ((Viewport)toDocument.GetElement(x)).ViewId).ToList();

            // loop viewports in fromsheet
            foreach (ElementId viewportId in fromSheet.GetAllViewports())
            {
                // get view
                Viewport viewportElem = (Viewport)fromDocument.GetElement(viewportId);
                var fromView = (View)fromDocument.GetElement(viewportElem.ViewId);

                // get or copy view
                var toView = CopyView(fromDocument, fromView, toDocument);

                // Null means CopyView could neither find nor create the view, such as a type other
                // than sheet, drafting or legend with no same-named match; it is skipped without a
                // log.
                if (toView != null)
                {
                    var sheetRefInfo = GetViewSheetRefInfo(toView);
                    // Example: with toSheet A101, a view reporting sheet A102 is skipped, while
                    // one reporting A101 or no sheet goes on.
                    if (sheetRefInfo != null && sheetRefInfo.SheetNumber != toSheet.SheetNumber)
                    {
                        LOG.Error("View is already placed on sheet '" + fromSheet.SheetNumber + " - " + fromSheet.Name + "'");
                        continue;
                    }

                    // Both the list and toView.Id hold view ids, so a view already on the sheet
                    // is skipped.
                    if (currentViews.Contains(toView.Id))
                    {
                        LOG.Warn("View '" + fromView.Name + "' already exists on the sheet.");
                        continue;
                    }

                    // Stays null if creation fails, which skips applying the type.
                    Viewport newViewport = null;
                    // place view to the sheet
                    using (Transaction txCallout = new Transaction(toDocument, "PRIRAVIO Place View on Sheet"))
                    {
                        // start the transaction
                        txCallout.Start();
                        try
                        {
                            // Using the source box centre keeps the viewport at the same position
                            // on the sheet.
                            newViewport = Viewport.Create(toDocument, toSheet.Id, toView.Id, viewportElem.GetBoxCenter());
                            txCallout.Commit();
                        }
                        catch (Exception e)
                        {
                            LOG.Error(e);
                            txCallout.RollBack();
                        }
                    }

                    // copy viewport - type, title
                    if (newViewport != null)
                    {
                        // get view port type and set
                        ApplyViewportType(fromDocument, viewportId, toDocument, newViewport.Id);
                    }
                }
            }
        }
    }
}
