/*
 * Loads family types and whole families from a source document into the active project, then
 * records each outcome on the item view models by setting ItemStatus to Exists and, where an id is
 * known, CurrentCopiedId. Loadable families come in through Document.LoadFamily or per-type
 * LoadFamilySymbol calls that read a file path. Families that live only inside a host document are
 * first opened with EditFamily and saved to a temp .rfa. System families and non-editable families
 * are copied as elements instead. Batches run inside a TransactionGroup that is assimilated at the
 * end, usually with one Transaction per load so a failed type rolls back alone. Helpers also find
 * open documents and turn parameter values and type images into strings and bitmaps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.UI.Core.Extensions;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.ViewModels;
using Common.Logging;

namespace Avail.RevitPlugin.UI.Utils;

public class FamilyUtils
{
    /// <summary>
    /// Shared by every method here; load failures in most paths are written to this log and the
    /// loop moves on instead of raising to the caller.
    /// </summary>
    protected static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

    /// <summary>
    /// Takes one of two load paths per selected item. The whole source family is loaded when the
    /// item is named after the source file, or when it is not a catalog type and is the only
    /// non-catalog item in the list. Otherwise only that type is loaded by name from
    /// fromDocument.PathName. The returned flag is whatever the last successful item set it to.
    /// Example: a whole-family load sets it true, then a type load whose name already existed in
    /// the project sets it false, so false is returned.
    /// </summary>
    public static bool InsertFamilySymbols(UIApplication application, Document fromDocument,
        ItemListViewModel vm, bool hasTypeCatalog = false)
    {
        bool loadSuccess = false;
        FamilySymbol? exitingSymbolToReplace = null;
        List<FamilySymbol> existingFamilySymbolsInProject = [];
        Dictionary<string, ParameterSet> loadFamilySymbolCache = [];
        var existingIds = new List<ElementId>();

        // Each per-type load opens its own Transaction; the group gathers them so Assimilate below
        // merges them into one undo step.
        using var transGroup = new TransactionGroup(application.ActiveUIDocument.Document,
            "AVAIL Load Family Symbols");
        transGroup.Start();

        foreach (var selectedItem in vm.SelectedListItems.Cast<ItemViewModel>().ToList())
        {
            // The existing family is looked up again for every item, so a family loaded by an
            // earlier item in this loop is seen by later ones. The match is on the source document
            // title without its extension.
            var existingFamily = application.ActiveUIDocument.Document
                .GetExistingFamilyInProject(Path.GetFileNameWithoutExtension(fromDocument.Title));
            if (existingFamily is not null)
            {
                existingFamilySymbolsInProject = existingFamily.GetFamilySymbols();
                existingIds = [.. existingFamily.GetFamilySymbolIds()];
                exitingSymbolToReplace =
                    existingFamilySymbolsInProject.Find(s => s.Name.Equals(selectedItem.ItemTitle));
            }

            LOG.Debug($"Has Type Catalog: {hasTypeCatalog}");
            // && binds tighter than ||, so this reads as "title equals file name" OR ("not a
            // catalog type" AND "exactly one non-catalog item in vm"). Example: a list with one
            // embedded type and three catalog types; selecting the embedded type takes the
            // whole-family path.
            if (selectedItem.ItemTitle == Path.GetFileNameWithoutExtension(fromDocument.PathName)
                || selectedItem.Category != "Types In Type Catalog" &&
                vm.Count(x => x.Category != "Types In Type Catalog") == 1)
            {
                // LoadFamily returns the loaded Family or null; on null neither the status nor
                // loadSuccess changes.
                if (fromDocument.LoadFamily(application.ActiveUIDocument.Document,
                        UIDocument.GetRevitUIFamilyLoadOptions()) is not null)
                {
                    loadSuccess = true;
                    selectedItem.ItemStatus = ItemStatus.Exists;
                }
            }
            else
            {
                var result =
                    LoadFamilySymbol(application.ActiveUIDocument.Document, fromDocument.PathName,
                        selectedItem.ItemTitle,
                        out var familySymbol);
                if (result &&
                    familySymbol is not null)
                {
                    // A type load counts as success for the return value only when no symbol of
                    // the same name was already in the project family.
                    loadSuccess = exitingSymbolToReplace is null;
                    selectedItem.CurrentCopiedId = familySymbol.Id;
                    selectedItem.ItemStatus = ItemStatus.Exists;
                    selectedItem.ItemType = ItemType.FamilyType;
                }
                else
                {
                    LOG.Error($"InsertFamilySymbols failed for Family: {fromDocument.PathName}, Symbol: {selectedItem.ItemTitle}");
                }
            }
        }

        transGroup.Assimilate();

        exitingSymbolToReplace = null;
        existingFamilySymbolsInProject.Clear();
        loadFamilySymbolCache.Clear();

        return loadSuccess;
    }

    /// <summary>
    /// Loads a FamilySymbol based on Family File Path and Type Name
    /// </summary>
    private static bool LoadFamilySymbol(Document document, string familyPath, string typeName,
        out FamilySymbol? familySymbol)
    {
        // Document.LoadFamilySymbol must run inside an open transaction, so this opens its own.
        // Any exception is logged and turned into false, and the rollback on false discards
        // anything partly loaded. The out symbol stays null unless the API sets it.
        var familySymbolLoadSuccess = false;
        familySymbol = null;
        using var transaction = new Transaction(document, "AVAIL Load Family Symbol");
        transaction.Start();

        try
        {
            IFamilyLoadOptions revitFamilyLoadOptions = UIDocument.GetRevitUIFamilyLoadOptions();

            // The type name is trimmed before lookup, so list titles with stray leading or
            // trailing spaces still match the type in the file.
            familySymbolLoadSuccess =
                document.LoadFamilySymbol(familyPath, typeName.Trim(), revitFamilyLoadOptions, out familySymbol);
        }
        catch (Exception ex)
        {
            LOG.Error($"InsertFamilySymbols failed - Family: {familyPath}, Symbol: {typeName}", ex);
            familySymbolLoadSuccess = false;
        }

        if (!familySymbolLoadSuccess)
        {
            transaction.RollBack();
            return false;
        }

        transaction.Commit();
        return true;
    }

    public static void LoadSymbolFromNestedFamily(UIDocument uiDocument, Document fromDocument,
        ItemListViewModel familyList,
        ItemViewModel item)
    {
        // The nested family is found in the source document by name, using the parent item's
        // title; when nothing matches, the method returns without loading or closing anything.
        var mFamily = fromDocument.GetModelFamily(f => f.Name == item.Parent.ItemTitle);
        
        if (mFamily is null)
            return;

        // EditFamily yields a separate in-memory family document. It has to be closed after the
        // load below, and Close(false) discards it without saving.
        var dependentDoc = fromDocument.EditFamily(mFamily);

        // LoadNestedFamilySymbol saves this temporary document to disk and loads the selected
        // types from that file, so it must run before the document is closed.
        LoadNestedFamilySymbol(uiDocument.Application, familyList, item,
            dependentDoc);

        try
        {
            // A failure to close is only logged; the types already loaded stay in the project.
            dependentDoc.Close(false);
        }
        catch (Exception ex)
        {
            LOG.Error($"Failed to close temp family document. Family: {mFamily.Name}, Symbol: {item.ItemTitle}", ex);
        }
    }

    /// <summary>
    /// Places a FamilySymbol based on list of specified FamilySymbol.
    /// </summary>
    public static void PlaceFamilySymbol(UIApplication application, Document fromDocument, ItemListViewModel familyListViewModel, ItemViewModel itemViewModel)
    {
        // The parent list item is matched by Id to a selected item, and that Id is then compared
        // to ElementIds of families in fromDocument. The list item Ids must therefore be the
        // source document's element ids. Only editable families are handled; for any other family
        // the method does nothing.
        var doc = application.ActiveUIDocument.Document;
        Family? mFamily = null; // family that the top level symbol is contained in
        var selectedFamily = familyListViewModel.SelectedListItems.Cast<ItemViewModel>()
            .FirstOrDefault(x => x.Id == itemViewModel.Parent.Id);
        
        mFamily = fromDocument.GetModelFamily(x => x.Id == selectedFamily!.Id);

        if (mFamily is not null && mFamily.IsEditable)
        {
            // The family is opened with EditFamily so its file path can be found, or a temp copy
            // written, for the per-type loads below.
            var dependentDoc = fromDocument.EditFamily(mFamily);

            // LoadFamilySymbol reads from a file, so a family without a saved path is written to a
            // temp .rfa first.
            var sourceFilePath = GetSourceFamilyPath(dependentDoc, mFamily.Name);

            using var trans = new Transaction(doc, "AVAIL Load Family Symbol");
            // One transaction covers all selected types, and it is committed even when some of
            // them fail, so successful loads are kept.
            trans.Start();
            foreach (var item in selectedFamily!.SubItemList.SelectedListItems.Cast<ItemViewModel>())
            {
                var t = item.ItemTitle;
                // This path passes new FamilyOptions() as the load options, while the other loads
                // in this class use UIDocument.GetRevitUIFamilyLoadOptions().
                var result = doc.LoadFamilySymbol(sourceFilePath, t.Trim(),
                    new FamilyOptions(), out var symbol);

                if (result)
                {
                    selectedFamily.ItemStatus = ItemStatus.Exists;
                    item.ItemStatus = ItemStatus.Exists;
                }
                else
                {
                    // When the load returns false, the project is searched for a family found by
                    // the cleaned source file name and a symbol with the item's title. If one
                    // exists, both the family item and the type item are still shown as existing.
                    var cleanedFilename = RevitThumbnail.CleanFileName(Path.GetFileName(sourceFilePath));

                    var existingMod = doc.GetExistingFamilyInProjectByFilename(cleanedFilename)
                        .FindMatchingFamilySymbol(item.ItemTitle);
                    if (existingMod is not null)
                    {
                        selectedFamily.ItemStatus = ItemStatus.Exists;
                        item.ItemStatus = ItemStatus.Exists;
                    }
                    else LOG.Error($"PlaceFamily failed - Family: {mFamily.Name}, Symbol: {t}");
                }
            }

            // Committed regardless of individual failures; logging is the only record of a type
            // that was neither loaded nor found.
            trans.Commit();

            try
            {
                dependentDoc.Close(false);
            }
            catch (Exception ex)
            {
                LOG.Error($"Failed to close temp family document. Family: {mFamily.Name}", ex);
            }
        }
    }
    
    /// <summary>
    /// Returns the family document's saved path. When that path is empty, the family is written to
    /// the temp folder under a fixed subfolder and the application VersionNumber, as familyName +
    /// ".rfa". Example: family "Desk" gives &lt;temp&gt;\…\&lt;version&gt;\Desk.rfa. The version
    /// folder keeps copies saved by different application versions apart.
    /// </summary>
    private static string GetSourceFamilyPath(Document familyDoc, string familyName)
    {
        // get dependent family path
        var filepath = familyDoc.PathName;

        // Check for possible unsaved families
        if (string.IsNullOrEmpty(filepath))
        {
            // The path is built before the save, so it is returned even if SaveAs below throws and
            // only logs the error.
            filepath = Path.Combine(
                PathUtils.GetTempPath(),
                "AVAIL.Revit",
                familyDoc.Application.VersionNumber,
                familyName + ".rfa");
            try
            {
                // An existing temp file is deleted first, so the saved file always holds the
                // current contents of the family.
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }

                familyDoc.SaveAs(filepath);
            }
            catch (Exception e)
            {
                LOG.Error("PlaceFamilySymbol ERROR", e);
            }
        }
        
        return filepath;
    }

    /// <summary>
    /// Always saves fromDocument to a temp .rfa named after the selected parent item's title,
    /// deleting any earlier copy first. It then loads each selected sub-item type from that file
    /// inside one transaction. A success stores both the symbol id on the type item and its family
    /// id on the parent item. A failure falls back to checking whether the family and type are
    /// already in the project.
    /// </summary>
    public static void LoadNestedFamilySymbol(UIApplication application, ItemListViewModel familyListViewModel,
        ItemViewModel itemViewModel, Document fromDocument)
    {
        // the project
        var doc = application.ActiveUIDocument.Document;
        Family? mFamily = null; // family that the top level symbol is contained in

        // mFamily is used only in the warning message below, which falls back to the parent item
        // title when no family matched.
        mFamily = fromDocument.GetModelFamily(f => f.Name == itemViewModel.Parent.ItemTitle);
        // selectedFamily is the selected list item whose Id equals the parent's Id; its title
        // names the temp file and its SubItemList supplies the types to load.
        var selectedFamily = familyListViewModel.SelectedListItems.Cast<ItemViewModel>()
            .FirstOrDefault(x => x.Id == itemViewModel.Parent.Id);
        
        // Example: a parent titled "Chair" is saved as …\<version>\Chair.rfa. The same "Chair.rfa"
        // is then the file name used in the fallback lookup further down.
        var tmpFi = new FileInfo(Path.Combine(
            PathUtils.GetTempPath(),
            "AVAIL.Revit",
            application.Application.VersionNumber,
            $"{selectedFamily!.ItemTitle}.rfa"));
        
        try
        {
            if (tmpFi.Exists)
            {
                tmpFi.Delete();
            }
            
            // Errors from delete or SaveAs are only logged; the loads below then read whatever
            // file is at that path.
            fromDocument.SaveAs(tmpFi.FullName);
        }
        catch (Exception e)
        {
            LOG.Error(e);
        }

        using var trans = new Transaction(doc, "AVAIL Load Nested Family Symbol");
        // A single transaction covers all types and is committed even if some fail, so the
        // successful loads are kept.
        trans.Start();
        foreach (var item in selectedFamily.SubItemList.SelectedListItems.Cast<ItemViewModel>())
        {
            var t = item.ItemTitle;
            // Type names are trimmed to match the loose titles in the list; the UI family load
            // options decide how a family already in the project is handled.
            var result = doc.LoadFamilySymbol(tmpFi.FullName, t.Trim(),
                UIDocument.GetRevitUIFamilyLoadOptions(), out var symbol);

            if (result && symbol is not null)
            {
                selectedFamily.ItemStatus = ItemStatus.Exists;
                selectedFamily.CurrentCopiedId = symbol.Family.Id;
                item.ItemStatus = ItemStatus.Exists;
                item.CurrentCopiedId = symbol.Id;
            }
            else
            {
                /* 
                * If the symbol failed to be added, check is the family exists already in the model.
                * If it is already in the project, just mark the symbol as existing.
                */
                var existingMod = doc.GetExistingFamilyInProjectByFilename(tmpFi.Name)
                    .FindMatchingFamilySymbol(item.ItemTitle);

                if (existingMod is not null)
                {
                    selectedFamily.ItemStatus = ItemStatus.Exists;
                    item.ItemStatus = ItemStatus.Exists;
                }
                else
                {
                    LOG.Warn($"PlaceFamily failed - Family: {mFamily?.Name ?? itemViewModel.Parent.ItemTitle}, Symbol: {t}");
                }
            }
        }

        trans.Commit();
    }

    /// <summary>
    /// Branches on the file type. For a family file, the whole family is loaded with no explicit
    /// selection, and sub-items whose names match symbols now in the project are marked. For a
    /// project or template, each selected family is handled by its kind: system families are copied
    /// as types, non-editable families have their symbols copied as elements, and editable families
    /// are opened with EditFamily and loaded. The returned sequence is the selected families, or an
    /// empty list for family files.
    /// </summary>
    public static IEnumerable<ItemViewModel> PlaceFamily(UIApplication application,
        ContentModeViewModel ContentModeViewModel, Document fromDocument, bool includeTypeCatalog = false, ProgressBarHandler? pdv = null)
    {
        LOG.Debug("PlaceFamily - " + ContentModeViewModel.Filename);
        var uiDoc = application.ActiveUIDocument;
        var doc = uiDoc.Document;
        Family? mFamily = null; // family that the top level symbol is contained in
        List<FamilySymbol> existingFamilySymbolsInProject = [];
        Dictionary<string, ParameterSet> loadFamilySymbolCache = [];
        var existingIds = new List<ElementId>();
        IEnumerable<ItemViewModel> selectedFamilies = new List<ItemViewModel>();

        if (ContentModeViewModel.FileType == RevitFileType.Family)
        {
            // Passing an empty list makes LoadFamily take its no-selection branch, which gathers
            // every type in the family document, plus catalog types when includeTypeCatalog is
            // true.
            LoadFamily(application, ContentModeViewModel, fromDocument, [], includeTypeCatalog);

            // The project family is looked up by file name after loading, so its symbols include
            // the ones just loaded.
            mFamily = doc.GetExistingFamilyInProjectByFilename(ContentModeViewModel.Filename);
            
            if (mFamily is not null)
            {
                existingFamilySymbolsInProject = mFamily.GetFamilySymbols();
                existingIds = [.. mFamily.GetFamilySymbolIds()];
            }

            foreach (var item in ContentModeViewModel.SubItemList.ListItems)
            {
                // Sub-items are matched to project symbols by exact name; an unmatched item keeps
                // its previous status.
                var symbol = existingFamilySymbolsInProject.Find(x => x.Name == item.ItemTitle);
                if (symbol is not null)
                {
                    item.ItemStatus = ItemStatus.Exists;
                    item.CurrentCopiedId = symbol.Id;
                }
            }
            
            uiDoc.RefreshActiveView();
        }
        else if (ContentModeViewModel.FileType is RevitFileType.Project or RevitFileType.ProjectTemplate)
        {
            var emFamilies = fromDocument.GetModelFamilies().ToArray();
            Family? mod = null;
            // This is a lazy Where. Any, Count, the loop and the caller each evaluate IsSelected
            // again when they enumerate it.
            selectedFamilies = ContentModeViewModel.Families.Where(x => x.IsSelected);

            if (!selectedFamilies.Any())
            {
                // With nothing selected the progress bar gets a zero total and the loop below runs
                // no times.
                pdv?.ProgressMainProcess(0, "Skipping Families...");
            }
            else
            {
                pdv?.ProgressMainProcess(selectedFamilies.Count(),
                    $"Loading {selectedFamilies.Count()} Families...");
            }
            
            using var transGroup = new TransactionGroup(doc, "AVAIL Copy Non-Editable Families");
            transGroup.Start();
            foreach (var dtm in selectedFamilies)
            {
                if (pdv is not null && pdv.IsCanceled)
                {
                    // Cancellation is checked only before each family starts, so a family already
                    // being loaded is finished before the exception is raised.
                    throw new OperationCanceledException();
                }
                
                if (dtm.ItemType == ItemType.SystemFamily)
                {
                    // System families are not loadable families, so their types are copied from
                    // the source document by id; the first copied id becomes the item's
                    // CurrentCopiedId.
                    var idsCopied = CopySystemFamilies(application, fromDocument, dtm);
                    if (idsCopied.Any())
                    {
                        dtm.ItemStatus = ItemStatus.Exists;
                        dtm.CurrentCopiedId = idsCopied.First();
                    }
                }
                else
                {
                    // Families are matched to list items by ElementId in the source document; an
                    // item with no matching family is skipped without a status change.
                    mod = emFamilies.FirstOrDefault(f => f.Id == dtm.Id);
                    if (mod is not null)
                    {
                        // EditFamily cannot open a non-editable family, so all of its symbol ids
                        // are copied directly into the project.
                        // HideAndAcceptDuplicateTypeNamesHandler is set as the handler for
                        // duplicate type names during the copy.
                        if (!mod.IsEditable)
                        {
                            List<ElementId> famIds = [];
                            famIds.AddRange(mod.GetFamilySymbolIds());
                            CopyPasteOptions options = new();
                            options.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                            using (var trans = new Transaction(doc, "AVAIL Copy Non-Editable Family"))
                            {
                                trans.Start();
                                var ids = ElementTransformUtils.CopyElements(
                                    fromDocument, famIds, doc, Transform.Identity, options);

                                if (ids.Any())
                                {
                                    dtm.ItemStatus = ItemStatus.Exists;
                                    dtm.CurrentCopiedId = ids.First();
                                }

                                trans.Commit();
                            }
                        }
                        else
                        {
                            Document? tempDoc = null;
                            Family? loadedFamily = null;

                            // The family is opened as its own document, loaded into the project
                            // and closed without saving. The Family returned by LoadFamily is the
                            // project's copy, whose id is stored on the item.
                            tempDoc = fromDocument.EditFamily(mod);
                            loadedFamily = tempDoc.LoadFamily(doc, UIDocument.GetRevitUIFamilyLoadOptions());
                            tempDoc.Close(false);

                            if (loadedFamily is not null)
                            {
                                dtm.ItemStatus = ItemStatus.Exists;
                                dtm.CurrentCopiedId = loadedFamily.Id;
                                if (dtm.Children is not null)
                                {
                                    // Loaded symbols are paired with child items by exact name.
                                    // Example: a child titled "900x2100" receives the id of the
                                    // loaded symbol named "900x2100".
                                    var loadedSymbols = doc.FindFamilySymbolsByFamily(loadedFamily);
                                    foreach (var loadedSymbol in loadedSymbols)
                                    {
                                        var fi = dtm.Children.FirstOrDefault(x => x.ItemTitle == loadedSymbol.Name);
                                        if (fi is not null)
                                        {
                                            fi.CurrentCopiedId = loadedSymbol.Id;
                                            fi.ItemStatus = ItemStatus.Exists;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Progress is advanced once per family, whether or not anything was copied or
                // loaded for it.
                pdv?.ProgressSubProcess(dtm.ItemTitle);
            }

            // All per-family transactions above become one undo step in the project.
            transGroup.Assimilate();
        }

        mFamily = null;
        existingFamilySymbolsInProject.Clear();
        loadFamilySymbolCache.Clear();

        return selectedFamilies;
    }

    public static Element? CopySystemFamily(UIApplication application,
        ContentModeViewModel ContentModeViewModel, Document fromDocument)
    {
        // Copies every selected item whose Id matches a system type in the source document, all in
        // one transaction. It then marks list items by name and returns the first copied element,
        // or null when nothing was copied. Any exception is swallowed and also gives null.
        var doc = application.ActiveUIDocument.Document;

        var systemFamilies = fromDocument.GetSystemFamilies()
            .OrderBy(f => f.Name);

        var selectedFamilyIds = ContentModeViewModel.Families.SelectedListItems.Cast<ItemViewModel>();

        List<ElementId> elementIdsToCopy = [];
        ICollection<ElementId> elementIdsCopied = [];

        if (systemFamilies is not null)
        {
            try
            {
                foreach (var itemViewModel in selectedFamilyIds)
                {
                    // Lookup is by Id, so items that are not system types in fromDocument are
                    // dropped from the copy list.
                    var selectedSystemFamilyType = systemFamilies.FirstOrDefault(s => itemViewModel.Id == s.Id);
                    if (selectedSystemFamilyType is not null)
                    {
                        elementIdsToCopy.Add(selectedSystemFamilyType.Id);
                    }
                }

                var options = new CopyPasteOptions();

                options.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                using (Transaction trans = new(doc, "AVAIL Copy System Families"))
                {
                    trans.Start();
                    elementIdsCopied = ElementTransformUtils.CopyElements(fromDocument, elementIdsToCopy, doc,
                        Transform.Identity, options);
                    trans.Commit();
                }

                Element? systemType = null;

                if (elementIdsCopied.Count > 0)
                {
                    systemType = doc.GetElement(elementIdsCopied.First());
                }

                if (systemType is not null)
                {
                    // Mark the item as exists in project
                    foreach (var id in elementIdsCopied)
                    {
                        var elementInProject = doc.GetElement(id);
                            
                        if (elementInProject is not null)
                        {
                            // A copied element marks the first selected item whose title is
                            // contained in its name, not equal to it. Example: with items "Wall"
                            // and "Wall 2" in that order, an element named "Wall 2" matches
                            // "Wall".
                            var copiedSystemFamily = selectedFamilyIds
                                .FirstOrDefault(x => elementInProject.Name.Contains(x.ItemTitle));

                            if (copiedSystemFamily is not null)
                            {
                                copiedSystemFamily.ItemStatus = ItemStatus.Exists;
                                copiedSystemFamily.CurrentCopiedId = id;
                            }
                        }
                    }
                }

                // Only the first copied element is returned, while every copied id is used for
                // marking above.
                return systemType;
            }
            catch(Exception)
            {
                return null;
            }
        }

        return null;
    }

    /// <summary>
    /// Copies system family type from fromDocument to the active document based on DataListItem selected item.
    /// </summary>
    public static ICollection<ElementId> CopySystemFamilies(UIApplication application,
        Document fromDocument,
        ItemViewModel dli)
    {
        // Copies the one system type whose Id equals dli.Id in its own transaction and returns the
        // ids CopyElements produced. When an exception occurs it is logged, and the returned
        // collection is whatever was assigned before, which is empty unless the copy itself
        // succeeded.
        var doc = application.ActiveUIDocument.Document;

        var systemFamilies = fromDocument.GetSystemFamilies()
            .OrderBy(f => f.Name);

        List<ElementId> elementIdsToCopy = [];
        ICollection<ElementId> elementIdsCopied = [];

        if (systemFamilies is not null)
        {
            try
            {
                var selectedSystemFamily = systemFamilies.FirstOrDefault(s => dli.Id == s.Id);
                if (selectedSystemFamily is not null)
                {
                    elementIdsToCopy.Add(selectedSystemFamily.Id);
                }

                var options = new CopyPasteOptions();

                options.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                using (Transaction trans = new(doc, "AVAIL Copy System Families"))
                {
                    trans.Start();
                    // Transform.Identity is passed because types have no placement; the
                    // duplicate-name handler is set on the options above.
                    elementIdsCopied = ElementTransformUtils.CopyElements(fromDocument, elementIdsToCopy, doc,
                        Transform.Identity, options);
                    trans.Commit();
                }
            }
            catch(Exception e)
            {
                LOG.Error("Copy system family failed. File: " + fromDocument.PathName + ", Family: " + dli.ItemTitle
                                                                                                         + " - ERROR ",
                    e);
            }
        }

        return elementIdsCopied;
    }

    /// <summary>
    /// Copies system family type from fromDocument to the active document based on the given element id.
    /// </summary>
    public static Dictionary<ElementId, ElementId> CopySystemFamilies(UIApplication application,
        Document fromDocument,
        ElementId elementId,
        bool ignoreErrors = false)
    {
        // Selects the system type with the given id and hands it to
        // DuplicateViewUtils.DuplicateElementsAcrossDocuments, passing ignoreErrors through.
        // Unlike the overload above, it opens no transaction itself. On an exception the error is
        // logged and an empty dictionary is returned.
        var doc = application.ActiveUIDocument.Document;

        var systemFamilies = fromDocument.GetSystemFamilies()
            .OrderBy(f => f.Name);

        List<ElementId> elementIdsToCopy = [];
        Dictionary<ElementId, ElementId> elementIdsCopied = [];

        if (systemFamilies is not null)
        {
            try
            {
                var selectedSystemFamily = systemFamilies.FirstOrDefault(s => elementId == s.Id);
                if (selectedSystemFamily is not null)
                {
                    elementIdsToCopy.Add(selectedSystemFamily.Id);
                }

                elementIdsCopied = DuplicateViewUtils.DuplicateElementsAcrossDocuments(fromDocument, elementIdsToCopy,
                    doc, true, ignoreErrors);
            }
            catch(Exception e)
            {
                LOG.Error("Copy system family failed. File:" + fromDocument.PathName + " - ERROR ", e);
            }
        }

        return elementIdsCopied;
    }

    /// <summary>
    /// Loads out-of-the-box ContentViewModel family into current project.
    /// </summary>
    public static void LoadFamily(UIApplication application, 
        ContentModeViewModel viewModel, 
        Document fromDocument, 
        List<ItemViewModel> selectedItems,
        bool includeTypeCatalog = true)
    {
        // Works in two phases. First it builds the list of types to load from the family document,
        // the selection and any type catalog. Then it picks a load strategy by project state. If
        // the family is already in the project, types are loaded one at a time. If an upgrade is
        // required, the family is loaded from Filepath. If every sub-item is selected, the whole
        // family is loaded. Otherwise types are loaded one at a time, falling back to a
        // whole-family load when a type fails.
        LOG.Debug($"LoadFamily {viewModel.Filename}");
        List<FamilyTypeDto> familyTypesToLoad = [];

        /*
         * Create a list of family types to load based on attached document (fromDocument)
         */
        if (fromDocument is not null)
        {
            // With no selection, every type in the family document is taken. A type whose name is
            // blank or only spaces is entered under the document title minus ".rfa". Example:
            // Desk.rfa with one unnamed type adds "Desk".
            if (selectedItems.Count == 0)
            {
                if (fromDocument.FamilyManager.CurrentType is not null)
                {
                    foreach (FamilyType type in fromDocument.FamilyManager.Types)
                    {
                        if (type.Name.Trim() == string.Empty)
                        {
                            var name = fromDocument.Title.Replace(".rfa", string.Empty);
                            familyTypesToLoad.Add(new FamilyTypeDto(name, FamilyTypeFormat.Embedded));
                        }
                        else if (type.Name != " " || type.Name != string.Empty)
                        {
                            familyTypesToLoad.Add(new FamilyTypeDto(type.Name, FamilyTypeFormat.Embedded));
                        }
                    }
                }
                else
                {
                    // A family document with no current type is entered as one type named after
                    // the file name without its extension.
                    familyTypesToLoad.Add(new FamilyTypeDto(Path.GetFileNameWithoutExtension(viewModel.Filename), FamilyTypeFormat.Embedded));
                }

                // A type catalog is detected as a .txt file beside the family file. Example:
                // C:\lib\Desk.rfa checks C:\lib\Desk.txt. Every sub-item that is not a FamilyType
                // is then queued as a catalog type.
                if (includeTypeCatalog && File.Exists(fromDocument.PathName.Replace(".rfa", ".txt")))
                {
                    foreach (var item in viewModel.SubItemList.ListItems)
                    {
                        if (item.ItemType != ItemType.FamilyType)
                        {
                            familyTypesToLoad.Add(new FamilyTypeDto(item.ItemTitle, FamilyTypeFormat.TypeCatlog));
                        }
                    }
                }
            }
            else
            {
                foreach (FamilyType type in fromDocument.FamilyManager.Types)
                {
                    // With a selection, only family types whose trimmed name equals a selected
                    // title are queued; a type named exactly one space is never queued here.
                    if (selectedItems.Any(q => q.ItemTitle.Equals(type.Name.Trim()))
                        && !type.Name.Equals(" "))
                    {
                        familyTypesToLoad.Add(new FamilyTypeDto(type.Name, FamilyTypeFormat.Embedded));
                    }
                }

                if (File.Exists(fromDocument.PathName.Replace(".rfa", ".txt")))
                {
                    // When the catalog exists and the family's own name is among the selected
                    // titles, the family title is queued as an embedded type, which later triggers
                    // a whole-family load.
                    if (selectedItems.Any(q => q.ItemTitle == Path.GetFileNameWithoutExtension(viewModel.Filename)))
                    {
                        var name = fromDocument.Title.Replace(".rfa", string.Empty);
                        familyTypesToLoad.Add(new FamilyTypeDto(name, FamilyTypeFormat.Embedded));
                    }
                    
                    foreach (var item in selectedItems)
                    {
                        if (item.ItemType != ItemType.FamilyType)
                        {
                            // Selected items that are not FamilyType are queued as catalog types
                            // when marked CatalogFamilyType, and as embedded types otherwise.
                            if (item.ItemType == ItemType.CatalogFamilyType)
                            {
                                familyTypesToLoad.Add(new
                                    FamilyTypeDto(item.ItemTitle, FamilyTypeFormat.TypeCatlog));
                            }
                            else
                            {
                                familyTypesToLoad.Add(new FamilyTypeDto(item.ItemTitle, FamilyTypeFormat.Embedded));
                            }
                        }
                    }
                }
            }
        }

        /*
         * Next, get existing family and symbols in the project.
         */
        var existingFamily = application.ActiveUIDocument.Document
            .GetExistingFamilyInProjectByFilename(viewModel.Filename);
        
        List<FamilySymbol> existingFamilySymbolsInProject = [];

        /* Check if family exists in current project.*/
        if (existingFamily is not null)
        {
            existingFamilySymbolsInProject = [];

            if (familyTypesToLoad.Count > 0)
            {
                using var transGroup = new TransactionGroup(application.ActiveUIDocument.Document, "AVAIL Load Family");
                transGroup.Start();
                
                foreach (var typeToLoad in familyTypesToLoad
                             .Where(x => !existingFamilySymbolsInProject.Exists(q => q.Name == x.Name)))
                {
                    // The family is read again each pass, so the name comparison below uses the
                    // project family as it stands after the previous load.
                    existingFamily = application.ActiveUIDocument.Document
                        .GetExistingFamilyInProjectByFilename(viewModel.Filename);

                    try
                    {
                        // A queued entry named after the family stands for the whole family, so
                        // the whole document is loaded instead of one type. Example: the "Desk"
                        // entry for Desk.rfa loads everything.
                        if (typeToLoad.Name == existingFamily.Name)
                        {
                            fromDocument.LoadFamily(application.ActiveUIDocument.Document,
                                UIDocument.GetRevitUIFamilyLoadOptions());
                        }
                        else
                        {
                            using Transaction trans =
                                new(application.ActiveUIDocument.Document, "AVAIL Load New Family");

                            trans.Start();

                            // This branch loads types from viewModel.Filepath, while the last
                            // branch loads from fromDocument.PathName.
                            var success = application.ActiveUIDocument.Document.LoadFamilySymbol(viewModel.Filepath,
                                typeToLoad.Name.Trim(),
                                UIDocument.GetRevitUIFamilyLoadOptions(), out _);

                            if (success)
                            {
                                var matchingItemModel = viewModel.SubItemList.FirstOrDefault(i => i.ItemTitle == typeToLoad.Name);
                                if (matchingItemModel is not null)
                                {
                                    matchingItemModel.ItemStatus = ItemStatus.Exists;
                                }

                                trans.Commit();
                                LOG.Debug($"PlaceFamily Transaction - Commit {viewModel.Filename} - Type '{typeToLoad}'");
                            }
                            else
                            {
                                trans.RollBack();
                                LOG.Error($"PlaceFamily Transaction - Rollback {viewModel.Filename} - Type '{typeToLoad}'");
                                // A failed catalog type shows a warning and then throws. The throw
                                // is caught below, logged, and stops all remaining types, while
                                // the types loaded so far are kept by Assimilate.
                                if (typeToLoad.FamilyTypeFormat == FamilyTypeFormat.TypeCatlog)
                                {
                                    var response = MessageBox.Show(
                                        "The Type Catalog for this Family is not in a valid format.",
                                        "Invalid Type Catalog",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Warning);

                                    if (response is MessageBoxResult.OK)
                                    {
                                        throw new InvalidOperationException(
                                            $"Invalid Type Catalog for Family '{viewModel.Filename}'");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LOG.Error(
                            $"LoadFamily - LoadFamilySymbol failed. Family: {viewModel.Filename}, Symbol: {typeToLoad}. ERROR ",
                            ex);

                        // Any exception ends the loop, so later types in the queue are not
                        // attempted.
                        break;
                    }
                }

                transGroup.Assimilate();
            }
        }
        else if (viewModel.RequiresUpgrade)
        {
            /* Family needed to be updated by AVAIL.*/
            try
            {
                using (Transaction trans =
                       new(application.ActiveUIDocument.Document, "AVAIL Load Non-upgraded family"))
                {
                    trans.Start();
                    // This overload loads the whole family from the file path and reports success
                    // as a bool; FileAlreadyExists is set only when it succeeded.
                    if (application.ActiveUIDocument.Document.LoadFamily(viewModel.Filepath,
                            UIDocument.GetRevitUIFamilyLoadOptions(), out _))
                    {
                        viewModel.FileAlreadyExists = true;
                        trans.Commit();
                    }
                    else
                    {
                        trans.RollBack();
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error("FamilyUtils LoadFamily: Unable to load the family. ERROR ", e);
            }
        }
        else if (viewModel.SubItemList.SelectedListItems.Count == viewModel.SubItemList.Count())
        {
            /*
             * We know that all types are to be loaded so we can use the simpler form of LoadFamily. 
             */
            try
            {
                if (fromDocument.LoadFamily(application.ActiveUIDocument.Document,
                        UIDocument.GetRevitUIFamilyLoadOptions()) is not null)
                {
                    foreach (var itemViewModel in viewModel.Families.ListItems)
                    {
                        itemViewModel.ItemStatus = ItemStatus.Exists;
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(
                    $"LoadFamily - LoadFamily API call failed. Family:{viewModel.Filename}. ERROR ",
                    ex);
            }
        }
        else if (familyTypesToLoad.Count == 1 && familyTypesToLoad[0].Equals(fromDocument.Title.Replace(".rfa", string.Empty)))
        {
            try
            {
                // This call uses the LoadFamily overload without load options; on success only the
                // sub-item named like the single queued entry is marked.
                if (fromDocument.LoadFamily(application.ActiveUIDocument.Document) is not null)
                {
                    var matchingItemModel = viewModel.SubItemList.FirstOrDefault(i => i.ItemTitle == familyTypesToLoad[0].Name);
                    if (matchingItemModel is not null)
                    {
                        matchingItemModel.ItemStatus = ItemStatus.Exists;
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(
                    $"LoadFamily - LoadFamily API call failed. Family:{viewModel.Filename}. ERROR ",
                    ex);
            }
        }
        else
        {
            // Fallback path for a new family with a partial selection. Each queued type gets its
            // own transaction inside one group, and a type that fails without throwing triggers a
            // whole-family load.
            using var transGroup = new TransactionGroup(application.ActiveUIDocument.Document, "AVAIL Load New Family");
            transGroup.Start();
            
            foreach (var typeToLoad in familyTypesToLoad.Where(x => !existingFamilySymbolsInProject.Exists(q => q.Name == x.Name)))
            {
                try
                {
                    var familySymbolLoadSuccess = false;
                    
                    using (Transaction trans = new(application.ActiveUIDocument.Document, "AVAIL Load New Family"))
                    {
                        LOG.Debug($"PlaceFamily Transation - Start {viewModel.Filename}");
                        trans.Start();

                        // Types load from the family document's own path; Trim matches the trimmed
                        // lookup used in the other branches.
                        familySymbolLoadSuccess = application.ActiveUIDocument.Document
                            .LoadFamilySymbol(fromDocument.PathName, typeToLoad.Name.Trim(),
                            UIDocument.GetRevitUIFamilyLoadOptions(), out _);

                        if (familySymbolLoadSuccess)
                        {
                            var matchingItemModel = viewModel.SubItemList.FirstOrDefault(i => i.ItemTitle == typeToLoad.Name);
                            if (matchingItemModel is not null)
                            {
                                matchingItemModel.ItemStatus = ItemStatus.Exists;
                            }

                            trans.Commit();
                            LOG.Debug($"PlaceFamily Transaction - Commit {viewModel.Filename} - Type '{typeToLoad}'");
                        }
                        else
                        {
                            trans.RollBack();
                            LOG.Error($"PlaceFamily Transaction - Rollback {viewModel.Filename} - Type '{typeToLoad}'");
                            // As in the first branch, an invalid catalog type shows the warning
                            // and throws, which the catch below turns into a logged error and the
                            // end of the loop.
                            if (typeToLoad.FamilyTypeFormat == FamilyTypeFormat.TypeCatlog)
                            {
                                var response =
                                    MessageBox.Show("The Type Catalog for this Family is not in a valid format.",
                                        "Invalid Type Catalog",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Warning);

                                if (response is MessageBoxResult.OK)
                                {
                                    throw new InvalidOperationException(
                                        $"Invalid Type Catalog for Family '{viewModel.Filename}'");
                                }
                            }
                        }
                    }

                    if (!familySymbolLoadSuccess)
                    {
                        // Runs after the type's transaction has been rolled back and disposed. It
                        // loads the entire family document so that the family still reaches the
                        // project even though the single type could not be loaded.
                        fromDocument.LoadFamily(application.ActiveUIDocument.Document);
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error(
                        $"LoadFamily - LoadFamilySymbol failed. Family: {viewModel.Filename}, Symbol: {typeToLoad} - ERROR ",
                        ex);
                    break;
                }
            }

            transGroup.Assimilate();
        }
    }

    /// <summary>
    /// Finds ContentViewModel document that is already open by given file name.
    /// </summary>
    public static Document? FindOpenDocumentByName(UIApplication application, string fullPathName)
    {
        // An exact PathName match wins. Otherwise the last open document whose path contains
        // either the full path or just the file name is returned, or null if none does. Example:
        // asking for C:\a\Desk.rfa while only D:\b\Desk.rfa is open returns that document.
        Document? result = null;
        Document? defaultMatch = null;

        foreach (Document doc in application.Application.Documents)
        {
            if (doc.PathName == fullPathName)
            {
                result = doc;
            }
            else if (doc.PathName.Contains(fullPathName) || doc.PathName.Contains(Path.GetFileName(fullPathName)))
            {
                defaultMatch = doc;
            }
        }

        // Perfect match
        if(result is not null)
        {
            return result;
        }

        return defaultMatch;
    }

    /// <summary>
    /// Removes unused family symbol left over after copying families.
    /// </summary>
    public static void RemoveUnusedFamilySymbols(UIApplication application,
        ContentModeViewModel ContentModeViewModel,
        Family mFamily,
        List<ElementId> existingFamilySymbolIds)
    {
        // Inside one transaction, deletes each symbol of mFamily whose name is not among the
        // selected item titles and whose id is not in existingFamilySymbolIds. The deletions are
        // committed only if the remaining count equals the number of selected items; otherwise all
        // of them are rolled back. Example: types A, B, C with A and B selected and none
        // pre-existing deletes C, leaves 2, and commits. Adding a pre-existing unselected D leaves
        // 3, so everything rolls back.
        var currentDoc = application.ActiveUIDocument.Document;
        var counter = 0;
        using (Transaction trans = new(currentDoc, "AVAIL Remove Unused Family Symbols"))
        {
            trans.Start();
            var listOfTypesInFamily = mFamily.GetFamilySymbolIds().ToList();
            var listOfTypesToLoad = new List<ItemViewModel>();
            foreach (var type in ContentModeViewModel.Families.SelectedListItems)
            {
                listOfTypesToLoad.Add((ItemViewModel)type);
            }

            foreach (var id in listOfTypesInFamily)
            {
                // Symbols are read from the family's own document, which is where mFamily's symbol
                // ids belong.
                var element = mFamily.Document.GetElement(id) as FamilySymbol;

                if (!listOfTypesToLoad.Select(o => o.ItemTitle).Contains(element.Name) &&
                    !existingFamilySymbolIds.Contains(id))
                {
                    var result = currentDoc.Delete(id);
                    counter++;
                }
            }

            if (ContentModeViewModel.Families.SelectedListItems.Count !=
                listOfTypesInFamily.Count() - counter)
            {
                trans.RollBack();
            }
            else
            {
                trans.Commit();
            }
        }
    }

    public static void MergeFamilies(List<FamilySymbol> existingSymbols, Family mFamily)
    {
        var existingMod = mFamily;
        var existingSymbolsFamily = existingMod.GetFamilySymbols();
        foreach (var symbol in existingSymbols)
        {
            var newSymbol =
                existingSymbolsFamily.Find(x => x.Name == symbol.Name);
            var symbolName = symbol.Name;
            var newSymbolName = newSymbol.Name;

            foreach (var p in symbol.Parameters)
            {
                var parameter = (Parameter)p;
                var value = parameter.AsValueString();
            }

            foreach (var item in newSymbol.Parameters)
            {
                var parameter = (Parameter)item;
                var value = parameter.AsValueString();
            }

            newSymbol = symbol;
        }
    }

    /// <summary>
    /// Returns all child documents currently open.
    /// </summary>
    public static List<Document> GetAllOpenDocuments(UIApplication application)
    {
        // Copies the application's document set into a new list, so opening or closing documents
        // later does not change the list returned.
        List<Document> listOfDocument = [];
        foreach (Document doc in application.Application.Documents)
        {
            listOfDocument.Add(doc);
        }

        return listOfDocument;
    }

    /// <summary>
    /// Gets the value of type parameter
    /// </summary>
    public static string GetParameterInformation(Parameter para, Document document)
    {
        // Turns a parameter value into text by its storage type. A null parameter gives an empty
        // string, and a storage type not handled gives "Unexposed parameter.".
        var strValue = string.Empty;

        if (para is null)
        {
            return strValue;
        }

        switch (para.StorageType)
        {
            case StorageType.Double:
                // AsValueString formats the number with the document's display units instead of
                // returning the raw internal value.
                strValue = para.AsValueString();
                break;
            case StorageType.ElementId:

                var id = para.AsElementId();
                // Non-negative ids are resolved to the element's name in the given document.
                // Negative ids, such as -1 for no element, are returned as the number text, so -1
                // gives "-1".
                if (id.IntegerValue >= 0)
                {
                    strValue = document.GetElement(id).Name;
                }
                else
                {
                    strValue = id.IntegerValue.ToString();
                }

                break;
            case StorageType.Integer:
                // Yes/No parameters store 0 or 1 as integers; 0 becomes "False" and any other
                // value "True". Other integers are returned as plain numbers without unit
                // formatting.
                if (para.Definition.GetDataType() == SpecTypeId.Boolean.YesNo)
                {
                    if (para.AsInteger() == 0)
                    {
                        strValue = "False";
                    }
                    else
                    {
                        strValue = "True";
                    }
                }
                else
                {
                    strValue = para.AsInteger().ToString();
                }

                break;
            case StorageType.String:
                strValue = para.AsString();
                break;
            default:
                strValue = "Unexposed parameter.";
                break;
        }

        return strValue;
    }

    /// <summary>
    /// Reads the type's built-in type image parameter. Returns null when the parameter has no value
    /// or holds the invalid id; otherwise the ImageType element's image is converted to a
    /// BitmapImage.
    /// </summary>
    public static BitmapImage? GetTypeImage(FamilySymbol familySymbol)
    {
        var parameter = familySymbol.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_IMAGE);
        if (parameter is not { HasValue: true })
            return null;

        var id = parameter.AsElementId();
        if (id == ElementId.InvalidElementId)
            return null;

        var bitmap = (familySymbol.Document.GetElement(id) as ImageType).GetImage();
        return bitmap?.ToBitmapImage();
    }

    /// <summary>
    /// Reads the "Type Image" family parameter for the given family type through the FamilyType
    /// overload below. That overload returns an ElementId as its integer text, and returns null in
    /// place of "-1", so an unset image skips the lookup. Example: "345" becomes ElementId(345).
    /// Only an ImageType element with a non-null image produces a bitmap.
    /// </summary>
    public static BitmapImage? GetTypeImage(Document fromDocument, FamilyType familyType) =>
        GetParameterInformation(familyType, fromDocument.FamilyManager.get_Parameter("Type Image")) is var typeImage &&
        !string.IsNullOrEmpty(typeImage)
            ? fromDocument.GetElement(
                new ElementId(int.Parse(typeImage))) is ImageType
            {
            } imageType && (imageType.GetImage()) is
            {
            } bitMap
                ? bitMap.ToBitmapImage()
                : null
            : null;

    /// <summary>
    /// Same lookup as the FamilySymbol overload, applied to any ElementType through its own
    /// document.
    /// </summary>
    public static BitmapImage? GetTypeImage(ElementType elementType)
    {
        var parameter = elementType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_IMAGE);
        if (parameter is not { HasValue: true })
            return null;

        var id = parameter.AsElementId();
        if (id == ElementId.InvalidElementId)
            return null;

        var bitmap = (elementType.Document.GetElement(id) as ImageType).GetImage();
        return bitmap?.ToBitmapImage();
    }

    /// <summary>
    /// Gets the value of type parameter
    /// </summary>
    public static string? GetParameterInformation(FamilyType type, FamilyParameter p)
    {
        // PHASE I: get parameter value
        var strValue = string.Empty;

        // A null type or parameter gives an empty string. A storage type not handled here also
        // leaves the empty string, since there is no default case.
        if (type is null || p is null)
        {
            return strValue;
        }

        switch (p.StorageType)
        {
            case StorageType.Double:
                strValue = type.AsValueString(p);
                break;
            case StorageType.ElementId:
                // ElementIds are returned as their integer text rather than an element name, which
                // lets the image overload above parse the value back into an id.
                strValue = type.AsElementId(p).ToString();
                break;
            case StorageType.Integer:
                if (p.Definition.GetDataType() == SpecTypeId.Boolean.YesNo)
                {
                    if (type.AsInteger(p) == 0)
                    {
                        strValue = "False";
                    }
                    else
                    {
                        strValue = "True";
                    }
                }
                else
                {
                    // Unlike the Parameter overload, non-Yes/No integers here go through
                    // AsValueString, so the family's formatting applies.
                    strValue = type.AsValueString(p);
                }

                break;
            case StorageType.String:
                strValue = type.AsString(p);
                break;
        }

        // "-1" becomes null whether it came from an invalid ElementId or from a numeric value that
        // formats as -1. Example: an integer parameter holding -1 also returns null.
        if(strValue == "-1")
        {
            strValue = null;
        }
        return strValue;
    }
}
