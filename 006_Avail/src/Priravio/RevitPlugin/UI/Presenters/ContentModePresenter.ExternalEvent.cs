/*
 * Keeps the content-mode presenter in step with Revit by reacting to application, document and
 * view events, updating the view model's document mapping, item statuses and thumbnails. OnIdling
 * runs on the first idle tick, stores the UIApplication and calls RegisterEvents, which creates
 * four external events and subscribes the handlers; UnregisterEvents disposes those events and
 * removes the same subscriptions. The handlers share the _hasDragged, _isLoadingAsGroup and
 * _currentActiveView fields with flags on RevitApp, and CanReload reads them to hold off remapping
 * during a load, a busy view model or a drag. Work that changes the model is queued by raising
 * external events instead of running inside the event handlers. On application close, copied
 * fabrication part files and a temporary services folder are removed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.RevitExternalEventHandlers;
using Avail.RevitPlugin.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Avail.RevitPlugin.UI.Enums;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter
    {
        /// <summary>
        /// Creates the external events before subscribing to anything, so any handler that raises
        /// one finds it already set. If a step throws, the steps after it are skipped and the
        /// failure is only logged.
        /// </summary>
        private void RegisterEvents(UIApplication application)
        {
            try
            {
                // Each handler wraps a presenter method. Raising the event queues that method to
                // run later, when Revit can accept API calls that change the model.
                _postPlaceFileOnDragEvent = ExternalEvent.Create(new Avail.RevitPlugin.RevitExternalEventHandlers.ExternalEventHandler(PostPlaceFileOnDrag));
                _viewPlacementPromptedEvent = ExternalEvent.Create(new Avail.RevitPlugin.RevitExternalEventHandlers.ExternalEventHandler(ViewPlacementPrompted));
                _docChangedOnDragEvent = ExternalEvent.Create(new Avail.RevitPlugin.RevitExternalEventHandlers.ExternalEventHandler(DocumentChangedOnDrag));
                _restoreAlreadyLoadedPartsEvent = ExternalEvent.Create(new Avail.RevitPlugin.RevitExternalEventHandlers.ExternalEventHandler(RestoreAlreadyLoadedPartsOnTransaction));

                application.Application.DocumentChanged += Application_DocumentChanged;
                application.Application.DocumentOpened += ControlledApplication_DocumentOpened;
                application.Application.DocumentClosed += ControlledApplication_DocumentClosed;
                application.Application.DocumentOpening += ControlledApplication_DocumentOpening;
                application.Application.DocumentClosing += ControlledApplication_DocumentClosing;
                application.ViewActivating += ControlledApplication_ViewActivating;
                application.ViewActivated += ControlledApplication_ViewActivated;
                application.ApplicationClosing += ControlledApplication_ApplicationClosing;
            }
            catch (Exception ex)
            {
                LOG.Error($"Unable to register Events - ERROR ", ex);
            }
        }

        /// <summary>
        /// Each external event is disposed only if present and then set to null, so a second call
        /// does nothing to it. Removing a delegate that was never added is a no-op in C#, so the
        /// unsubscriptions also hold when RegisterEvents stopped partway.
        /// </summary>
        private void UnregisterEvents(UIApplication application)
        {
            if (_docChangedOnDragEvent != null)
            {
                _docChangedOnDragEvent.Dispose();
                _docChangedOnDragEvent = null;
            }

            if (_restoreAlreadyLoadedPartsEvent != null)
            {
                _restoreAlreadyLoadedPartsEvent.Dispose();
                _restoreAlreadyLoadedPartsEvent = null;
            }

            if (_postPlaceFileOnDragEvent != null)
            {
                _postPlaceFileOnDragEvent.Dispose();
                _postPlaceFileOnDragEvent = null;
            }

            if (_viewPlacementPromptedEvent != null)
            {
                _viewPlacementPromptedEvent.Dispose();
                _viewPlacementPromptedEvent = null;
            }

            application.Application.DocumentChanged -= Application_DocumentChanged;
            application.Application.DocumentOpened -= ControlledApplication_DocumentOpened;
            application.Application.DocumentClosed -= ControlledApplication_DocumentClosed;
            application.Application.DocumentOpening -= ControlledApplication_DocumentOpening;
            application.Application.DocumentClosing -= ControlledApplication_DocumentClosing;
            application.ViewActivating -= ControlledApplication_ViewActivating;
            application.ViewActivated -= ControlledApplication_ViewActivated;
            application.ApplicationClosing -= ControlledApplication_ApplicationClosing;

            // Also detaches the idle handler that turns collected placements into usage tracking.
            RevitApp.UIControlledApplication.Idling -= Application_IdleEvent;
        }

        /// <summary>
        /// Removes itself before doing anything else, so registration happens on one idle tick
        /// only. If the sender is not a UIApplication, nothing is registered, and this handler will
        /// not run again.
        /// </summary>
        private void OnIdling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            RevitApp.UIControlledApplication.Idling -= OnIdling;
            if (sender is Autodesk.Revit.UI.UIApplication app)
            {
                RevitApp.UIApplication = app;
                RegisterEvents(app);
            }
        }

        /// <summary>
        /// Deletes each copied fabrication part file that still exists, then empties the list. A
        /// failure on one file jumps to the catch, which skips the remaining files and the Clear.
        /// </summary>
        private void ControlledApplication_ApplicationClosing(object sender, Autodesk.Revit.UI.Events.ApplicationClosingEventArgs e)
        {
            try
            {
                foreach (var item in RevitApp.CopiedFabricationParts)
                {
                    if (System.IO.File.Exists(item))
                    {
                        System.IO.File.Delete(item);
                    }
                }
                RevitApp.CopiedFabricationParts.Clear();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }

            // Sits outside the try above, so the folder cleanup runs even when deleting the part
            // files failed.
            TryToDeleteTemporaryServicesFolder();
        }

        /// <summary>
        /// Reads TMP from the user-level environment, not from the process, and deletes the
        /// PRIRAVIOFabricationService folder under it recursively.
        /// </summary>
        private void TryToDeleteTemporaryServicesFolder()
        {
            try
            {
                var tempFolder = System.Environment.GetEnvironmentVariable("TMP", System.EnvironmentVariableTarget.User);
                var servicesFolder = System.IO.Path.Combine(tempFolder, "PRIRAVIOFabricationService");
                if (System.IO.Directory.Exists(servicesFolder))
                {
                    try
                    {
                        // Failures here, such as a locked file, are swallowed without logging. The
                        // outer catch logs other errors, such as Path.Combine throwing when TMP is
                        // unset and comes back null.
                        System.IO.Directory.Delete(servicesFolder, true);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void UpdateThumbnailsEventHandler(Events.AvailEvents.RefreshThumbnailsEventArgs args)
        {
            try
            {
                // Compares full path names, so a refresh raised for another open document leaves
                // this panel untouched.
                if (args.Document is null || ViewModel.PathName != args.Document.PathName)
                {
                    return;
                }

                // Rebuilds the thumbnail list first, because every lookup below reads
                // ViewModel.Thumbnails.
                ViewModel.Thumbnails = RevitThumbnail.BuildThumbnailList(args.Document, ViewModel.Title);
                foreach (var itemListViewModel in ViewModel.DetailItems)
                {
                    foreach (var itemViewModel in itemListViewModel.ListItems)
                    {
                        // The tab's content type picks the category name passed to the lookup. In
                        // the Families and Views tabs, items of other types keep their old image
                        // path.
                        switch (itemListViewModel.TabContentType)
                        {
                            case Enums.TabContentType.Families:
                                if (itemViewModel.ItemType == Enums.ItemType.Family)
                                {
                                    var element = args.Document.GetElement(itemViewModel.Id);
                                    itemViewModel.ImagePath = RevitThumbnail.FindFamilyImagePath(args.Document, ViewModel.Title, ViewModel.Thumbnails, "Families", element);
                                }
                                else if (itemViewModel.ItemType == Enums.ItemType.SystemFamily)
                                {
                                    var element = args.Document.GetElement(itemViewModel.Id);
                                    itemViewModel.ImagePath = RevitThumbnail.FindFamilyImagePath(args.Document, ViewModel.Title, ViewModel.Thumbnails, "System Families", element);
                                }
                                break;
                            case Enums.TabContentType.Views:
                                if (itemViewModel.ItemType == Enums.ItemType.DraftingView)
                                {
                                    var view = args.Document.GetElement(itemViewModel.Id) as ViewDrafting;
                                    itemViewModel.ImagePath = RevitThumbnail.FindViewImagePath(args.Document, ViewModel.Title, ViewModel.Thumbnails, "Drafting Views", view);
                                }
                                else if (itemViewModel.ItemType == Enums.ItemType.View)
                                {
                                    var view = args.Document.GetElement(itemViewModel.Id) as Autodesk.Revit.DB.View;
                                    itemViewModel.ImagePath = RevitThumbnail.FindViewImagePath(args.Document, ViewModel.Title, ViewModel.Thumbnails, "Views", view);
                                }
                                break;
                            case Enums.TabContentType.Sheets:
                                // Every item in the Sheets tab is looked up as a ViewSheet.
                                // Because the code uses "as", an element of another kind becomes
                                // null instead of throwing.
                                var sheet = args.Document.GetElement(itemViewModel.Id) as ViewSheet;
                                itemViewModel.ImagePath = RevitThumbnail.FindViewImagePath(args.Document, ViewModel.Title, ViewModel.Thumbnails, "Sheets", sheet);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Handles idle ticks while a placement prompt is active and element IDs have been
        /// collected by Application_DocumentChanged. For each sub-item with a copied ID, it counts
        /// the added family instances whose type has that ID and tracks one Place record with the
        /// count. For example, three instances of one copied type give a single Track call with
        /// quantity 3. Sub-items without a copied ID map to InvalidElementId and match nothing.
        /// </summary>
        private void Application_IdleEvent(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs args)
        {
            try
            {
                var app = sender as UIApplication;
                if (RevitApp.IsPromptingForFamily && RevitApp.AddedElementIds.Any())
                {
                    var doc = app.ActiveUIDocument.Document;
                    // Select is lazy, so GetElement runs again every time the sequence is
                    // enumerated, once per sub-item and again for Any, FirstOrDefault and Count.
                    var addedElements = RevitApp.AddedElementIds.Select(x => doc.GetElement(x));
                    foreach (var selectedItem in ViewModel.SubItemList.Select(x => x.TryGetCopiedId(out var copiedElementId) ? copiedElementId : ElementId.InvalidElementId))
                    {
                        var quantityOfChildFamilyTypes = addedElements.Where(x => x is FamilyInstance xFamilyType && xFamilyType.Symbol.Id == selectedItem).Cast<FamilyInstance>();
                        if (quantityOfChildFamilyTypes.Any())
                        {
                            var firstFamilyType = quantityOfChildFamilyTypes.FirstOrDefault();
                            Track("Family Types", "Place", firstFamilyType.Symbol.Name, quantityOfChildFamilyTypes.Count(), firstFamilyType.Symbol.Family.Name, null, true, firstFamilyType.Symbol.Family.Id.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                // Clearing in finally runs even when tracking threw, so the same placements are
                // not counted again on the next idle tick.
                if (RevitApp.IsPromptingForFamily && RevitApp.AddedElementIds.Any())
                {
                    RevitApp.AddedElementIds.Clear();
                }
            }
        }

        private void Application_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            try
            {
                var app = new UIApplication(sender as Autodesk.Revit.ApplicationServices.Application);
                var addedElements = e.GetAddedElementIds();
                e.GetModifiedElementIds();
                var deletedElements = e.GetDeletedElementIds();

                // During a group load, any addition queues the view-placement handler.
                if (_isLoadingAsGroup && addedElements.Count > 0)
                {
                    _viewPlacementPromptedEvent.Raise();
                }

                // A tab value of zero is handled the same way as Families.
                if (ViewModel.SelectedTab == Enums.TabContentType.Families || ViewModel.SelectedTab == 0) //For Families Tab
                {
                    // While the prompt is active, added IDs are collected for the idle handler.
                    // Clearing _hasDragged lets CanReload allow remapping again.
                    if (RevitApp.IsPromptingForFamily)
                    {
                        RevitApp.AddedElementIds.AddRange(addedElements);
                        _hasDragged = false;
                    }
                    else if (_hasDragged)
                    {
                        // After a drag outside a prompt, collected IDs are stale, so they are
                        // dropped.
                        RevitApp.AddedElementIds.Clear();
                    }
                }
                else if (ViewModel.SelectedTab == Enums.TabContentType.Assemblies)
                {
                    if (RevitApp.IsPromptingForFamily)
                    {
                        // Runs only when the presenter holds new element IDs and this change added
                        // elements.
                        if (_newElementIds.Any() && addedElements.Any())
                        {
                            // The failure handler is detached here. Escape is then sent to Revit's
                            // main window, and the drag handler is queued to finish the work in an
                            // API context.
                            RevitApp.UIApplication.Application.FailuresProcessing -= Application_FailuresProcessing;

                            var assemblies = app.ActiveUIDocument.Document.GetAssemblyInstances(null).ToList();
                            var asmMatchOnNewElements = assemblies.FirstOrDefault(x => _newElementIds.Contains(x.Id));
                            var asmMatchOnAddedElements = assemblies.FirstOrDefault(x => addedElements.Contains(x.Id));

                            AVAIL.UI.Core.Helpers.Utils.SendEscapeOnParentWindow(RevitApp.MainWindowHandle);
                            _docChangedOnDragEvent.Raise();
                        }
                    }
                    else if (e.Operation == UndoOperation.TransactionUndone)
                    {
                        // An undo outside a prompt resets both the prompt and drag flags.
                        RevitApp.IsPromptingForFamily = false;
                        _hasDragged = false;
                    }
                }
                else
                {
                    // On other tabs, the IsPending check keeps the drag branch from raising again
                    // while a request is still queued. Without a drag, any added element raises
                    // the event.
                    if (!_docChangedOnDragEvent.IsPending && _hasDragged)
                    {
                        LOG.Debug($"(!mDocChangedEvent.IsPending && hasDragged) - raising DocumentChanged()");
                        _docChangedOnDragEvent.Raise();
                    }
                    else if(addedElements.Any())
                    {
                        _docChangedOnDragEvent.Raise();
                    }
                }

                // Deletions are handled on every tab, so loaded items whose copied element was
                // removed go back to no status.
                if (deletedElements.Any())
                {
                    RemoveListItems(deletedElements);
                }
            }
            catch (Exception ex)
            {
                LOG.Error($"Exception thrown during DocumentChanged event. ERROR ", ex);
            }
        }

        private void ControlledApplication_DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            try
            {
                var app = new UIApplication(sender as Autodesk.Revit.ApplicationServices.Application);
                // The document is remapped only when CanReload allows it. The active view is
                // recorded only when the opened document is the active one, so ViewActivated
                // compares later views against it.
                if (e.Document != null && CanReload())
                {
                    ViewModel.UpdateActiveDocumentMapping(e.Document, RevitEvent.DocumentOpened);
                }
                if (e.Document != null && e.Document == app.ActiveUIDocument.Document)
                {
                    _currentActiveView = app.ActiveUIDocument.ActiveView;
                }
            }
            catch (Exception ex)
            {
                LOG.Error($"Exception thrown during DocumentOpened event. ERROR - ", ex);
            }
        }

        private void ControlledApplication_DocumentOpening(object sender, DocumentOpeningEventArgs e)
        {
            try
            {
                var app = new UIApplication(sender as Autodesk.Revit.ApplicationServices.Application);
                // No document is active before the first one opens, so there is nothing to remap
                // then.
                if (app.ActiveUIDocument is null)
                {
                    return;
                }

                // Maps the document that is active while another one opens, not the document being
                // opened.
                if (app.ActiveUIDocument.Document != null && CanReload())
                {
                    ViewModel.UpdateActiveDocumentMapping(app.ActiveUIDocument.Document, RevitEvent.DocumentOpening);
                }
            }
            catch (Exception ex)
            {
                LOG.Error($"Exception thrown during DocumentOpening event. ERROR ", ex);
            }
        }

        private void ControlledApplication_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            try
            {
                // Clears the drag flag first, so CanReload can pass for the remap below.
                _hasDragged = false;

                if (e.Document != null && CanReload())
                {
                    ViewModel.UpdateActiveDocumentMapping(e.Document, RevitEvent.DocumentClosing);
                }
            }
            catch (Exception ex)
            {
                LOG.Error($"Exception thrown during DocumentClosing event. ERROR ", ex);
            }
        }

        private void ControlledApplication_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            try
            {
                var app = new UIApplication(sender as Autodesk.Revit.ApplicationServices.Application);
                // Acts only when no UI document remains active, clearing view and drag state and
                // publishing the event that closes the content window.
                if (app.ActiveUIDocument is null)
                {
                    _currentActiveView = null;
                    _hasDragged = false;
                    AVAIL.Infrastructure.Events.EventAggregator.GetEvent<Events.AvailEvents.CloseContentWindowEvent>().Publish();
                }
            }
            catch (Exception ex)
            {
                LOG.Error($"Exception thrown during DocumentClosed event. ERROR ", ex);
            }
        }

        private void ControlledApplication_ViewActivating(object sender, Autodesk.Revit.UI.Events.ViewActivatingEventArgs e)
        {
            try
            {
                var app = sender as UIApplication;
                // There is no current view on the first activation after opening, so there is
                // nothing to compare.
                if (e.CurrentActiveView is null)
                {
                    return;
                }

                // Only a switch between documents, judged by path name, remaps the outgoing
                // document. If the view model has no entry for that document's title, it is
                // initialized again.
                bool isDifferentDocPathName = e.CurrentActiveView.Document.PathName != e.NewActiveView.Document.PathName;
                if (e.CurrentActiveView.Document != null && CanReload() && isDifferentDocPathName)
                {
                    ViewModel.UpdateActiveDocumentMapping(e.CurrentActiveView.Document, RevitEvent.ViewActivating);
                    if (!ViewModel.ContainsDocument(e.CurrentActiveView.Document.Title))
                    {
                        InitializeViewModel(app);
                    }
                }
                // The fabrication configuration is reset on every activation, whatever the
                // document. Restoring loaded parts is queued only for the fabrication service
                // category.
                Fabrication.ResetFabricationConfiguration();

                if (ViewModel.Category == "Fabrication Service File")
                {
                    _restoreAlreadyLoadedPartsEvent.Raise();
                }
            }
            catch (Exception ex)
            {
                LOG.Error($"Exception thrown during ViewActivating event. ERROR ", ex);
            }
        }

        private void ControlledApplication_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            try
            {
                // Compares against the last view seen. A null value, as after the last document
                // closed, or a view no longer valid, as after its document closed, counts as a
                // different document.
                bool isDifferentDocTitlePath = (_currentActiveView is null || !_currentActiveView.IsValidObject || _currentActiveView.Document.PathName != e.CurrentActiveView.Document.PathName);
                // Stored before the CanReload check, so the next activation compares against this
                // view even when remapping was held off.
                _currentActiveView = e.CurrentActiveView;
                if (CanReload() && isDifferentDocTitlePath)
                {
                    ViewModel.UpdateActiveDocumentMapping(e.Document, RevitEvent.ViewActivated);
                }
            }
            catch (Exception ex)
            {
                LOG.Error($"Exception thrown during ViewActivated event. ERROR ", ex);
            }
        }

        /// <summary>
        /// Returns true only when no load from the panel is running, the view model is not busy,
        /// and no drag is in progress. Every remap in this file is gated by this check.
        /// </summary>
        private bool CanReload()
        {
            return !RevitApp.IsLoadingFromAvail && !ViewModel.IsBusy && !_hasDragged;
        }

        private void RemoveListItems(IEnumerable<ElementId> elementIds)
        {
            // Contains on the ID sequence is a linear scan, made once per item. Each matched item
            // loses its copied ID and status, so it shows as not loaded.
            foreach (var item in ViewModel.GetAllItems().Where(x => x.CurrentCopiedId != null && elementIds.Contains(x.CurrentCopiedId)))
            {
                item.CurrentCopiedId = null;
                item.ItemStatus = Enums.ItemStatus.None;
            }
        }
    }
}
