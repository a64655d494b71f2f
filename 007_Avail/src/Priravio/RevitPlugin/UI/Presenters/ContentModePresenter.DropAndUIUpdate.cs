/*
 * Handles the Revit callbacks that follow a drag from the content panel, and loads a selected
 * content file into the content-mode view model. Loading runs from UpdateUIEventHandler through
 * UpdateUIEvent and UpdateUI into InitializeViewModel. That step opens the family or project
 * document, or an upgraded or already open copy of it, into _fromDocument and builds the tab lists
 * from it. UpdateUI then publishes the UIUpdated event, and UIUpdated applies "Display This" and
 * "Autoselect" before SetUIState shows the tabs again. For drags, PostPlaceFileOnDrag stores the
 * pre-drag active view in _preDraggedActiveView before loading, and DocumentChangedOnDrag reads it
 * together with the _hasDragged flag.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using Avail.Plugin;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Events.AvailEvents;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using AVAIL.UI.Core;
using AVAIL.UI.Core.Events;
using AVAIL.UI.Core.ViewModels;
using ApplicationType = Autodesk.Revit.DB.ApplicationType;
using System.Threading.Tasks;
using System;
using System.IO;
using System.Linq;

// ReSharper disable FunctionComplexityOverflow
// ReSharper disable CognitiveComplexity
namespace Avail.RevitPlugin.UI.Presenters;

public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
{
    #region Drag and Drop/Preview Event Handling

    /// <summary>
    /// Reacts to a document change that may come from a drag. On the view, sheet, views-on-sheets
    /// and harvest tabs, a pending drag refreshes the loaded view, returns to the pre-drag sheet
    /// and raises the placement event, while a change without a drag rebuilds the view and sheet
    /// elements. On the assemblies tab, it deletes the assembly instance that was placed as a
    /// placeholder. All errors are logged and not rethrown.
    /// </summary>
    private void DocumentChangedOnDrag(UIApplication application)
    {
        try
        {
            if (ViewModel.SelectedTab is TabContentType.Views or TabContentType.Sheets
                or TabContentType.ViewsOnSheets or TabContentType.Harvest)
            {
                if (_hasDragged)
                {
                    if (ViewModel.SelectedItem.ItemType == ItemType.DraftingView)
                    {
                        try
                        {
                            // Uses an exact runtime type comparison together with a name match, so
                            // elements are shown only when the active view is the drafting view
                            // that was just loaded.
                            if(application.ActiveUIDocument.ActiveView.GetType() == typeof(ViewDrafting) 
                               && ViewModel.SelectedItem.ItemTitle == application.ActiveUIDocument.ActiveView.Name)
                            {
                                var placedElements = application.ActiveUIDocument.Document.GetElementIds(application.ActiveUIDocument.ActiveView);
                                if(placedElements.Any())
                                {
                                    application.ActiveUIDocument.ShowElements(placedElements);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            LOG.Error(exception);
                        }
                    }

                    // Items from the sheets list skip both the loaded-view refresh and the return
                    // to the pre-drag sheet.
                    if (ViewModel.SelectedItem.ItemListType != ItemListType.Sheets)
                    {
                        UpdateLoadedView(application);
 
                        LOG.Debug("[7] (hasDragged == true)");
 
                        // Returns only when the user was on a sheet before the drag and the active
                        // view's name has since changed. Example: pre-drag sheet "A101" with
                        // "Detail 1" now active requests A101 and raises the placement event.
                        if (application.ActiveUIDocument.ActiveView.Name != _preDraggedActiveView.Name
                            && _preDraggedActiveView.GetType() == typeof(ViewSheet))
                        {
                            LOG.Debug(
                                $"[8] RequestViewChange to currentActiveView (ViewSheet) - Actual Active View = {application.ActiveUIDocument.ActiveView.Name}");
                            application.ActiveUIDocument.RequestViewChange(_preDraggedActiveView);

                            LOG.Debug("[9] Raising mViewPlacementPromptedEvent");
                            _viewPlacementPromptedEvent.Raise();
                        }
                    }

                    LOG.Debug("[10] Setting hasDragged to false");
                    // Cleared on both branches so that the next document change is not treated as
                    // the end of a drag.
                    _hasDragged = false;
                }
                else
                {
                    _hasDragged = false;
                    UpdateViewAndSheetElements();
                }
            }
            else if (ViewModel.SelectedTab == TabContentType.Assemblies 
                     && _newElementIds.Count > 0 && RevitApp.IsPromptingForFamily)
            {
                // The flags and _newElementIds are cleared before the delete transaction, so a
                // document change raised by that deletion no longer meets this branch's
                // conditions.
                RevitApp.IsPromptingForFamily = false;
                _hasDragged = false;

                // if we are displaying this set of assembly instances, then we have to delete the instance that was placed
                var placeholder = application.ActiveUIDocument.Document
                    .GetAssemblyInstance(x => _newElementIds.Contains(x.Id));
                _newElementIds.Clear();

                // Model changes need a started transaction. If no instance matched, placeholder.Id
                // throws inside the try and the transaction is rolled back, leaving the model
                // unchanged.
                using (var transaction = new Transaction(application.ActiveUIDocument.Document,
                           "PRIRAVIO Remove placeholder assembly"))
                {
                    try
                    {
                        transaction.Start();
                        application.ActiveUIDocument.Document.Delete(placeholder.Id);
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.RollBack();
                    }
                }
            }

        }
        catch (Exception exception)
        {
            LOG.Error(exception);
        }
    }
        
    /// <summary>
    /// Runs the placement step after a drag, in one of three cases. On an unsupported Revit version
    /// it shows a modal upgrade alert. When loading as a group in a 3D view, it posts placement of
    /// the group named after the file. Otherwise it prompts to place the copied view on a sheet and
    /// records a placement.
    /// </summary>
    private void ViewPlacementPrompted(UIApplication application)
    {
        try
        {
            if (!RevitApp.IsSafeRevitVersion())
            {
                var alert = new UpgradeRevitAlertView
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                alert.ShowDialog();
            }
            else if (_isLoadingAsGroup)
            {
                try
                {
                    var document = application.ActiveUIDocument.Document;
                    if (document.ActiveView.GetType() == typeof(View3D))
                    {
                        // The group is matched by file name without its extension, so "Lobby.rvt"
                        // looks for a group named "Lobby".
                        var type = document.GetGroup(g => g.Name == Path.GetFileNameWithoutExtension(ViewModel.Filename));
                        application.ActiveUIDocument.PostRequestForElementTypePlacement(type);
                    }
                }
                catch (Exception exception)
                {
                    LOG.Error("Failed to prompt for placement of view on sheet - ERROR", exception);
                }
                finally
                {
                    // Reset even on failure or when the active view is not 3D, so the next prompt
                    // takes the view-on-sheet path.
                    _isLoadingAsGroup = false;
                }
            }
            else
            {
                // The drag item is matched by title against the views list, and the copied view is
                // then found through that item's CurrentCopiedId.
                var dli = ViewModel.Views.FirstOrDefault(x => x.ItemTitle == _selectedDragItem.ItemTitle);
                if (dli != null)
                {
                    try
                    {
                        LOG.Debug($@"[11] PromptToPlaceViewOnSheet Name: {dli.ItemTitle}");
                        var toPlace = application.ActiveUIDocument.Document.GetView(x => x.Id == dli.CurrentCopiedId);
                        if (toPlace != null)
                        {
                            application.ActiveUIDocument.PromptToPlaceViewOnSheet(toPlace, true);
                            // After the prompt, closes the open UI view of the copied view, if one
                            // is open.
                            application.ActiveUIDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId == dli.CurrentCopiedId)?.Close();
                        }
                    }
                    catch (Exception exception)
                    {
                        LOG.Error("Failed to prompt for placement of view on sheet - ERROR", exception);
                    }
                    finally
                    {
                        // Tracking runs in finally, so it runs even if the prompt failed. A
                        // placement counts only if some sheet now holds the copied view, and only
                        // drafting views and legends are tracked.
                        try
                        {
                            if (application.ActiveUIDocument.Document.GetSheet(x =>
                                    x.GetAllPlacedViews().Contains(dli.CurrentCopiedId)) != null)
                            {
                                if (dli.ItemType == ItemType.DraftingView)
                                    Track("Drafting Views", "Place", dli.ItemTitle, 1, 
                                        dli.ItemTitle, null, true);
                                else if (dli.ItemType == ItemType.Legend)
                                    Track("Legends", "Place", dli.ItemTitle, 1, 
                                        dli.ItemTitle, null, true);
                            }
                        }
                        catch (Exception exception)
                        {
                            LOG.Error("Failed to track placement of view on sheet - ERROR", exception);
                        }
                    }
                }
            }
            LOG.Debug("[12] Setting isPromptingForPlacement to false");
        }
        catch (Exception exception)
        {
            LOG.Error(exception);
        }
    }
        
    /// <summary>
    /// Before a drag loads drafting views, stores the current active view so DocumentChangedOnDrag
    /// can return to it. The sheets tab qualifies only while it shows types.
    /// </summary>
    private void PostPlaceFileOnDrag(UIApplication application)
    {
        try
        {
            if (ViewModel.SelectedTab == TabContentType.Views || 
                (ViewModel.SelectedTab == TabContentType.Sheets && ViewModel.Sheets.IsViewingTypes) ||
                ViewModel.SelectedTab == TabContentType.ViewsOnSheets || ViewModel.SelectedTab == TabContentType.Harvest)
            {
                _preDraggedActiveView = application.ActiveUIDocument.ActiveView;
                LOG.Debug("[3] Calling PlaceFile");
                LoadDraftingViews(application);
            }
        }
        catch (Exception exception)
        {
            LOG.Error(exception);
        }
    }
        
    /// <summary>
    /// Delegates to UIUpdated, which is async void, so this returns before the UI state has been
    /// restored.
    /// </summary>
    private void Refresh()
    {
        UIUpdated();
    }
    #endregion
    
    /// <summary>
    /// Revit needs an open transaction for RestoreAlreadyLoadedParts to change the model. If that
    /// call throws, Commit is never reached and the error is logged.
    /// </summary>
    private void RestoreAlreadyLoadedPartsOnTransaction(UIApplication application)
    {
        try
        {
            using (var transaction = new Transaction(application.ActiveUIDocument.Document,
                       "PRIRAVIO Restore loaded fabrication parts"))
            {
                transaction.Start();
                RestoreAlreadyLoadedParts(application);
                transaction.Commit();
            }
        }
        catch (Exception exception)
        {
            LOG.Error(exception);
        }
    }
        
    /// <summary>
    /// Applies the flag both to the view model and to every detail list, so each list can show or
    /// hide experimental items on its own.
    /// </summary>
    private void EnableExperimentalHandler(AvailEvents.EnableExperimentalEventArgs args)
    {
        try
        {
            ViewModel.IsExperimentalEnabled = args.IsEnabled;
            foreach (var list in ViewModel.DetailItems)
            {
                list.IsExperimentalEnabled = args.IsEnabled;
            }
        }
        catch (Exception exception)
        {
            LOG.Error(exception);
        }
    }

    #region HelperMethods
        
    /// <summary>
    /// Applies the "Display This" and "Autoselect" parameters after a load, but only for Revit
    /// content whose file is reachable. It is async void, so it catches and logs its own errors.
    /// The finally always runs SetUIState, which shows the tab control again and clears the busy
    /// flags, and then clears _hasDragged.
    /// </summary>
    private async void UIUpdated()
    {
        try
        {
            LOG.Debug("ContentMode - UIUpdated Called");
            if (ViewModel.IsRevitContent && ViewModel.IsFilePathAccessible())
            {
                // Hidden while the lists are filtered, and SetUIState sets the opacity back to 1.
                View.mTabControl.Opacity = 0;
                ViewModel.IsLoadingTabs = true;
                // Display rules apply only when a single content item is loaded or when navigating
                // back. In other cases only ViewModel.Refresh runs.
                if (RevitApp.CurrentContentCount == 1 || ViewModel.CanNavigateBack)
                {
                    View.mTabControl.Opacity = 0;
                    if (ViewModel.AvailParameters.ContainsKey("Display This"))
                    {
                        SetDisplayThisItems();
                    }
                    else
                    {
                        ViewModel.IsViewingDisplayThis = false;
                        foreach (var list in ViewModel.DetailItems)
                        {
                            // Without "Display This", every list shows its hidden items and is
                            // treated as having visible items.
                            list.CanSeeHiddenItems = true;
                            list.HasVisibleItems = true;
                            list.RefreshView();
                        }
                    }

                    if (ViewModel.AvailParameters.ContainsKey("Autoselect"))
                    {
                        AutoselectListItems();
                    }
                }

                ViewModel.Refresh();
            }
        }
        catch (Exception exception)
        {
            LOG.Error("Error occurred Updating Display This/AutoSelect. ERROR - ", exception);
        }
        finally
        {
            await SetUIState();
            _hasDragged = false;
        }
    }

    /// <summary>
    /// Copies the tab control's selected tab into the view model, resets state, shows the tabs and
    /// forces a layout pass. It then re-selects the current tab index. The finally always clears
    /// the loading and busy flags and rebuilds the context menu, even on error.
    /// </summary>
    private async Task SetUIState()
    {
        try
        {
            if (View.mTabControl.SelectedItem != null)
            {
                ViewModel.SelectedTab = 
                    (View.mTabControl.SelectedItem as ItemListViewModel).TabContentType;
            }

            ResetState();

            View.mTabControl.Opacity = 1;
            View.UpdateLayout();

            var previousTab = ViewModel.SelectedTabIndex;
            // Setting -1 and then restoring the previous index through InvokeAsync makes the
            // restore a real change of value, even though it is the same tab as before.
            ViewModel.SelectedTabIndex = -1;
            await InvokeAsync(() =>
            {
                ViewModel.SelectedTabIndex = previousTab;
            });
        }
        catch (Exception exception)
        {
            LOG.Error(exception);
        }
        finally
        {
            ViewModel.IsLoadingTabs = false;
            ViewModel.IsBusy = false;
            View.BuildContextMenu(ViewModel);
        }
    }
    
    /// <summary>
    /// Loads the given view model and times the load. IsLoadingFromAvail is set around UpdateUI.
    /// The elapsed milliseconds are truncated to int and tracked only for Revit content.
    /// </summary>
    public void UpdateUIEvent(UIApplication application, ContentModeViewModel viewModel)
    {
        try
        {
            var timer = new Stopwatch();
            timer.Start();
            // Records the active view before anything from the loaded file can change it.
            _currentActiveView = application.ActiveUIDocument.ActiveView;
            RevitApp.IsLoadingFromAvail = true;
                
            UpdateUI(application, viewModel);
                
            RevitApp.IsLoadingFromAvail = false;
            timer.Stop();
            if (ViewModel.IsRevitContent)
            {
                Track("PRIRAVIO for Revit", "Load Time", viewModel.Filename, (int)timer.Elapsed.TotalMilliseconds);
            }
        }
        catch (Exception exception)
        {
            LOG.Error(exception);
        }
    }

    public void UpdateUIEventHandler(LoadItemEventArgs args)
    {
        try
        {
            var application = args.UIApplication;
            var viewModel = args.ContentModeViewModel;
            UpdateUIEvent(application, viewModel);
        }
        catch (Exception exception)
        {
            LOG.Error(exception);
        }
    }

    /// <summary>
    /// Replaces the presenter's view model with the one passed in and binds the tab control to its
    /// DetailItems. Revit content whose file exists is initialized. Anything else gets a
    /// notification and is marked as not openable. Both paths end by publishing UIUpdated.
    /// </summary>
    private void UpdateUI(UIApplication application, ContentModeViewModel viewmodel)
    {
        View.mTabControl.Opacity = 0;

        ViewModel = viewmodel;

        LOG.Debug($"Loading '{ViewModel.Filename}' - Path: {ViewModel.Filepath}"); 
            
        ViewModel.IsBusy = true;
        View.mTabControl.ItemsSource = ViewModel.DetailItems;
        _isLoadingAsGroup = false;
        if (ViewModel.IsRevitContent && ContentViewModel.FileExists(ViewModel.Filepath)) //AND valid Revit file
        {
            // Cleared so that a drag item from a previously loaded file is not reused.
            _selectedDragItem = null;
            InitializeViewModel(application);
        }
        else
        {
            ViewModel.NotificationMessage = ViewModel.IsRevitContent
                ? "PRIRAVIO is having trouble accessing this file. Please verify that it exists and you have sufficient permissions."
                : "Unsupported file type. Select Revit Content in PRIRAVIO to view it's details, or close this window.";
            LOG.Debug(ViewModel.NotificationMessage);
            ViewModel.IsVersionSupported = false;
            ViewModel.CanOpenFile = false;
        }

        ViewModel.IsLoadingTabs = true;
        EventAggregator.GetEvent<AvailEvents.UIUpdated>().Publish();
    }
    
    /// <summary>
    /// Dispatches on file type. Families and projects open a document and build lists. A family
    /// template only sets messages and blocks opening. A fabrication service builds the parts list,
    /// and other types set nothing. The config settings are read for every type.
    /// </summary>
    private void InitializeViewModel(UIApplication application)
    {
            if (ViewModel.FileType == RevitFileType.Family)
            {
                InitializeFamilyDocument(application);
            }
            else if (ViewModel.FileType == RevitFileType.Project
                     || ViewModel.FileType == RevitFileType.ProjectTemplate)
            {
                InitializeProjectDocument(application);
            }
            else if (ViewModel.FileType == RevitFileType.FamilyTemplate)
            {
                ViewModel.NotificationMessage = "Create a new Family";
                ViewModel.Category = "Family Template File";
                ViewModel.CanOpenFile = false; 
            }
            else if (ViewModel.FileType == RevitFileType.FabricationService)
            {
                ViewModel.Category = "Fabrication Service File";
                BuildFabricationPartsList();
            }

            GetConfigSettings();
        }
        
        /// <summary>
        /// Reads the experimental flag from the general settings section. On failure the previous
        /// value is kept and the error is logged.
        /// </summary>
        private void GetConfigSettings()
        {
            try
            {
                var config = new ConfigFile(Constants.CONFIG_FILE_PATH)
                    .GetSection<GeneralSettingsSection>("GeneralSettings");
                ViewModel.IsExperimentalEnabled = config.IsExperimental;
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        /// <summary>
        /// Version matching uses a string Contains of the running Revit version, so a file Version
        /// of "2022" matches Revit "2022". On a mismatch, a supported file uses an already open
        /// document first, then an upgraded copy found by its Avaid and path. Filepath is then
        /// switched to that copy's path. Otherwise the file is marked as needing an upgrade.
        /// </summary>
        private void InitializeFamilyDocument(UIApplication application)
        {
            if (!ViewModel.Version.Contains(application.Application.VersionNumber))
            {
                var openedDoc = FindOpenDocumentByName(application, ViewModel.FileType, ViewModel.Filepath);
                var upgradedFile = openedDoc?.PathName ?? 
                                   FindUpgradedFile(ViewModel.ContentDto.Avaid, ViewModel.Filepath);

                if (ViewModel.IsVersionSupported && (openedDoc != null || upgradedFile != null))
                {
                    if (openedDoc != null)
                    {
                        _fromDocument = openedDoc;
                        ViewModel.Filepath = _fromDocument.PathName;
                    }
                    else
                    {
                        _fromDocument = application.Application.OpenDocumentFile(upgradedFile);
                        ViewModel.Filepath = upgradedFile;
                    }
                        
                    ViewModel.Category = _fromDocument.OwnerFamily.FamilyCategory.Name;
                    ViewModel.Title = RevitThumbnail.GetSourceProjectTitle(_fromDocument, ViewModel.Filepath);
                    SetupFamilyLists(application, _fromDocument);
                    ViewModel.IsUpgraded = true;
                    ViewModel.CanOpenFile = true;
                    ViewModel.NotificationMessage = "File Upgraded";
                }
                else
                {
                    ViewModel.CanOpenFile = false; 
                    ViewModel.NotificationMessage = "File Upgrade Required";
                    ViewModel.IsUpgraded = false;
                    ViewModel.Category = "Unknown";
                }
            }
            else
            {
                _fromDocument = application.Application.OpenDocumentFile(ViewModel.Filepath);
                ViewModel.Title = RevitThumbnail.GetSourceProjectTitle(_fromDocument, ViewModel.Filepath);
                ViewModel.Category = _fromDocument.OwnerFamily.FamilyCategory.Name;
                SetupFamilyLists(application, _fromDocument);
                ViewModel.SelectedTab = TabContentType.FamilyTypes;
            }

            // Replace swaps every ".rfa" in the path and is case-sensitive, so "Door.rfa" checks
            // "Door.txt" but "Door.RFA" finds no catalog.
            if (File.Exists(ViewModel.Filepath.Replace(".rfa", ".txt")))
            {
                // "Type Catalog Found" is shown only on a matching version, so it does not
                // overwrite the upgrade messages.
                if (ViewModel.Version.Contains(application.Application.VersionNumber))
                {
                    ViewModel.NotificationMessage = "Type Catalog Found";
                }

                ViewModel.HasTypeCatalog = true;
            }

            // Runs last so that its message and flags override whatever the earlier branches set.
            if (!ViewModel.IsVersionSupported)
            {
                ViewModel.NotificationMessage =
                    $"The file cannot be opened because it was saved in Revit {ViewModel.FileYear}";
                LOG.Warn($"File '{ViewModel.Filename}' cannot be opened. Revit Version: {application.Application.VersionNumber}, File Version: {ViewModel.Version}");
                ViewModel.HasTypeCatalog = false;
                ViewModel.IsUpgraded = true;
                ViewModel.CanOpenFile = false;
            }
        }

        /// <summary>
        /// The failure handler is attached only while the family lists are built and is removed in
        /// finally, even if a build throws.
        /// </summary>
        private void SetupFamilyLists(UIApplication application, Document document)
        {
            application.Application.FailuresProcessing += HideFamilyFailuresProcessing;
            try
            {
                BuildFamilyTypesList(application, document);
                BuildFamiliesList(application, document);
                BuildRevitParametersList(document);
            }
            finally
            {
                application.Application.FailuresProcessing -= HideFamilyFailuresProcessing;
            }
        }

        /// <summary>
        /// Sets the category from the extension; the EndsWith check is case-sensitive. On a version
        /// mismatch, the first run of digits in Version is compared as a number. Example: Revit
        /// "2022" with file version "2024" gives 2022 &lt; 2024, so the file is unsupported and the
        /// method returns. If Version contains no digits, Int32.Parse throws and the error reaches
        /// UpdateUIEvent's catch.
        /// </summary>
        private void InitializeProjectDocument(UIApplication application)
        {
            ViewModel.Category = "Project File";

            if (ViewModel.Filepath.EndsWith(".rte"))
            {
                ViewModel.Category = "Template File";
            }

            Document openedDoc;
            
            var upgradedFile = "";
            
            if (!ViewModel.Version.Contains(application.Application.VersionNumber))
            {
                if (Int32.Parse(application.Application.VersionNumber) < Int32.Parse(Regex.Match(ViewModel.Version, @"\d+").Value))
                {
                    LOG.Warn($"File '{ViewModel.Filename}' cannot be opened. Revit Version: {application.Application.VersionNumber}, File Version: {ViewModel.Version}");
                    ViewModel.NotificationMessage =
                        $"The file cannot be opened because it was saved in Revit {ViewModel.FileYear}";
                    ViewModel.IsVersionSupported = false;
                    ViewModel.CanOpenFile = false;
                    return;
                }

                // An older file uses an already open document first, then an upgraded copy.
                openedDoc = FindOpenDocumentByName(application, ViewModel.FileType, ViewModel.Filepath);
                upgradedFile = openedDoc?.PathName ?? FindUpgradedFile(ViewModel.ContentDto.Avaid, ViewModel.Filepath);
                if (openedDoc != null || upgradedFile != null)
                {
                    if (openedDoc != null)
                    {
                        _fromDocument = openedDoc;
                        ViewModel.Filepath = _fromDocument.PathName;
                    }
                    else
                    {
                        _fromDocument = application.Application.OpenDocumentFile(upgradedFile);
                        ViewModel.Filepath = upgradedFile;
                    }

                    ViewModel.Title = RevitThumbnail.GetSourceProjectTitle(_fromDocument, ViewModel.Filepath);
                    if (ViewModel.Thumbnails.Count == 0)
                    {
                        ViewModel.Thumbnails = RevitThumbnail.BuildThumbnailList(_fromDocument, ViewModel.Title);
                    }
                    SetupProjectLists(application, _fromDocument);
                    ViewModel.NotificationMessage = "File Upgraded";
                }
                else
                {
                    ViewModel.NotificationMessage = "File Upgrade Required";
                    ViewModel.IsUpgraded = false;
                    ViewModel.CanOpenFile = false;
                }

                // The mismatch path ends here, so the matching-version path below never runs for
                // it.
                return;
            }
            
            openedDoc = FindOpenDocumentByName(application, ViewModel.FileType, ViewModel.Filepath);
            if (openedDoc != null)
            {
                _fromDocument = openedDoc;
            }
            else
            {

                // A workshared central model opens as a detached copy that keeps its worksets, and
                // a local file opens even for a different user.
                var options = new OpenOptions
                {
                    DetachFromCentralOption = DetachFromCentralOption.DetachAndPreserveWorksets,
                    AllowOpeningLocalByWrongUser = true
                };
                _fromDocument = application.Application.OpenDocumentFile(
                    ModelPathUtils.ConvertUserVisiblePathToModelPath(ViewModel.Filepath), options);
            }

            // This layout pass runs only when the file's version matches.
            View.UpdateLayout(); // snapshots "block" and didn't work. This method "forces" the view to be re-rendered

            // switched to use family doc method for given revit file, vs. openedDoc.Title (which doesn't allow for .rte)
            ViewModel.Title = RevitThumbnail.GetSourceProjectTitle(_fromDocument, ViewModel.Filepath);
            // Thumbnails are built only when none were supplied, so existing ones are kept.
            if (ViewModel.Thumbnails.Count == 0)
            {
                ViewModel.Thumbnails = RevitThumbnail.BuildThumbnailList(_fromDocument, ViewModel.Title);
            }

            SetupProjectLists(application, _fromDocument);
        }

        /// <summary>
        /// Builds nothing unless Filepath exists; after an upgrade, Filepath points to the upgraded
        /// copy. As with families, the failure handler is attached only while the lists are built.
        /// </summary>
        private void SetupProjectLists(UIApplication application, Document document)
        {
            if (!File.Exists(ViewModel.Filepath)) return;
                
            application.Application.FailuresProcessing += HideFamilyFailuresProcessing;
            try
            {
                BuildFamiliesList(application, document);
                BuildDraftingViewList(application, document);
                BuildSheetsList(application, document);
                BuildSchedulesList(application, document);
                BuildAssembliesList(application, document);
                BuildGroupsList(application, document);
                BuildMaterialsList(application, document);
                BuildRevitParametersList(document);
            }
            finally
            {
                application.Application.FailuresProcessing -= HideFamilyFailuresProcessing;
            }
        }
    #endregion //HelperMethods
}
