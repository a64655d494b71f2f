/*
 * Connects the content-mode view to Revit. The constructor stores the plugin service and then runs
 * OnInitialize, which subscribes handlers to aggregator events, attaches two Idling handlers to
 * the Revit UI application and tries to delete a temporary services folder. RegisterCommands binds
 * each static ContentModeCommands entry to a handler and an enabling check, keeping every instance
 * in a field. UnregisterCommands later hands those same instances back. Dispose undoes the
 * commands and events and disposes the view model, while the remaining fields hold drag, load and
 * count state for the handlers named in RegisterCommands.
 */
using AVAIL.Infrastructure.Interfaces;
using AVAIL.UI.Core.Commands;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Commands;
using Avail.RevitPlugin.UI.Controls;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using Application = Autodesk.Revit.ApplicationServices.Application;
using View = Autodesk.Revit.DB.View;
using CoreEvents = AVAIL.UI.Core.Events.AvailEvents;
using PluginEvents = Avail.RevitPlugin.UI.Events.AvailEvents;

namespace Avail.RevitPlugin.UI.Presenters
{
    /// <summary>
    /// This Presenter handles the logic for ContentModeView
    /// </summary>
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        #region Private Fields

        /// <summary>
        /// These four ExternalEvent handles are static, so every ContentModePresenter instance
        /// shares them rather than owning its own. ExternalEvent is the Revit API mechanism for
        /// running work inside a valid API context when the request comes from modeless UI.
        /// </summary>
        private static ExternalEvent _postPlaceFileOnDragEvent;
        private static ExternalEvent _viewPlacementPromptedEvent;
        private static ExternalEvent _docChangedOnDragEvent;
        private static ExternalEvent _restoreAlreadyLoadedPartsEvent;

        // Persistence of the Family and document in between the document change events
        private Family _family;
        private Document _fromDocument;
        private View _preDraggedActiveView;
        private View _currentActiveView;
        /// <summary>
        /// Starts as an empty ItemViewModel rather than null, so any read before a drag has set it
        /// still gets an object.
        /// </summary>
        private ItemViewModel _selectedDragItem = new ItemViewModel();
        #endregion Private Fields

        /// <summary>
        /// Both flags start false until something sets them.
        /// </summary>
        private bool _hasDragged;
        private bool _isLoadingAsGroup;

        #region Commands

        /// <summary>
        /// Each field keeps the exact command instance passed to Register, because
        /// UnregisterCommands passes only these fields to Unregister. A field must still hold its
        /// registered instance when teardown runs.
        /// </summary>
        private ICommand _browseBackCommand;
        private ICommand _bulkLoadCommand;
        private ICommand _doubleClickCommand;
        private ICommand _exportViewImageCommand;
        private ICommand _insertRevitFileCommand;
        private ICommand _upgradeRevitFileCommand;
        private ICommand _insertFamilyCommand;
        private ICommand _iconSliderChangedCommand;
        private ICommand _placeFamilySymbolCommand;
        private ICommand _openFileCommand;
        private ICommand _loadTemplateCommand;
        private ICommand _loadSheetsCommand;
        private ICommand _loadSchedulesCommand;
        private ICommand _loadSelectedCommand;
        private ICommand _loadAsGroupCommand;
        private ICommand _loadGroupsCommand;
        private ICommand _loadAssembliesCommand;
        private ICommand _loadTypeCatalogCommand;
        private ICommand _searchCompleteCommand;
        private ICommand _selectionChangedCommand;
        private ICommand _showPreviewControlCommand;
        private ICommand _showFamilyDetailCommand;
        private ICommand _insertViewsFromFileCommand;
        private ICommand _dragCommand;
        private ICommand _clickCommand;
        private ICommand _expandCollapseGroupsCommand;
        private ICommand _tabSelectionChangeCommand;
        private ICommand _toggleDisplayThisCommand;
        private ICommand _selectionOptionCommand;

        #endregion Commands

        #region Services

        /// <summary>
        /// Public and settable, but the constructor fills it from the injected service before
        /// OnInitialize runs.
        /// </summary>
        public IPluginService PluginService { get; set; }

        #endregion Services

