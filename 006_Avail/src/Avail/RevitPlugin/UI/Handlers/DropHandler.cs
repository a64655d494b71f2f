/*
 * Handles drops of content items from a content panel into the active Revit document. CanExecute
 * and Execute each unpack a three-element payload (view model, source document, dragged item) into
 * instance fields, and Execute then routes to one Drop method based on the file type and item
 * type. Family drops load or copy families and types, then prompt the user to place instances;
 * they share RevitApp.AddedElementIds and RevitApp.IsPromptingForFamily with the rest of the
 * plugin. View-like drops (sheets, drafting views, legends, schedules, view templates) duplicate
 * views through DuplicateViewUtils and may prompt for placement on the active sheet, and schedule
 * placement waits for an Idling callback. Successful loads and placements update item status and
 * id mappings on the view model and send analytics through Track.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Events.AnalyticsEvents;
using Avail.RevitPlugin.UI.Events.AvailEvents;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using Avail.RevitPlugin.UI.Services;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using Common.Logging;
using Document = Autodesk.Revit.DB.Document;
using OperationCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;
using Avail.Plugin;

namespace Avail.RevitPlugin.UI.Handlers
{
    /// <summary>
    /// Per-drop state lives in instance fields rather than being passed between methods. Every call
    /// to CanExecute or Execute overwrites those fields, so each Drop method reads whatever payload
    /// arrived last. The Drop methods are private, and Execute is the only caller that runs them.
    /// </summary>
    class DropHandler : IControllableDropHandler
    {
        protected static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");
        /// <summary>
        /// Receives every analytics event that Track builds. It is supplied once through the
        /// constructor and is never replaced afterwards.
        /// </summary>
        private readonly IPluginService _pluginService;

        /// <summary>
        /// The dragged list item from the payload's third slot. It is null when that slot holds
        /// something other than an ItemViewModel, and the family-file branch of Execute treats that
        /// null case as a drop of the whole family.
        /// </summary>
        private ItemViewModel _draggedItem;
        private ContentModeViewModel _viewModel;
        /// <summary>
        /// The document the dragged content comes from. EditFamily, CopyElements and the
        /// DuplicateViewUtils calls all read from it.
        /// </summary>
        private Document _fromDocument;
        /// <summary>
        /// Holds the Document of the UIDocument passed to Execute. It is not set by CanExecute.
        /// Track, the viewport removal code and OnScheduleIdling read it.
        /// </summary>
        private Document _activeUIDoc;
        /// <summary>
        /// This field is static, so every instance of this handler shares it. DropSchedule sets it,
        /// and OnScheduleIdling reads it later on a separate Idling callback, after Execute has
        /// already returned.
        /// </summary>
        private static ViewSchedule _activeSchedule;

        public DropHandler(IPluginService pluginService)
        {
            _pluginService = pluginService;
        }

        /// <summary>
        /// Only a payload that is an object array of exactly three elements is processed; anything
        /// else is ignored without logging. The elements are cast with 'as', so an element of the
        /// wrong type becomes null. A null view model makes the IsBusy assignment throw, which
        /// lands in the catch below.
        /// </summary>
        public void Execute(UIDocument uiDocument, object data)
        {
            try
            {
                LOG.Debug("Drop Handler executed");
                var dataObjects = data as object[];
                // This is set before the payload check, so Track always reports on the document
                // that received the drop.
                _activeUIDoc = uiDocument.Document;
                if (dataObjects is {Length: 3})
                {
                    _viewModel = dataObjects[0] as ContentModeViewModel;
                    _fromDocument = dataObjects[1] as Document;
                    _draggedItem = dataObjects[2] as ItemViewModel;
                    // IsBusy is reset on the normal path. If a drop method throws, the catch
                    // below logs the error and resets IsBusy.
                    _viewModel.IsBusy = true;
                    // Emptying the shared list before any placement prompt lets each Drop method
                    // read its count afterwards as the number of elements added during this drop
                    // only.
                    RevitApp.AddedElementIds.Clear();
                    // In a family file, a missing item means the whole family file was dragged.
                    // The four item types below each get their own method. Any other item type
                    // falls through and only clears IsBusy.
                    if (_viewModel.FileType == RevitFileType.Family)
                    {
                        if (_draggedItem == null)
                        {
                            DropFamily(uiDocument);
                        }
                        else if (_draggedItem.ItemType is ItemType.FamilyType or ItemType.CatalogFamilyType)
                        {
                            DropSymbolFromFamily(uiDocument);
                        }
                        else if (_draggedItem.ItemType == ItemType.NestedFamily)
                        {
                            DropNestedFamily(uiDocument);
                        }
                        else if (_draggedItem.ItemType == ItemType.NestedFamilyType)
                        {
                            DropSymbolFromNestedFamily(uiDocument);
                        }
                    }
                    else
                    {
                        // In a project file, ItemListType is checked before ItemType, so any item
                        // from the families list goes to DropFamilyFromProject whatever its
                        // ItemType. A null dragged item throws here, and the catch below handles
                        // it.
                        if (_draggedItem.ItemListType == ItemListType.Families)
                        {
                            DropFamilyFromProject(uiDocument);
                        }
                        else if (_draggedItem.ItemType == ItemType.FamilyType)
                        {
                            DropSymbolFromFamilyInProject(uiDocument);
                        }
                        else if (_draggedItem.ItemType == ItemType.Sheet)
                        {
                            DropSheet(uiDocument);
                        }
                        else if (_draggedItem.ItemType == ItemType.DraftingView)
                        {
                            DropDraftingView(uiDocument);
                        }
                        else if (_draggedItem.ItemType == ItemType.Legend)
                        {
                            DropLegend(uiDocument);
                        }
                        else if (_draggedItem.ItemType == ItemType.Schedule)
                        {
                            DropSchedule(uiDocument);
                        }
                        else if (_draggedItem.ItemType == ItemType.Group)
                        {
                            DropGroup(uiDocument);
                        }
                        else if (_draggedItem.ItemType == ItemType.Assembly)
                        {
                            DropAssembly(uiDocument);
                        }
                        else if (_draggedItem.ItemType == ItemType.Material)
                        {
                            DropMaterial(uiDocument);
                        }
                        else if (_draggedItem.ItemType == ItemType.ViewTemplate)
                        {
                            DropViewTemplate(uiDocument);
                        }
                    }
                    _viewModel.IsBusy = false;
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
                // The null check covers payloads whose first element was not a
                // ContentModeViewModel, since the exception may have come from the IsBusy line
                // itself.
                if (_viewModel != null) _viewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Loads the whole family through FamilyUtils.PlaceFamily, then finds it again in the
        /// target by the view model's filename. It records the load, and then prompts placement of
        /// the family's first symbol. Nothing after the load runs if the family is not found.
        /// </summary>
        private void DropFamily(UIDocument uiDocument)
        {
            FamilyUtils.PlaceFamily(uiDocument.Application, _viewModel, _fromDocument, false);

            Family placedFamily = _activeUIDoc.GetExistingFamilyInProjectByFilename(_viewModel.Filename);

            if (placedFamily != null)
            {
                Track("Families", "Load", placedFamily.Name);

                FamilySymbol symbol = placedFamily.GetFirstFamilySymbol();

                if (symbol != null)
                {
                    // Revit refuses to prompt placement for some element types in some views.
                    // Checking first turns that case into an alert and an early return instead of
                    // an exception.
                    if (!uiDocument.CanPlaceElementType(symbol))
                    {
                        ShowFamilyPlacementAlert(placedFamily);
                        LOG.Error($"Unable to place family symbol. Family: {_viewModel.Filename}");
                        return;
                    }

                    // The flag stays true for the whole prompt. All three catches fall through to
                    // the reset below, so an exception from the prompt does not leave the flag
                    // set.
                    RevitApp.IsPromptingForFamily = true;

                    try
                    {
                        uiDocument.PromptForFamilyInstancePlacement(symbol);
                    }
                    catch (InvalidOperationException invalidOpex)
                    {
                        LOG.Error("Invalid family symbol placement - ERROR ", invalidOpex);
                    }
                    catch (OperationCanceledException)
                    {
                        //Intentional user-initiated ESC
                    }
                    catch (Exception ex)
                    {
                        ShowFamilyPlacementAlert(placedFamily);
                        LOG.Error("Failed to prompt family symbol placement - ERROR ", ex);
                    }

                    RevitApp.IsPromptingForFamily = false;

                    // The count is whatever the shared list gathered during the prompt. For
                    // example, three ids added while the user placed instances give an event value
                    // of 3. The list is then cleared so a later prompt in the same session starts
                    // from zero.
                    if (RevitApp.AddedElementIds.Count > 0)
                    {
                        Track("Family Types", "Place", symbol.Name, RevitApp.AddedElementIds.Count, symbol.Family.Name, null, true, symbol.Family.Id.ToString());
                        RevitApp.AddedElementIds.Clear();
                    }
                }
            }
        }


        /// <summary>
        /// FamilyUtils.InsertFamilySymbols receives the whole sub-item list and the type-catalog
        /// flag, so it may load several selected types at once. Only the type under the cursor is
        /// then offered for placement. The returned isNew value is only logged.
        /// </summary>
        private void DropSymbolFromFamily(UIDocument uiDocument)
        {
            LOG.Debug($"Inserting Family Symbol '{_draggedItem.ItemTitle}' from Family '{_viewModel.Filename}'");
            var isNew = FamilyUtils.InsertFamilySymbols(uiDocument.Application, _fromDocument, _viewModel.SubItemList, _viewModel.HasTypeCatalog);

            var placedFam = uiDocument.Document.GetExistingFamilyInProjectByFilename(_viewModel.Filename);
            // The null-conditional leaves the symbol null when the family was not found in the
            // target, so the tracking and placement below are skipped.
            var previouslyPlacedSymbol = placedFam?.FindMatchingFamilySymbol(_draggedItem.ItemTitle);
            // The tracking label depends on the selection count. One selected type sends that
            // symbol's name with value 1. Four selected types send "Multiple Types" with value 4.
            // An empty selection also takes the second branch, with value 0.
            if (placedFam != null && _viewModel.SubItemList.SelectedListItems.Count == 1)
            {
                Track("Families", "Load", previouslyPlacedSymbol?.Name, 1, placedFam.Name, null, true, placedFam.Id.ToString());
            }
            else if (placedFam != null)
            {
                Track("Families", "Load", "Multiple Types", _viewModel.SubItemList.SelectedListItems.Count, placedFam.Name, null, true, placedFam.Id.ToString());
            }

            LOG.Debug($"Result - Family: {_viewModel.Filename}, Symbol: {_draggedItem.ItemTitle}, IsNew: {isNew}");

            if (placedFam != null)
            {
                LOG.Debug($"Existing Family Found - Family: {_viewModel.Filename}, Symbol: {_draggedItem.ItemTitle}");

                if (previouslyPlacedSymbol != null)
                {
                    if (!uiDocument.CanPlaceElementType(previouslyPlacedSymbol))
                    {
                        ShowFamilyPlacementAlert(placedFam);
                        LOG.Error($"Unable to place family symbol. Family: {_viewModel.Filename}");
                        return;
                    }

                    RevitApp.IsPromptingForFamily = true;

                    try
                    {
                        uiDocument.PromptForFamilyInstancePlacement(previouslyPlacedSymbol);
                    }
                    catch (InvalidOperationException invalidOpex)
                    {
                        LOG.Error("Invalid family symbol placement - ERROR ", invalidOpex);
                    }
                    catch (OperationCanceledException)
                    {
                        //Intentional user-initiated ESC
                    }
                    catch (Exception ex)
                    {
                        ShowFamilyPlacementAlert(placedFam);
                        LOG.Error("Failed to prompt family symbol placement - ERROR ", ex);
                    }

                    RevitApp.IsPromptingForFamily = false;

                    if (RevitApp.AddedElementIds.Any())
                    {
                        Track("Family Types", "Place", previouslyPlacedSymbol.Name, RevitApp.AddedElementIds.Count, previouslyPlacedSymbol.Family.Name, null, true, previouslyPlacedSymbol.Family.Id.ToString());
                        RevitApp.AddedElementIds.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the nested family by the dragged item's title in the source document's model
        /// families. Non-editable families cannot be opened with EditFamily, so their types are
        /// copied directly. Editable families are opened as temporary family documents and loaded
        /// from there.
        /// </summary>
        private void DropNestedFamily(UIDocument uiDocument)
        {
            var fromFamilies = _fromDocument.GetModelFamilies().ToList();
            // List.Find returns null when no name matches. The IsEditable access below then
            // throws, and Execute's catch logs the exception.
            var famSelected = fromFamilies.Find(f => f.Name == _draggedItem.ItemTitle);

            if (!famSelected.IsEditable)
            {
                var elemToCopy = new List<ElementId>();
                elemToCopy.AddRange(famSelected.GetFamilySymbolIds());

                var cpOptions = new CopyPasteOptions();
                // Registers HideAndAcceptDuplicateTypeNamesHandler as the handler Revit calls when
                // copied type names collide with types already in the target.
                cpOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                RevitApp.IsPromptingForFamily = true;

                ICollection<ElementId> newElementIds = new List<ElementId>();
                // CopyElements changes the target document, so it must run inside an open
                // transaction on that document. The ids it returns belong to the target.
                using (var txLoadNonEditableFamily = new Transaction(uiDocument.Document, "AVAIL Copying Non-Editable Family"))
                {
                    txLoadNonEditableFamily.Start();
                    newElementIds = ElementTransformUtils.CopyElements(_fromDocument, elemToCopy, uiDocument.Document, Transform.Identity, cpOptions);
                    txLoadNonEditableFamily.Commit();
                }

                // The item is marked as existing before the copy result is checked. The id mapping
                // records only the first id that CopyElements returned.
                _draggedItem.ItemStatus = ItemStatus.Exists;
                if (newElementIds.Count > 0)
                {
                    _viewModel.TryAddNewItemMapping(_draggedItem.Id, newElementIds.First());

                    Track("Families", "Load", famSelected.Name, 1, famSelected.Name, "Non-Editable Nested Family");
                }

                RevitApp.IsPromptingForFamily = false;
                // The non-editable path ends here without prompting placement.
                return;
            }

            RevitApp.IsPromptingForFamily = true;

            // EditFamily opens a separate in-memory family document. It has to be closed after
            // loading, and Close(false) discards any changes made to it.
            Document famDoc = _fromDocument.EditFamily(famSelected);

            {
                Family famCopied = null;
                // The family load options come from the Revit UI, so a clash with a family already
                // in the target is handled the way the standard UI handles it. A null result means
                // nothing was loaded.
                famCopied = famDoc.LoadFamily(uiDocument.Document, UIDocument.GetRevitUIFamilyLoadOptions());

                if (famCopied != null)
                {
                    // Status is set on the families-list entry whose title equals the nested
                    // family's name, not on the dragged item. The mapping still uses the dragged
                    // item's id.
                    var matchingFromListItem = _viewModel.Families.ListItems.FirstOrDefault(i => i.ItemTitle == famSelected.Name);
                    if (matchingFromListItem != null)
                    {
                        matchingFromListItem.ItemStatus = ItemStatus.Exists;
                        _viewModel.TryAddNewItemMapping(_draggedItem.Id, famCopied.Id);

                        Track("Families", "Load", famCopied.Name, 1, famCopied.Name, "Nested System Family");
                    }
                }

                famDoc.Close(false);

                // The family offered for placement is taken from the first selected entry in the
                // families list, not from the nested family just loaded. What gets prompted
                // therefore depends on that list's current selection.
                var selectedDraggedListItemName = _viewModel.Families.SelectedListItems.Cast<ItemViewModel>().ToList().FirstOrDefault()?.ItemTitle;

                Family famSelection = null;

                if (!string.IsNullOrEmpty(selectedDraggedListItemName))
                {
                    famSelection = uiDocument.Document.GetExistingFamilyInProject(selectedDraggedListItemName);
                }

                if (famSelection != null)
                {
                    LOG.Debug($"(Project) family: {selectedDraggedListItemName}");

                    // A non-editable family in the target goes straight to the alert, without a
                    // placement prompt.
                    if (famSelection.IsEditable)
                    {
                        FamilySymbol symbolSelected = famSelection.GetFirstFamilySymbol();

                        if (symbolSelected != null && uiDocument.CanPlaceElementType(symbolSelected))
                        {
                            try
                            {
                                uiDocument.PromptForFamilyInstancePlacement(symbolSelected);
                            }
                            catch (InvalidOperationException invalidOpex)
                            {
                                LOG.Error("(Project) Invalid family symbol placement - ERROR ", invalidOpex);
                            }
                            catch (OperationCanceledException)
                            {
                                //Intentional user-initiated ESC
                            }
                            catch (Exception ex)
                            {
                                ShowFamilyPlacementAlert(famSelection);
                                LOG.Error("(Project) Unable to prompt family symbol placement - ERROR ", ex);
                            }

                            RevitApp.IsPromptingForFamily = false;

                            if (RevitApp.AddedElementIds.Count > 0)
                            {
                                Track("Family Types", "Place", symbolSelected.Family.Name, RevitApp.AddedElementIds.Count, symbolSelected.Name, symbolSelected.Family.Name);
                                RevitApp.AddedElementIds.Clear();
                            }
                        }
                        else
                        {
                            ShowFamilyPlacementAlert(famSelection);
                            LOG.Error($"(Project) Unable to place family symbol. Family: {selectedDraggedListItemName}");
                        }
                    }
                    else
                    {
                        ShowFamilyPlacementAlert(famSelection);
                    }
                }

                RevitApp.IsPromptingForFamily = false;
            }
        }

        /// <summary>
        /// The dragged type's parent item names the nested family in the source document. If no
        /// family matches, the method returns before setting the prompting flag.
        /// </summary>
        private void DropSymbolFromNestedFamily(UIDocument uiDocument)
        {
            var fromFamilies = _fromDocument.GetModelFamilies().ToList();
            var famToEdit = fromFamilies.Find(f => f.Name == _draggedItem.Parent.ItemTitle);

            if (famToEdit == null)
            {
                return;
            }

            RevitApp.IsPromptingForFamily = true;

            Document famDoc = _fromDocument.EditFamily(famToEdit);

            // FamilyUtils.LoadNestedFamilySymbol receives the open family document and does the
            // loading. The temporary document is then closed. A failure to close is only logged,
            // so placement still goes ahead.
            FamilyUtils.LoadNestedFamilySymbol(uiDocument.Application, _viewModel.Families, _draggedItem, famDoc);

            try
            {
                famDoc.Close(false);
            }
            catch (Exception ex)
            {
                LOG.Error($"Failed to close temp family document. Family: {famToEdit.Name}, Symbol: {_draggedItem.ItemTitle}", ex);
            }

            // The loaded family is looked up again in the target by the parent's title, and the
            // type is then looked up by the dragged item's title.
            var famSymSelection = uiDocument.Document.GetExistingFamilyInProject(_draggedItem.Parent.ItemTitle);

            var selectedSymbol = famSymSelection.FindMatchingFamilySymbol(_draggedItem.ItemTitle);

            if (selectedSymbol != null && uiDocument.CanPlaceElementType(selectedSymbol))
            {
                try
                {
                    // The load event is sent before the prompt starts, so it is recorded even when
                    // the prompt throws or is cancelled. No placement count is tracked on this
                    // path.
                    Track("Families", "Load", famSymSelection.Name, 1, selectedSymbol.Name, famSymSelection.FamilyCategory.Name);

                    uiDocument.PromptForFamilyInstancePlacement(selectedSymbol);
                }
                catch (InvalidOperationException invalidOpex)
                {
                    LOG.Error($"(Project) Invalid family symbol placement for family {_draggedItem.Parent.ItemTitle} - ERROR ", invalidOpex);
                }
                catch (OperationCanceledException)
                {
                    //Intentional user-initiated ESC
                }
                catch (Exception ex)
                {
                    ShowFamilyPlacementAlert(famSymSelection);
                    LOG.Error($"(Project) Unable to prompt family symbol placement for family {_draggedItem.Parent.ItemTitle} - ERROR ", ex);
                }
            }
            else
            {
                ShowFamilyPlacementAlert(famSymSelection);
                LOG.Error($"(Project) Unable to place family symbol. Family: {_draggedItem.Parent.ItemTitle}, Type: {_draggedItem.ItemTitle}");
            }

            RevitApp.IsPromptingForFamily = false;
        }

        /// <summary>
        /// Only the first selected families-list entry decides the outcome. An empty selection
        /// makes selected[0] throw, and Execute catches it. System families are copied as element
        /// types; loadable families go through FamilyUtils.PlaceFamily.
        /// </summary>
        private void DropFamilyFromProject(UIDocument uiDocument)
        {
            var selected = _viewModel.Families.SelectedListItems.Cast<ItemViewModel>().ToList();

            if (selected[0].ItemType == ItemType.SystemFamily)
            {
                ElementType systemFamilyType = null;
                // CurrentCopiedId remembers the copy made by an earlier drop. If that id still
                // resolves to an ElementType in the target, the type is reused without copying
                // again. If the element is gone, the lookup yields null and a fresh copy is made.
                if (selected[0].CurrentCopiedId != null)
                {
                    if (uiDocument.Document.GetElement(selected[0].CurrentCopiedId) is ElementType copiedSystemType)
                    {
                        systemFamilyType = copiedSystemType;
                    }
                }

                if (systemFamilyType != null)
                {
                    // PostRequestForElementTypePlacement only posts a request, which Revit runs
                    // after this handler returns. No placement result is available here.
                    uiDocument.PostRequestForElementTypePlacement(systemFamilyType);
                }
                else
                {
                    var element = FamilyUtils.CopySystemFamily(uiDocument.Application, _viewModel, _fromDocument);

                    if (element != null)
                    {
                        uiDocument.PostRequestForElementTypePlacement(element as ElementType);
                        // Storing the new id lets the next drop of the same system family reuse
                        // this copy through the branch above.
                        selected[0].CurrentCopiedId = element.Id;
                        selected[0].ItemStatus = ItemStatus.Exists;
                        _viewModel.TryAddNewItemMapping(selected[0].Id, element.Id);

                        Track("System Families", "Load", selected[0].ItemTitle, 1, selected[0].ItemTitle);
                    }
                }
            }
            else
            {
                // The family load and the placement prompt share one transaction group, which is
                // committed at the end whatever the prompt's outcome.
                using (var txGrpFamLoad = new TransactionGroup(uiDocument.Document, "AVAIL Load Family"))
                {
                    txGrpFamLoad.Start();

                    FamilyUtils.PlaceFamily(uiDocument.Application, _viewModel, _fromDocument, false);

                    var selectedDraggedListItemName = _viewModel.Families.SelectedListItems.Cast<ItemViewModel>().ToList().FirstOrDefault()?.ItemTitle;

                    Family selectedDraggedFamily = null;

                    if (!string.IsNullOrEmpty(selectedDraggedListItemName))
                    {
                        selectedDraggedFamily = uiDocument.Document.GetExistingFamilyInProject(selectedDraggedListItemName);
                    }

                    if (selectedDraggedFamily != null)
                    {
                        LOG.Debug($"(Project) family: {selectedDraggedListItemName}");

                        FamilySymbol symbolSelected = selectedDraggedFamily.GetFirstFamilySymbol();

                        if (symbolSelected != null && uiDocument.CanPlaceElementType(symbolSelected))
                        {
                            try
                            {
                                // The family id is passed in the custom position of Track, not as
                                // the element id.
                                Track("Families", "Load", selectedDraggedFamily.Name, 1, selectedDraggedFamily.Name, selectedDraggedFamily.Id.ToString());

                                uiDocument.PromptForFamilyInstancePlacement(symbolSelected);
                            }
                            catch (InvalidOperationException invalidOpex)
                            {
                                LOG.Error("(Project) Invalid family symbol placement - ERROR ", invalidOpex);
                            }
                            catch (OperationCanceledException)
                            {
                                //Intentional user-initiated ESC
                            }
                            catch (Exception ex)
                            {
                                ShowFamilyPlacementAlert(selectedDraggedFamily);
                                LOG.Error("(Project) Unable to prompt family symbol placement - ERROR ", ex);
                            }
                        }
                        else
                        {
                            ShowFamilyPlacementAlert(selectedDraggedFamily);
                            LOG.Error($"(Project) Unable to place family symbol. Family: {selectedDraggedListItemName}");
                        }
                    }

                    txGrpFamLoad.Commit();
                }
            }
        }

        /// <summary>
        /// FamilyUtils.PlaceFamilySymbol runs first. The dragged type's parent title then names the
        /// family in the target. If that family is still missing, the whole family is loaded with
        /// FamilyUtils.PlaceFamily and looked up again.
        /// </summary>
        private void DropSymbolFromFamilyInProject(UIDocument uiDocument)
        {
            FamilyUtils.PlaceFamilySymbol(uiDocument.Application, _fromDocument, _viewModel.Families, _draggedItem);

            var selectedDraggedListItemName = _draggedItem.Parent.ItemTitle;

            Family selectedDraggedFamily = null;

            if (!string.IsNullOrEmpty(selectedDraggedListItemName))
            {
                selectedDraggedFamily = uiDocument.Document.GetExistingFamilyInProject(selectedDraggedListItemName);
            }

            if (selectedDraggedFamily == null)
            {
                FamilyUtils.PlaceFamily(uiDocument.Application, _viewModel, _fromDocument, false);

                selectedDraggedFamily = uiDocument.Document.GetExistingFamilyInProject(selectedDraggedListItemName);

                Track("Families", "Load", selectedDraggedFamily.Name, 1, selectedDraggedFamily.Name, selectedDraggedFamily.Id.ToString());
            }

            if (selectedDraggedFamily != null)
            {
                LOG.Debug($"(Project) family: {selectedDraggedListItemName}");

                // A family with no types in the target cannot be placed, so the user sees the
                // alert instead.
                if (selectedDraggedFamily.GetFamilySymbolIds().Count > 0)
                {
                    var symbolSelected = selectedDraggedFamily.FindMatchingFamilySymbol(_draggedItem.ItemTitle);

                    if (symbolSelected != null && uiDocument.CanPlaceElementType(symbolSelected))
                    {
                        RevitApp.IsPromptingForFamily = true;

                        try
                        {
                            uiDocument.PromptForFamilyInstancePlacement(symbolSelected);
                        }
                        catch (InvalidOperationException invalidOpex)
                        {
                            LOG.Error("(Project) Invalid family symbol placement - ERROR ", invalidOpex);
                        }
                        catch (OperationCanceledException)
                        {
                            if (RevitApp.AddedElementIds.Count > 0)
                            {
                                Track("Family Types", "Place", symbolSelected.Family.Name, RevitApp.AddedElementIds.Count, symbolSelected.Name, symbolSelected.Family.Name);
                                RevitApp.AddedElementIds.Clear();
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowFamilyPlacementAlert(selectedDraggedFamily);
                            LOG.Error("(Project) Unable to prompt family symbol placement - ERROR ", ex);
                        }
                        finally
                        {
                            // The finally block resets the flag on every exit from the try,
                            // including the catch branches.
                            RevitApp.IsPromptingForFamily = false;
                        }
                    }
                    else
                    {
                        ShowFamilyPlacementAlert(selectedDraggedFamily);
                        LOG.Error($"(Project) Unable to place family symbol. Family: {selectedDraggedListItemName}");
                    }
                }
                else
                {
                    ShowFamilyPlacementAlert(selectedDraggedFamily);
                }
            }
        }

        /// <summary>
        /// Collects the selected sheets whose status is not NonEditable and matches them to source
        /// sheets by id. Placeholder sheets are duplicated as a batch, while authored sheets go
        /// through a per-sheet prompt and then become the active view. The method stops early when
        /// no selected sheet matches.
        /// </summary>
        private void DropSheet(UIDocument uiDocument)
        {
            var activeDoc = uiDocument.Document;

            var allSheets = _fromDocument.GetSheets();

            var sheets = new List<ViewSheet>();

            foreach (ItemViewModel listItem in _viewModel.Sheets.SelectedListItems)
            {
                if (listItem.ItemStatus != ItemStatus.NonEditable)
                {
                    var item = allSheets.FirstOrDefault(q => q.Id == listItem.Id);

                    if (item != null)
                    {
                        sheets.Add(item);
                    }
                }
            }

            if (!sheets.Any())
            {
                return;
            }

            // One placeholder is enough to send every selected sheet down this path. For example,
            // three sheets with one placeholder are all duplicated with DuplicateOption.Duplicate,
            // without the per-sheet prompt and without updating list item status.
            if (sheets.Any(s => s.IsPlaceholder))
            {
                var dto = new List<ViewSheetDTO>();
                foreach (var sheet in sheets)
                {
                    dto.Add(new ViewSheetDTO(sheet, DuplicateOption.Duplicate));
                }
                var results = sheets.Count > 0 ? DuplicateViewUtils.DuplicateSheets(_fromDocument, dto, activeDoc) : null;

                // Only sheets whose source id appears as a key in the results are tracked.
                foreach (var matchingSheet in dto.Where(x => results != null && results.ContainsKey(x.ViewSheet.Id)))
                {
                    Track("Sheets", "Load", matchingSheet.ViewSheet.Name, 1, matchingSheet.ViewSheet.Name);
                }
            }
            else
            {
                // Authored sheets are handled only for project files; for other file types nothing
                // is duplicated.
                if (_viewModel.FileType == RevitFileType.Project)
                {
                    var authoredSheetViewModels = new List<ViewSheetDTO>();

                    foreach (ViewSheet sheet in sheets)
                    {
                        // RevitService.PromptDuplicateSheetWarning may ask the user about each
                        // sheet. Only sheets for which it returns true, together with the DTO it
                        // fills, are duplicated.
                        if (RevitService.PromptDuplicateSheetWarning(uiDocument.Application, sheet, out var dto))
                        {
                            authoredSheetViewModels.Add(dto);
                        }
                    }

                    // The stopwatch only feeds the debug timing line below.
                    var sw1 = new System.Diagnostics.Stopwatch();
                    sw1.Start();

                    var results = DuplicateViewUtils.DuplicateSheets(_fromDocument, authoredSheetViewModels, activeDoc);

                    sw1.Stop();
                    LOG.Debug($"Duplicating {authoredSheetViewModels.Count} Sheet(s) took {sw1.Elapsed.TotalSeconds}");

                    // The results map source ids to new target ids. Every item in the view model
                    // whose id is a duplicated source id is marked as existing and given its copy
                    // id, but only sheet items are tracked.
                    foreach (var matchingListItem in _viewModel.GetAllItems().Where(x => results.ContainsKey(x.Id)))
                    {
                        matchingListItem.ItemStatus = ItemStatus.Exists;
                        matchingListItem.CurrentCopiedId = results[matchingListItem.Id];

                        if (matchingListItem.ItemType == ItemType.Sheet)
                        {
                            Track("Sheets", "Load", matchingListItem.ItemTitle, 1, matchingListItem.ItemTitle);
                        }
                    }

                    // The sheet to activate is the first sheet in the active document whose id is
                    // one of the new ids. With several duplicated sheets, that choice depends on
                    // GetSheet's search order.
                    SetSheetAsActiveView(uiDocument.Application, (GetMatchingSheetFromResult(uiDocument.Application, results)));
                }
            }
        }

        /// <summary>
        /// RequestViewChange asks Revit to switch views once the current API call has finished. A
        /// null sheet does nothing, and failures are logged without being rethrown.
        /// </summary>
        private void SetSheetAsActiveView(UIApplication application, ViewSheet sheet)
        {
            try
            {
                if (sheet != null)
                {
                    //Set active sheet to newly loaded Sheet
                    application.ActiveUIDocument.RequestViewChange(sheet);
                }
            }
            catch (Exception ex)
            {
                LOG.Error("Unable to set active sheet to new view. ERROR ", ex);
            }
        }

        /// <summary>
        /// The search runs on the application's active document, not on a document passed in.
        /// </summary>
        private ViewSheet GetMatchingSheetFromResult(UIApplication application, Dictionary<ElementId, ElementId> loadSheetResult)
        {
            return application.ActiveUIDocument.Document.GetSheet(x => loadSheetResult.Values.Contains(x.Id));
        }

        /// <summary>
        /// Uses the selection returned by GetDraggedViews and keeps the source drafting views with
        /// those ids. One view may already exist in the target by name and is then offered for
        /// sheet placement, or else it is copied. Several views are copied together without
        /// placement, and zero views does nothing.
        /// </summary>
        private void DropDraftingView(UIDocument uiDocument)
        {
            var draggedViews = GetDraggedViews(_draggedItem);

            var draftingViews =
                _fromDocument.GetDraftingViews(element => draggedViews.Select(o => o.Id).Contains(element.Id));

            if (draftingViews.Count() == 1)
            {
                var draftingView = draftingViews.FirstOrDefault();

                // The target match is by name against any dragged title, not by id.
                var activeDraftingView = uiDocument.Document.GetDraftingView(x => draggedViews.Select(o => o.ItemTitle).Contains(x.Name));

                if (activeDraftingView != null)
                {
                    //Check for earlier revit versions so we do not duplicate - not supported
                    if (!(RevitApp.IsSafeRevitVersion()))
                    {
                        var alertView = (Window)new UpgradeRevitAlertView();
                        alertView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        alertView.ShowDialog();
                        return;
                    }

                    // The list item is found through its stored copy id, and the mapping links the
                    // source view id to the view already in the target.
                    var matchingListItem = _viewModel.Views.ListItems.FirstOrDefault(x => x.CurrentCopiedId == activeDraftingView.Id);

                    if (matchingListItem != null)
                    {
                        matchingListItem.ItemStatus = ItemStatus.Exists;
                        _viewModel.TryAddNewItemMapping(draftingView.Id, activeDraftingView.Id);
                    }

                    // The result of RevitService.AlertViewExistsOnAnotherSheet decides whether the
                    // existing viewport is removed below. It is also passed as
                    // PromptToPlaceViewOnSheet's flag that allows replacing an existing sheet
                    // viewport.
                    var hasSheetWithCopy = RevitService.AlertViewExistsOnAnotherSheet(_activeUIDoc, activeDraftingView);
                    try
                    {
                        LOG.Debug("(activeDraftingView != null) - Calling PromptToPlaceViewOnSheet on activeDraftingView. Name:" + activeDraftingView.Name);

                        var sheetPlaced = _activeUIDoc.GetSheetWithPlacedView(activeDraftingView);

                        if (sheetPlaced != null && hasSheetWithCopy)
                        {
                            var matchingViewport = sheetPlaced.GetAllViewports().Select(x => _activeUIDoc.GetElement(x) as Viewport).ToList().FirstOrDefault(x => x.ViewId == activeDraftingView.Id);

                            if (matchingViewport != null)
                            {
                                // The viewport is deleted in its own transaction. A failure is
                                // rolled back and logged, so the placement prompt is still
                                // attempted.
                                using (var tx = new Transaction(_activeUIDoc, "AVAIL Remove existing view from sheet"))
                                {
                                    tx.Start();
                                    try
                                    {
                                        _activeUIDoc.Delete(matchingViewport.Id);
                                        tx.Commit();
                                    }
                                    catch (Exception e)
                                    {
                                        LOG.Error(e);
                                        tx.RollBack();
                                    }
                                }
                            }
                        }

                        // The placement prompt is offered only when the active view is a sheet.
                        // Afterwards, any open view window for the drafting view is closed.
                        if (uiDocument.ActiveView is ViewSheet)
                        {
                            Track("Drafting Views", "Place", activeDraftingView.Name, 1, activeDraftingView.Name);

                            uiDocument.PromptToPlaceViewOnSheet(activeDraftingView, hasSheetWithCopy);

                            uiDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId == activeDraftingView.Id)?.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        LOG.Error("Failed to place view in sheet - ERROR ", ex);
                    }
                }
                else
                {
                    // A new copy is made only when ContainsReferenceElements is false for the
                    // source view.
                    if (draftingView != null && !draftingView.ContainsReferenceElements())
                    {
                        LOG.Debug($"(draftingView != null && !referencedElementIds.Any()) - Calling DuplicateDraftingViews on Drafting View '{draftingView.Name}'");

                        var results = DuplicateViewUtils.DuplicateDraftingViews(_fromDocument, new List<ViewDrafting> { draftingView }, uiDocument.Document);

                        if (results.Any())
                        {
                            // Each source-to-copy pair goes into the view model's mapping. Any
                            // dragged item whose id is a key then records its copy id and becomes
                            // Exists.
                            foreach (var kvp in results)
                            {
                                _viewModel.TryAddNewItemMapping(kvp.Key, kvp.Value);
                            }

                            foreach (var matchingListItem in draggedViews)
                            {
                                if(results.ContainsKey(matchingListItem.Id))
                                {
                                    var copyId = results[matchingListItem.Id];
                                    matchingListItem.CurrentCopiedId = copyId;
                                    matchingListItem.ItemStatus = ItemStatus.Exists;
                                }
                            }

                            Track("Drafting Views", "Load", draftingView.Name, 1, draftingView.Name);
                        }
                    }
                }
            }
            else if (draftingViews.Any())
            {
                // With several views, all of them are copied in one call. _activeUIDoc is the same
                // document as uiDocument.Document here.
                var results = DuplicateViewUtils.DuplicateDraftingViews(_fromDocument, draftingViews, _activeUIDoc);
                if (results.Any())
                {
                    foreach (var kvp in results)
                    {
                        _viewModel.TryAddNewItemMapping(kvp.Key, kvp.Value);
                    }

                    foreach (var matchingListItem in draggedViews)
                    {
                        if(results.ContainsKey(matchingListItem.Id))
                        {
                            var copyId = results[matchingListItem.Id];
                            matchingListItem.CurrentCopiedId = copyId;
                            matchingListItem.ItemStatus = ItemStatus.Exists;
                        }
                    }

                    foreach (var draftingView in draftingViews)
                    {
                        Track("Drafting Views", "Load", draftingView.Name, 1, draftingView.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Picks which list's selection counts as dragged. On the Harvest tab, the item type
        /// chooses the list: drafting views, view templates and legends use Views, schedules use
        /// Schedules, and sheets use Sheets. For ViewsOnSheets, the selected children of the
        /// dragged item's parent are used. Other tabs give an empty list.
        /// </summary>
        private IEnumerable<ItemViewModel> GetDraggedViews(ItemViewModel draggedItem)
        {
            var draggedViews = new List<ItemViewModel>();

            var view = _viewModel.SelectedTab;

            if (_viewModel.SelectedTab == TabContentType.Harvest)
            {
                if (draggedItem.ItemType == ItemType.DraftingView || draggedItem.ItemType == ItemType.ViewTemplate || draggedItem.ItemType == ItemType.Legend)
                {
                    view = TabContentType.Views;
                }
                else if (draggedItem.ItemType == ItemType.Schedule)
                {
                    view = TabContentType.Schedules;
                }
                else if (draggedItem.ItemType == ItemType.Sheet)
                {
                    view = TabContentType.Sheets;
                }
            }

            if (view == TabContentType.Views)
            {
                try
                {
                    draggedViews = _viewModel.Views.ListItems.Where(x => x.IsSelected).ToList();
                }
                catch (Exception e)
                {
                    LOG.Error("Failed to get selected views - ERROR ", e);
                }
            }
            else if (view == TabContentType.Schedules)
            {
                try
                {
                    draggedViews = _viewModel.Schedules.ListItems.Where(x => x.IsSelected).ToList();
                }
                catch (Exception e)
                {
                    LOG.Error("Failed to get selected views - ERROR ", e);
                }
            }
            else if (view == TabContentType.ViewsOnSheets)
            {
                if (draggedItem.Parent != null)
                {
                    try
                    {
                        // The parent is cast to ItemViewModel. Any exception from reading the
                        // selection is logged, and the empty list is returned.
                        draggedViews = ((ItemViewModel)draggedItem.Parent).Children.Where(x => x.IsSelected).ToList();
                    }
                    catch (Exception e)
                    {
                        LOG.Error("Failed to get selected views of sheet - ERROR ", e);
                    }
                }
            }

            return draggedViews;
        }

        /// <summary>
        /// Finds the source legend by the dragged item's id and a target legend by any dragged
        /// title. It copies the source legend when possible, and then, if the active view is a
        /// sheet, prompts placement of the target legend. Finally it switches that legend's
        /// viewport to a "No Title" type.
        /// </summary>
        private void DropLegend(UIDocument uiDocument)
        {
            var activeView = uiDocument.ActiveView;

            var draggedLegends = GetDraggedViews(_draggedItem).Where(x => x.ItemType == ItemType.Legend);

            var toLegendView = _fromDocument.GetLegend(x => x.Id == _draggedItem.Id);
            var existingLegendView = uiDocument.Document.GetLegend(x => draggedLegends.Select(o => o.ItemTitle).Contains(x.Name));

            var activeSheetCanHaveView = false;
            var isNameApplicable = false;

            if (existingLegendView != null)
            {
                // If a legend with the same name already exists in the target,
                // RevitService.AlertViewMatchesByName decides what happens. A false result makes
                // the existing legend placeable. The result is also passed to DuplicateLegend.
                isNameApplicable = RevitService.AlertViewMatchesByName(uiDocument.Document, toLegendView, true);

                if (!isNameApplicable)
                {
                    activeSheetCanHaveView = true;
                }
            }

            if (toLegendView != null)
            {
                var results = DuplicateViewUtils.DuplicateLegend(_fromDocument, toLegendView, uiDocument.Document, isNameApplicable);

                if (results.Any())
                {
                    Track("Legends", "Load", toLegendView.Name, 1, toLegendView.Name);

                    activeSheetCanHaveView = true;
                    // After a successful copy, existingLegendView refers to the new copy, which is
                    // then the view that gets placed.
                    existingLegendView = (uiDocument.Document.GetElement(results[toLegendView.Id]) as View);
                }
            }

            if (activeSheetCanHaveView)
            {
                //Check for earlier revit versions so we do not duplicate - not supported
                if (!RevitApp.IsSafeRevitVersion())
                {
                    var alertView = (Window)new UpgradeRevitAlertView();
                    alertView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    alertView.ShowDialog();
                    return;
                }

                // The list item may match by its own id or by a stored copied id equal to the
                // source legend id.
                var currentItem = _viewModel.Views.ListItems.FirstOrDefault(x => x.Id == toLegendView.Id || (x.TryGetCopiedId(out var copiedId) && copiedId == toLegendView.Id));

                if (currentItem != null)
                {
                    currentItem.CurrentCopiedId = existingLegendView.Id;
                    currentItem.ItemStatus = ItemStatus.Exists;
                    _viewModel.TryAddNewItemMapping(_draggedItem.Id, existingLegendView.Id);

                    // Legends can sit on several sheets, so only a viewport on the current sheet
                    // is removed before the prompt.
                    var hasSheetWithCopy = RevitService.AlertViewExistsOnCurrentSheet(_activeUIDoc, existingLegendView);

                    try
                    {
                        LOG.Debug("(activeLegendView != null) - Calling PromptToPlaceViewOnSheet on activeLegendView. Name:" + existingLegendView.Name);

                        var sheetsPlaced = _activeUIDoc.GetSheetsWithPlacedView(existingLegendView);

                        if (hasSheetWithCopy)
                        {
                            var current = uiDocument.ActiveView;

                            if (current is ViewSheet curentSheet && sheetsPlaced.Any(x => x.Id == curentSheet.Id))
                            {
                                var matchingViewport = curentSheet.GetAllViewports().Select(x => _activeUIDoc.GetElement(x) as Viewport).FirstOrDefault(x => x.ViewId == existingLegendView.Id);

                                if (matchingViewport != null)
                                {
                                    using (var tx = new Transaction(_activeUIDoc, "AVAIL Remove existing view from sheet"))
                                    {
                                        tx.Start();
                                        try
                                        {
                                            _activeUIDoc.Delete(matchingViewport.Id);
                                            tx.Commit();
                                        }
                                        catch (Exception e)
                                        {
                                            LOG.Error(e);
                                            tx.RollBack();
                                        }
                                    }
                                }
                            }
                        }

                        if (uiDocument.ActiveView is ViewSheet)
                        {
                            uiDocument.PromptToPlaceViewOnSheet(existingLegendView, hasSheetWithCopy);

                            uiDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId == existingLegendView.Id)?.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        LOG.Error("Failed to place legend on sheet - ERROR ", ex);
                    }
                    finally
                    {
                        // The finally block runs after the prompt, whether it ended normally or by
                        // exception. It looks for any target sheet holding the legend, so the
                        // sheet found may be one where the legend was placed earlier.
                        try
                        {
                            var sheetPlaced = uiDocument.Document.GetSheet(x => x.GetAllPlacedViews().Contains(existingLegendView.Id));

                            if (sheetPlaced != null)
                            {
                                Track("Legends", "Place", existingLegendView.Name, 1, existingLegendView.Name);

                                SetLegendViewport(uiDocument, sheetPlaced, existingLegendView);
                            }
                        }
                        catch (Exception e)
                        {
                            LOG.Error("Failed to track placement of view on sheet - ERROR ", e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the viewport on the given sheet that shows the legend. It then gives that viewport
        /// a "No Title" viewport type, chosen in this order: an existing type in the target, a copy
        /// of the source type, or a newly created type.
        /// </summary>
        private void SetLegendViewport(UIDocument uiDocument, ViewSheet placedSheet, View activeLegendView)
        {
            var addedElementId = placedSheet
                .GetAllViewports().FirstOrDefault(x => ((Viewport)uiDocument.Document.GetElement(x)).ViewId == activeLegendView.Id);
            if (addedElementId != null)
            {

                if (uiDocument.Document.GetElement(addedElementId) is Viewport vpt)
                {
                    using (var tx = new TransactionGroup(uiDocument.Document, "AVAIL Change Viewport Type"))
                    {
                        tx.Start();

                        ElementType vpTypeToApply = null;

                        var origViewportType = _fromDocument.GetViewportType(x => x.Name == "No Title");
                        var toViewportType = uiDocument.Document.GetViewportType(x => x.Name == "No Title");

                        if (toViewportType != null)
                        {
                            vpTypeToApply = toViewportType;
                        }
                        else if (origViewportType != null)
                        {
                            vpTypeToApply = DuplicateViewUtils.DuplicateViewportType(_fromDocument, origViewportType, uiDocument.Document);
                        }
                        else
                        {
                            vpTypeToApply = DuplicateViewUtils.TryCreateViewportType(uiDocument.Document, "No Title");
                        }

                        if (vpTypeToApply != null)
                        {
                            DuplicateViewUtils.SetViewportType(uiDocument.Document, vpt, vpTypeToApply);
                        }

                        // Assimilate merges the inner transactions into a single undo entry named
                        // after the group.
                        tx.Assimilate();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the selected view templates, updates the matching Views list items and their id
        /// mappings, and reports the result in a dialog. The dialog appears only when at least one
        /// template was copied.
        /// </summary>
        private void DropViewTemplate(UIDocument uiDocument)
        {
            var draggedViews = GetDraggedViews(_draggedItem);

            var viewTemplates =
                _fromDocument.GetViewTemplates(x => draggedViews.Select(o => o.Id).Contains(x.Id));

            if (viewTemplates.Any())
            {
                var results = DuplicateViewUtils.DuplicateViewTemplates(_fromDocument, viewTemplates, uiDocument.Document);
                if (results.Count > 0)
                {
                    foreach (var viewTemplate in viewTemplates)
                    {
                        var model = _viewModel.Views.ListItems.FirstOrDefault(x => x.Id == viewTemplate.Id);
                        if (model != null && results.ContainsKey(model.Id))
                        {
                            var copyId = results[model.Id];
                            model.CurrentCopiedId = copyId;
                            model.ItemStatus = ItemStatus.Exists;
                            _viewModel.TryAddNewItemMapping(viewTemplate.Id, copyId);
                        }
                    }

                    // The message counts dragged items, not copies. For example, three selected
                    // items with the first titled "Plan" give: View Template "Plan" and 2 items
                    // successfully loaded!
                    var container = "View Template \"" + draggedViews.First().ItemTitle + "\" ";

                    container +=
                        draggedViews.Count() > 1 ?
                            $"and {draggedViews.Count() - 1} items successfully loaded!" :
                            "successfully loaded!";

                    var dialog = new TaskDialog("View Templates Import")
                    {
                        MainInstruction = container,
                        CommonButtons = TaskDialogCommonButtons.Close,
                        DefaultButton = TaskDialogResult.Close
                    };

                    dialog.Show();
                }
            }
        }

        /// <summary>
        /// Matches the source schedule and the target schedule by any dragged title. It copies the
        /// source schedule only when the target has no schedule with a dragged name; otherwise it
        /// reuses the target one. Placement on a sheet is left to OnScheduleIdling.
        /// </summary>
        private void DropSchedule(UIDocument uiDocument)
        {
            var activeView = uiDocument.ActiveView;

            var draggedViews = GetDraggedViews(_draggedItem).ToList();

            var existingSchedule = _fromDocument.GetSchedule(x => draggedViews.Select(o => o.ItemTitle).Contains(x.Name));

            _activeSchedule = uiDocument.Document.GetSchedule(x => draggedViews.Select(o => o.ItemTitle).Contains(x.Name));

            bool validSchedule = false;

            if (existingSchedule != null && _activeSchedule == null)
            {
                // The transaction group opens on the source document, not the target. The inner
                // transaction deletes the first Revit link type in the source only while the copy
                // runs, and the finally rollback restores it.
                using (var txg = new TransactionGroup(_fromDocument, "AVAIL Load Schedules"))
                {
                    txg.Start();
                    try
                    {
                        using (var t = new Transaction(_fromDocument, "AVAIL Temporarily Remove Links"))
                        {
                            t.Start();
                            try
                            {
                                var revitLinkType = _fromDocument.GetRevitLinks().FirstOrDefault();

                                if (revitLinkType != null)
                                {
                                    _fromDocument.Delete(revitLinkType.Id);
                                }

                                var fromScheduleIds = new List<ViewSchedule> { existingSchedule }.Select(x => x.Id);

                                var list = new List<ViewSchedule> {existingSchedule};

                                var results = DuplicateViewUtils.DuplicateSchedules(_fromDocument, list, uiDocument.Document);

                                // The schedule counts as valid, and the load is tracked, as soon
                                // as DuplicateSchedules returns, even if the results are empty.
                                validSchedule = true;
                                Track("Schedules", "Load", existingSchedule.Name, 1, existingSchedule.Name);

                                //Replace all instances of original host document's viewschedules with the new instance loaded into the host document
                                if (results.Count > 0)
                                {
                                    // Only pairs keyed by the dragged schedule's source id update
                                    // list items and mappings.
                                    foreach (var kvp in results.Where(x => fromScheduleIds.Contains(x.Key)))
                                    {
                                        var fromId = kvp.Key;
                                        var copiedId = kvp.Value;

                                        var viewForSchedule = _viewModel.Schedules.ListItems.FirstOrDefault(x => x.Id == fromId);
                                        if (viewForSchedule != null)
                                        {
                                            viewForSchedule.CurrentCopiedId = copiedId;
                                            viewForSchedule.ItemStatus = ItemStatus.Exists;
                                            _viewModel.TryAddNewItemMapping(fromId, copiedId);
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                LOG.Error("Error on duplicating schedule. - ERROR ", e);
                            }
                            finally
                            {
                                t.RollBack();
                            }
                        }

                        txg.Assimilate();
                    }
                    catch
                    {
                        txg.RollBack();
                    }
                }
            }
            else
            {
                // On this path existingSchedule now refers to the target schedule, so the list
                // lookup below compares item ids with a target id.
                existingSchedule = _activeSchedule;
                validSchedule = true;
            }

            if (validSchedule)
            {
                if (!RevitApp.IsSafeRevitVersion())
                {
                    var alertView = (Window)new UpgradeRevitAlertView();
                    alertView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    alertView.ShowDialog();
                    return;
                }

                // The target is searched again by name so that _activeSchedule points at the copy
                // just made.
                _activeSchedule = uiDocument.Document.GetSchedule(x => draggedViews.Select(o => o.ItemTitle).Contains(x.Name));
                var current = _viewModel.Schedules.FirstOrDefault(x => x.Id == existingSchedule.Id);
                if (current != null)
                {
                    current.CurrentCopiedId = _activeSchedule.Id;
                    current.ItemStatus = ItemStatus.Exists;
                }
                // Subscribing to Idling defers placement until Revit is idle after this drop. The
                // handler unsubscribes itself on its first call, so it runs once per subscription.
                RevitApp.UIControlledApplication.Idling += OnScheduleIdling;
            }
        }

        /// <summary>
        /// Runs on Revit's Idling event. It unsubscribes, closes any open window of the schedule,
        /// and then, only if the active view is exactly a ViewSheet, places the schedule at a point
        /// the user picks. Template schedules are not placed; a failure dialog is shown instead.
        /// </summary>
        private void OnScheduleIdling(object sender, IdlingEventArgs e)
        {
            try
            {
                RevitApp.UIControlledApplication.Idling -= OnScheduleIdling;

                RevitApp.UIApplication.ActiveUIDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId == _activeSchedule.Id)?.Close();

            }
            catch (Exception ex)
            {
                LOG.Error("Failed to place schedule on sheet - ERROR ", ex);
            }


            if (_activeSchedule != null && _activeUIDoc.ActiveView.GetType() == typeof(ViewSheet))
            {
                if (_activeSchedule.IsTemplate)
                {

                    var view = (Window)new FailedSchedulePlacementView();
                    view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    view.ShowDialog();
                }
                else
                {
                    try
                    {
                        using (Transaction tx = new Transaction(_activeUIDoc, "AVAIL Placing schedule instance on sheet"))
                        {
                            tx.Start();
                            try
                            {
                                // PickPoint waits for the user to click while the transaction is
                                // open. If the pick is cancelled or fails, the transaction is
                                // rolled back and the outer catch logs the error.
                                XYZ insertionPoint = RevitApp.UIApplication.ActiveUIDocument.Selection.PickPoint();

                                ScheduleSheetInstance.Create(_activeUIDoc, _activeUIDoc.ActiveView.Id, _activeSchedule.Id, insertionPoint);

                                Track("Schedules", "Place", _activeSchedule.Name, 1, _activeSchedule.Name);

                                tx.Commit();
                            }
                            catch (Exception ex)
                            {
                                tx.RollBack();
                                throw ex;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LOG.Error("Failed to place schedule in sheet. ERROR ", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the first selected group item, the copyable group types in the source and all group
        /// types in the target. A type already copied by an earlier drop is reused; otherwise the
        /// type is copied along with its attached detail group types. The result is posted for
        /// placement.
        /// </summary>
        private void DropGroup(UIDocument uiDocument)
        {
            var selectedGroupItem = _viewModel.Groups.SelectedListItems.Cast<ItemViewModel>().FirstOrDefault();
            var fromGroupTypes = _fromDocument.GetGroups(x => x.CanBeCopied);

            var toGroupTypes = uiDocument.Document.GetGroups();

            // CurrentCopiedId links the item to a group type copied earlier. A match means no new
            // copy is made.
            var matchingInDraggedProject = toGroupTypes.FirstOrDefault(g =>
                g.Id == selectedGroupItem.CurrentCopiedId);

            GroupType newGroupType = null;

            if (fromGroupTypes != null && selectedGroupItem != null)
            {
                var groupType = fromGroupTypes.FirstOrDefault(g =>
                    selectedGroupItem.Id == g.Id);

                if (groupType != null)
                {
                    var elemToCopy = new List<ElementId> { groupType.Id };

                    // Attached detail group types are copied along with the model group type, so
                    // the copy keeps its attached details.
                    var attachedElements = groupType.GetAvailableAttachedDetailGroupTypeIds();

                    if (attachedElements.Count > 0)
                    {
                        elemToCopy.AddRange(attachedElements);
                    }

                    ICollection<ElementId> newElementIds = new List<ElementId>();

                    var isCopied = false;
                    using (var tx = new Transaction(uiDocument.Document, "AVAIL Copying Groups"))
                    {
                        tx.Start();

                        if (matchingInDraggedProject == null)
                        {
                            var cpOptions = new CopyPasteOptions();
                            cpOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                            newElementIds = ElementTransformUtils.CopyElements(_fromDocument, elemToCopy, uiDocument.Document, Transform.Identity, cpOptions);
                            isCopied = true;
                        }
                        else
                        {
                            newElementIds.Add(matchingInDraggedProject.Id);
                        }

                        // The transaction commits only when there is at least one id; otherwise it
                        // is rolled back and the failure is logged.
                        if (newElementIds.Count > 0)
                        {
                            newGroupType = toGroupTypes.FirstOrDefault(g => g.Id == newElementIds.First());

                            if (isCopied)
                            {
                                Track("Groups", "Load", newGroupType.Name, 1, newGroupType.Name);
                            }

                            tx.Commit();
                        }
                        else
                        {
                            LOG.Error($"Failed to copy groups to project. File: {_fromDocument.PathName}, Group: {groupType.Name}, GroupId:{groupType.Id}");
                            tx.RollBack();
                        }
                    }

                    if (newGroupType != null)
                    {
                        uiDocument.PostRequestForElementTypePlacement(newGroupType);

                        // Status, copy id and mapping are updated only for a fresh copy. Reusing
                        // an earlier copy only posts the placement request.
                        if (isCopied)
                        {
                            selectedGroupItem.ItemStatus = ItemStatus.Exists;
                            selectedGroupItem.CurrentCopiedId = newGroupType.Id;
                            _viewModel.TryAddNewItemMapping(selectedGroupItem.Id, newGroupType.Id);
                            Track("Groups", "Place", newGroupType.Name, 1, newGroupType.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the first selected assembly item and finds the source assembly instance whose type
        /// name equals its title. It copies that instance into the target with warnings suppressed,
        /// posts its assembly type for placement, and publishes ShowInstanceNavigator with the type
        /// id.
        /// </summary>
        private void DropAssembly(UIDocument uiDocument)
        {
            LOG.Debug($"CopyAssemblies started on File: {_viewModel.Filename}");
            var selectedItemModels = _viewModel.Assemblies.SelectedListItems.Cast<ItemViewModel>().ToList();

            var selectedItemModel = selectedItemModels.FirstOrDefault();

            var fromAssemblies = _fromDocument.GetAssemblyInstances();

            var elemToCopy = new List<ElementId>();

            if (fromAssemblies != null)
            {
                try
                {
                    var assemblyToAdd = fromAssemblies.FirstOrDefault(s => selectedItemModel.ItemTitle == s.AssemblyTypeName);

                    if (assemblyToAdd != null)
                    {
                        elemToCopy.Add(assemblyToAdd.Id);
                    }

                    var cpOptions = new CopyPasteOptions();

                    cpOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                    ICollection<ElementId> newElementIds = null;

                    // Application_FailuresProcessing is attached only for the copy. Detaching with
                    // a new delegate built from the same method and instance works because
                    // delegates with the same target and method compare equal.
                    _fromDocument.Application.FailuresProcessing += new EventHandler<FailuresProcessingEventArgs>(Application_FailuresProcessing);

                    using (var tx1 = new Transaction(uiDocument.Document, "AVAIL Dropping Assemblies"))
                    {
                        tx1.Start();
                        try
                        {
                            newElementIds = ElementTransformUtils.CopyElements(_fromDocument, elemToCopy, uiDocument.Document, Transform.Identity, cpOptions);

                            tx1.Commit();

                            Track("Assemblies", "Load", selectedItemModel.ItemTitle, 1, selectedItemModel.ItemTitle);
                        }
                        catch (Exception ex)
                        {
                            tx1.RollBack();
                            LOG.Error("Failed to load assembly into active project. ERROR ", ex);
                        }
                    }

                    _fromDocument.Application.FailuresProcessing -= new EventHandler<FailuresProcessingEventArgs>(Application_FailuresProcessing);

                    if (newElementIds.Count > 0)
                    {
                        // The copied assembly is found by one of the new ids, or by a type name
                        // equal to the item title.
                        var foundAssemblyInstance = uiDocument.Document.GetAssemblyInstance(x => newElementIds.Contains(x.Id) || x.AssemblyTypeName == selectedItemModel.ItemTitle);

                        if (foundAssemblyInstance != null)
                        {
                            AssemblyType assemblyType = uiDocument.Document.GetElement(foundAssemblyInstance.GetTypeId()) as AssemblyType;
                            uiDocument.PostRequestForElementTypePlacement(assemblyType);

                            Track("Assemblies", "Place", selectedItemModel.ItemTitle, 1, selectedItemModel.ItemTitle);

                            AVAIL.Infrastructure.Events.EventAggregator.GetEvent<ShowInstanceNavigator>()
                                .Publish(new ShowInstanceNavigatorEventArgs
                                {
                                    UIApplication = RevitApp.UIApplication,
                                    ElementId = assemblyType.Id
                                });
                        }
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error($"CopyAssemblies failed. File: {_fromDocument.PathName}, Assembly:{selectedItemModel.ItemTitle} - ERROR", ex);
                }
            }
        }

        /// <summary>
        /// Copies the first selected material, matched by name, into the target. When the target
        /// already has a material with that name, the copy is renamed and given a duplicate of the
        /// existing material's appearance asset. A null source material list ends the method early.
        /// </summary>
        private void DropMaterial(UIDocument uiDocument)
        {
            var toDocument = uiDocument.Document;

            var selectedItemModels = _viewModel.Materials.SelectedListItems.Cast<ItemViewModel>().ToList();

            var selectedItemModel = selectedItemModels.FirstOrDefault();

            var fromMaterials = _fromDocument.GetMaterials();
            var toMaterials = toDocument.GetMaterials();

            var elemToCopy = new List<ElementId>();

            if (fromMaterials == null) return;

            try
            {
                var materialToAdd = fromMaterials.FirstOrDefault(s => s.Name == selectedItemModel.ItemTitle);

                var matchingMaterial =
                    toMaterials.FirstOrDefault(s => s.Name == selectedItemModel.ItemTitle);

                if (materialToAdd != null)
                {
                    elemToCopy.Add(materialToAdd.Id);
                }

                var cpOptions = new CopyPasteOptions();
                cpOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                ICollection<ElementId> newMaterialIds = null;

                _fromDocument.Application.FailuresProcessing += new EventHandler<FailuresProcessingEventArgs>(Application_FailuresProcessing);

                using (Transaction subT = new Transaction(toDocument, "Copying Material"))
                {
                    subT.Start();

                    try
                    {
                        newMaterialIds = ElementTransformUtils.CopyElements(_fromDocument, elemToCopy, toDocument, Transform.Identity, cpOptions);

                        // For example, if "Concrete" already exists in the target, the copy
                        // becomes "Concrete (1)" and receives a new asset, also named "Concrete
                        // (1)", duplicated from the existing material's asset.
                        if(matchingMaterial != null)
                        {
                            var oldIds = matchingMaterial.AppearanceAssetId;

                            var currAsset = uiDocument.Document.GetElement(oldIds) as AppearanceAssetElement;

                            var newAsset = currAsset?.Duplicate(selectedItemModel.ItemTitle + " (1)");

                            var newMat = uiDocument.Document.GetElement(newMaterialIds.First()) as Material;

                            newMat.Name = selectedItemModel.ItemTitle + " (1)";

                            if (newAsset != null)
                            {
                                newMat.AppearanceAssetId = newAsset.Id;
                            }
                        }

                        subT.Commit();

                        Track("Materials", "Load", selectedItemModel.ItemTitle, 1, selectedItemModel.ItemTitle);
                    }
                    catch (Exception ex)
                    {
                        subT.RollBack();
                        LOG.Error("Failed to copy material into active project. ERROR - ", ex);
                    }
                }

                _fromDocument.Application.FailuresProcessing -= new EventHandler<FailuresProcessingEventArgs>(Application_FailuresProcessing);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }


        /// <summary>
        /// Accepts any three-element object array and unpacks it into the same fields as Execute.
        /// For a drafting view dropped in a project file, whether the active view is a sheet is
        /// only logged; it does not change the result.
        /// </summary>
        public bool CanExecute(UIDocument document, object data, ElementId dropViewId)
        {
            LOG.Debug("CanExecute - validating execute");

            var uiDoc = document.Document;

            var dataObjects = data as object[];

            if (dataObjects is {Length: 3})
            {
                _viewModel = dataObjects[0] as ContentModeViewModel;
                _fromDocument = dataObjects[1] as Document;
                _draggedItem = dataObjects[2] as ItemViewModel;

                if (_viewModel.FileType == RevitFileType.Project && _draggedItem.ItemType == ItemType.DraftingView)
                {
                    var activeViewIsSheet = uiDoc.ActiveView.GetType() == typeof(ViewSheet);
                    LOG.Debug($"CanExecute - (activeUIDoc.ActiveView.GetType() == typeof(ViewSheet)) returned {activeViewIsSheet}");
                }

                return true;
            }
            LOG.Debug("CanExecute - Invalid object data and returning false");

            return false;
        }

        /// <summary>
        /// Runs during failure processing while a copy is in progress. It deletes every warning,
        /// clears failures after a rollback and turns off forced modal handling. Errors are not
        /// resolved here.
        /// </summary>
        private void Application_FailuresProcessing(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor fa = e.GetFailuresAccessor();
            fa.DeleteAllWarnings(); //FailuresAccessor.DeleteAllWarnings() will delete any warnings that are created during the processing of native API calls. 
            FailureHandlingOptions failureHandlingOptions = fa.GetFailureHandlingOptions();
            failureHandlingOptions.SetClearAfterRollback(true);
            failureHandlingOptions.SetForcedModalHandling(false);
            fa.SetFailureHandlingOptions(failureHandlingOptions);
        }

        /// <summary>
        /// Builds one analytics activity and sends it through the plugin service together with the
        /// view model's ContentDto. Project details start as "Unknown" and an empty GUID, and any
        /// exception while reading them is ignored. A send failure is logged, not rethrown. A null
        /// label is sent as an empty string.
        /// </summary>
        private void Track(string category, string action, string label, int value = 1, string elementName = null, string custom = null, bool isUserActivity = true, string elementId = null)
        {
            var projectNumber = "Unknown";
            var projectId = System.Guid.Empty.ToString();
            var projectName = "Unknown";
            var documentType = DocumentType.Other;

            try
            {
                projectName = _activeUIDoc.Title;
                documentType = _activeUIDoc.GetDocumentType();

                if (_activeUIDoc.ProjectInformation != null)
                {
                    projectNumber = _activeUIDoc.ProjectInformation.Number;
                    projectId = _activeUIDoc.ProjectInformation.UniqueId;
                    // The project information name replaces the document title read above, so a
                    // document with a project name reports that name instead of its title.
                    projectName = _activeUIDoc.ProjectInformation.Name;
                }
            }
            catch { }

            // This lookup runs outside the try. A project id stored in the document's schema takes
            // precedence over the ProjectInformation unique id.
            if (AvailRevitSchema.TryGetProjectId(_activeUIDoc, out var proguid))
            {
                projectId = proguid.ToString();
            }

            try
            {
                var activity = new Hydrogen.Net.Core.Models.Analytics.PluginEventActivity(
                    action,
                    category,
                    label ?? string.Empty,
                    value,
                    isUserActivity
                    )
                {
                    SourceMode = "Content Mode",
                    ProjectUniqueID = projectId,
                    ProjectName = projectName,
                    ProjectNumber = projectNumber,
                    ElementName = elementName,
                    PluginCustom = custom
                };

                activity.SetCustomDimension(AVAIL.Infrastructure.Analytics.Enums.Dimension.DocumentType, documentType.ToString());
                activity.SetCustomDimension(AVAIL.Infrastructure.Analytics.Enums.Dimension.BuildingGuid, DocumentExtensions.GetIfcGuid(_activeUIDoc));
                activity.SetCustomDimension(AVAIL.Infrastructure.Analytics.Enums.Dimension.TemplateName, elementId);

                SendAnalyticsEventArgs args = new SendAnalyticsEventArgs()
                {
                    Content = _viewModel.ContentDto,
                    Activity = activity
                };

                _pluginService.SendAnalyticsHandler(args);
            }
            catch (Exception e)
            {
                LOG.Error($"Failed to send analytics event - C:{category} : A:{action} : L:{label} : V:{value} - ERROR ", e);
            }
        }

        /// <summary>
        /// ShowDialog is modal, so the drop method that called it waits until the user closes the
        /// alert.
        /// </summary>
        private void ShowFamilyPlacementAlert(Family family)
        {
            var view = new FailedPlacementView(family.Name);
            view.ShowDialog();
        }
    }
}