        /// <summary>
        /// The counters start at zero and _firstSuccessfulItem starts as null until a load records
        /// something.
        /// </summary>
        private int _failedItemCount;
        private int _successfulItemCount;
        private ItemViewModel _firstSuccessfulItem;
        private bool _isChangingOption;
        /// <summary>
        /// Null until assigned, so any reader must handle the unset case.
        /// </summary>
        private ICollection<ElementId> _newElementIds;

        #region Constructor

        /// <summary>
        /// PluginService is assigned before OnInitialize is called, so anything in initialization
        /// that reads the property already sees the injected service.
        /// </summary>
        public ContentModePresenter(IErrorCodeMapService errorCodeMapService, IPluginService pluginService)
            : base(errorCodeMapService)
        {
            PluginService = pluginService;
            OnInitialize();
        }

        #endregion Constructor

        /// <inheritdoc/>
        public override void RegisterCommands()
        {
            // Register's return value is discarded, and the assignment inside the argument stores
            // the new instance in its field. The generic argument of CommandingExternalEvent gives
            // the parameter type each handler receives, such as ItemListViewModel, ItemViewModel,
            // IList or TabContentType. The non-generic form takes no typed parameter.
            _ = ContentModeCommands.BrowseBackCommand.Register(_browseBackCommand = new CommandingExternalEvent<ItemListViewModel>(OnBrowseBack, CanBrowseBack));
            _ = ContentModeCommands.BulkLoadCommand.Register(_bulkLoadCommand = new CommandingExternalEvent(OnBulkLoad, CanBulkLoad));
            _ = ContentModeCommands.ClickCommand.Register(_clickCommand = new CommandingExternalEvent<ItemViewModel>(OnClick, CanClick));
            _ = ContentModeCommands.DoubleClickCommand.Register(_doubleClickCommand = new CommandingExternalEvent<ItemViewModel>(OnDoubleClick, CanDoubleClick));
            _ = ContentModeCommands.DragCommand.Register(_dragCommand = new CommandingExternalEvent<IList>(OnDrag, CanDrag));
            _ = ContentModeCommands.ExpandCollapseGroupsCommand.Register(_expandCollapseGroupsCommand = new CommandingExternalEvent<ItemListViewModel>(OnExpandCollapseGroups, CanExpandCollapseGroups));
            _ = ContentModeCommands.ExportViewImageCommand.Register(_exportViewImageCommand = new CommandingExternalEvent<ItemViewModel>(OnExportImage, CanExportImage));
            _ = ContentModeCommands.IconSliderChangedCommand.Register(_iconSliderChangedCommand = new CommandingExternalEvent<ItemListViewModel>(OnIconSizeChange, CanIconSizeChange));
            _ = ContentModeCommands.InsertFamilyCommand.Register(_insertFamilyCommand = new CommandingExternalEvent<ItemViewModel>(OnPlaceFamily, CanPlaceFamily));
            _ = ContentModeCommands.InsertRevitFileCommand.Register(_insertRevitFileCommand = new CommandingExternalEvent<IList>(OnLoadDraftingViews, CanPlaceFile));
            _ = ContentModeCommands.InsertViewsFromFileCommand.Register(_insertViewsFromFileCommand = new CommandingExternalEvent(OnInsertViewsFromFile, CanInsertViewsFromFile));
            _ = ContentModeCommands.LoadAssembliesCommand.Register(_loadAssembliesCommand = new CommandingExternalEvent(OnLoadAssemblies, CanCopyAssemblies));
            _ = ContentModeCommands.LoadAsGroupCommand.Register(_loadAsGroupCommand = new CommandingExternalEvent(OnLoadAsGroup, CanLoadAsGroup));
            _ = ContentModeCommands.LoadGroupsCommand.Register(_loadGroupsCommand = new CommandingExternalEvent(OnLoadGroups, CanCopyGroups));
            _ = ContentModeCommands.LoadSchedulesCommand.Register(_loadSchedulesCommand = new CommandingExternalEvent(OnLoadSchedules, CanPlaceSchedules));
            _ = ContentModeCommands.LoadSelectedCommand.Register(_loadSelectedCommand = new CommandingExternalEvent<IList>(OnLoadSelected, CanLoadSelected));
            _ = ContentModeCommands.LoadSheetsCommand.Register(_loadSheetsCommand = new CommandingExternalEvent(OnLoadSheets, CanLoadSheets));
            _ = ContentModeCommands.LoadTemplateCommand.Register(_loadTemplateCommand = new CommandingExternalEvent(LoadProjectWithTemplate, CanLoadProjectWithTemplate));
            _ = ContentModeCommands.LoadTypeCatalogCommand.Register(_loadTypeCatalogCommand = new CommandingExternalEvent(LoadTypeCatalog, CanLoadTypeCatalog));
            _ = ContentModeCommands.OpenFileCommand.Register(_openFileCommand = new CommandingExternalEvent(OnOpenFile, CanOpenFile));
            _ = ContentModeCommands.PlaceFamilySymbolCommand.Register(_placeFamilySymbolCommand = new CommandingExternalEvent(OnPlaceFamilyType, CanPlaceFamilyType));
            // Selection changes use a plain CommandBase instead of CommandingExternalEvent, as
            // does SelectionOptionCommand at the end of this method.
            _ = ContentModeCommands.SelectionChangedCommand.Register(_selectionChangedCommand = new CommandBase<IList>(OnSelectionChanged, CanSelectionChanged));
            _ = ContentModeCommands.SearchCompleteCommand.Register(_searchCompleteCommand = new CommandingExternalEvent<ItemListViewModel>(OnSearchComplete, CanSearchComplete));
            _ = ContentModeCommands.ShowFamilyDetailCommand.Register(_showFamilyDetailCommand = new CommandingExternalEvent<ItemViewModel>(OnShowFamilyDetail, CanShowFamilyDetail));
            _ = ContentModeCommands.ShowPreviewControlCommand.Register(_showPreviewControlCommand = new CommandingExternalEvent<ItemViewModel>(ShowPreviewControl, CanShowPreviewControl));
            _ = ContentModeCommands.TabSelectionChangeCommand.Register(_tabSelectionChangeCommand = new CommandingExternalEvent<TabContentType>(OnTabSelectionChange, CanTabSelectionChange));
            _ = ContentModeCommands.ToggleDisplayThisCommand.Register(_toggleDisplayThisCommand = new CommandingExternalEvent(ToggleDisplayThis, CanToggleDisplayThis));
            _ = ContentModeCommands.UpgradeRevitFileCommand.Register(_upgradeRevitFileCommand = new CommandingExternalEvent(UpgradeFile, CanUpgradeFile));
            _ = ContentModeCommands.SelectionOptionCommand.Register(_selectionOptionCommand = new CommandBase<SelectionOption>(OnSelectionOption, CanSelectionOption));
        }

        /// <inheritdoc/>
        public override void UnregisterCommands()
        {
            // Every command registered above is unregistered here with its stored field. If
            // RegisterCommands has not run, these fields are still null and null is what gets
            // passed.
            _ = ContentModeCommands.BrowseBackCommand.Unregister(_browseBackCommand);
            _ = ContentModeCommands.BulkLoadCommand.Unregister(_bulkLoadCommand);
            _ = ContentModeCommands.ClickCommand.Unregister(_clickCommand);
            _ = ContentModeCommands.DoubleClickCommand.Unregister(_doubleClickCommand);
            _ = ContentModeCommands.DragCommand.Unregister(_dragCommand);
            _ = ContentModeCommands.ExpandCollapseGroupsCommand.Unregister(_expandCollapseGroupsCommand);
            _ = ContentModeCommands.ExportViewImageCommand.Unregister(_exportViewImageCommand);
            _ = ContentModeCommands.IconSliderChangedCommand.Unregister(_iconSliderChangedCommand);
            _ = ContentModeCommands.InsertFamilyCommand.Unregister(_insertFamilyCommand);
            _ = ContentModeCommands.InsertRevitFileCommand.Unregister(_insertRevitFileCommand);
            _ = ContentModeCommands.InsertViewsFromFileCommand.Unregister(_insertViewsFromFileCommand);
            _ = ContentModeCommands.LoadAssembliesCommand.Unregister(_loadAssembliesCommand);
            _ = ContentModeCommands.LoadAsGroupCommand.Unregister(_loadAsGroupCommand);
            _ = ContentModeCommands.LoadGroupsCommand.Unregister(_loadGroupsCommand);
            _ = ContentModeCommands.LoadSchedulesCommand.Unregister(_loadSchedulesCommand);
            _ = ContentModeCommands.LoadSelectedCommand.Unregister(_loadSelectedCommand);
            _ = ContentModeCommands.LoadSheetsCommand.Unregister(_loadSheetsCommand);
            _ = ContentModeCommands.LoadTemplateCommand.Unregister(_loadTemplateCommand);
            _ = ContentModeCommands.LoadTypeCatalogCommand.Unregister(_loadTypeCatalogCommand);
            _ = ContentModeCommands.OpenFileCommand.Unregister(_openFileCommand);
            _ = ContentModeCommands.PlaceFamilySymbolCommand.Unregister(_placeFamilySymbolCommand);
            _ = ContentModeCommands.SearchCompleteCommand.Unregister(_searchCompleteCommand);
            _ = ContentModeCommands.SelectionChangedCommand.Unregister(_selectionChangedCommand);
            _ = ContentModeCommands.ShowFamilyDetailCommand.Unregister(_showFamilyDetailCommand);
            _ = ContentModeCommands.ShowPreviewControlCommand.Unregister(_showPreviewControlCommand);
            _ = ContentModeCommands.TabSelectionChangeCommand.Unregister(_tabSelectionChangeCommand);
            _ = ContentModeCommands.ToggleDisplayThisCommand.Unregister(_toggleDisplayThisCommand);
            _ = ContentModeCommands.UpgradeRevitFileCommand.Unregister(_upgradeRevitFileCommand);
            _ = ContentModeCommands.SelectionOptionCommand.Unregister(_selectionOptionCommand);
        }

        #region View Initialization

        /// <inheritdoc/>
        public override void OnInitialize()
        {
            // The base initialization runs first, before any of the subscriptions below.
            base.OnInitialize();

            // One try block covers every step, so the first exception skips everything after it.
            // For example, if a subscription throws, the Idling handlers are never attached and
            // the temporary folder is not deleted.
            try
            {
                // Of the five subscriptions in this block, only RefreshThumbnails passes
                // ThreadOption.UIThread. The others use the aggregator's default thread option.
                _ = EventAggregator.GetEvent<CoreEvents.UIUpdated>().
                    Subscribe(UIUpdated);

                // The LoadItem subscription that follows routes into UpdateUIEventHandler, and
                // RefreshItem routes into Refresh.
                _ = EventAggregator.GetEvent<CoreEvents.EnableExperimentalEvent>().
                    Subscribe(EnableExperimentalHandler);
                // subscribe to udpate the view
                _ = EventAggregator.GetEvent<PluginEvents.LoadItem>().
                    Subscribe(UpdateUIEventHandler);

                // subscribe to refresh the view
                _ = EventAggregator.GetEvent<PluginEvents.RefreshItem>().
                    Subscribe(Refresh);

                // subscribe to refresh the thumbnails
                _ = EventAggregator.GetEvent<PluginEvents.RefreshThumbnails>().
                    Subscribe(UpdateThumbnailsEventHandler, ThreadOption.UIThread);

                // Both handlers are attached to the same Idling event, so each idle callback
                // invokes OnIdling and then Application_IdleEvent, in the order they were added.
                RevitApp.UIControlledApplication.Idling += OnIdling;
                RevitApp.UIControlledApplication.Idling += Application_IdleEvent;

                // Runs last, after subscriptions and Idling hooks are in place, so a failure here
                // does not prevent them.
                TryToDeleteTemporaryServicesFolder();
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the constructor still completes
                // with a partly initialized presenter.
                LOG.Error("Error occurred during Initialization. ERROR ", ex);
            }
        }

        /// <inheritdoc/>
        public override void OnLoad()
        {
            // Adds nothing beyond the base behaviour.
            base.OnLoad();
        }

        #endregion View Initialization

        #region Dispose

        /// <inheritdoc/>
        public override void Dispose()
        {
            // Teardown runs as a single sequence inside one try block. If UnregisterCommands
            // throws, event unsubscription and view-model disposal are skipped.
            try
            {
                // Reads ViewModel.Filename before the view model is disposed further down.
                LOG.Debug(ViewModel.Filename);

                // revmove commands
                UnregisterCommands();
                // unsubscribe to events
                UnregisterEvents(RevitApp.UIApplication);
                // dispose viewmodels
                ViewModel.Dispose();
            }
            catch (Exception ex)
            {
                // Errors are only logged, so Dispose never throws because of a failure in these
                // steps.
                LOG.Error(ex);
            }
        }

        #endregion Dispose
    }
}
