/*
 * Connects the content-mode UI to its handlers: it binds each command in ContentModeCommands to a
 * handler and its Can check, and subscribes to event-aggregator messages and to the Revit Idling
 * event. The constructor stores the plugin service and then runs OnInitialize, so the
 * subscriptions exist as soon as the presenter is built. RegisterCommands keeps every command
 * wrapper it creates in a field, and UnregisterCommands passes those same fields back. The two
 * methods therefore have to stay in step. Dispose undoes the setup in this order: commands first,
 * then Revit events, then the view model. Its failures are logged rather than thrown.
 */
#region Namespaces

using System;
using System.Collections;
using System.Collections.Generic;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.UI.Core.Commands;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Commands;
using Avail.RevitPlugin.UI.Controls;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Events;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using Document = Autodesk.Revit.DB.Document;
using ElementId = Autodesk.Revit.DB.ElementId;
using ExternalEvent = Autodesk.Revit.UI.ExternalEvent;
using Family = Autodesk.Revit.DB.Family;
using ICommand = System.Windows.Input.ICommand;
using View = Autodesk.Revit.DB.View;
using IPluginService = Avail.RevitPlugin.UI.Interfaces.IPluginService;

#endregion

namespace Avail.RevitPlugin.UI.Presenters
{
    /// <summary>
    /// Defines <see cref="ContentModePresenter" />
    /// </summary>
    /// <seealso cref="Priravio.RevitPlugin.UI.Presenters.PresenterBase{Priravio.RevitPlugin.UI.Views.ContentModeView, Priravio.RevitPlugin.UI.ViewModels.ContentModeViewModel}" />
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        #region Fields

        /// <summary>
        ///     PlaceFileOnDrag ExternalEvent
        /// </summary>
        private static ExternalEvent _postPlaceFileOnDragEvent;

        /// <summary>
        ///     ViewPlacementPrompted ExternalEvent
        /// </summary>
        private static ExternalEvent _viewPlacementPromptedEvent;

        /// <summary>
        ///     DocChangedOnDrag ExternalEvent
        /// </summary>
        private static ExternalEvent _docChangedOnDragEvent;

        /// <summary>
        ///     RestoreAlreadyLoadedParts ExternalEvent
        /// </summary>
        private static ExternalEvent _restoreAlreadyLoadedPartsEvent;

        /// <summary>
        ///     selectedFamily
        /// </summary>
        private Family _family;

        /// <summary>
        ///    Source document
        /// </summary>
        private Document _fromDocument;

        /// <summary>
        ///     preDraggedActiveView
        /// </summary>
        private View _preDraggedActiveView;

        /// <summary>
        ///     currentActiveView
        /// </summary>
        private View _currentActiveView;

        /// <summary>
        ///     Flag to indicate if the user has dragged anything
        /// </summary>
        private bool _hasDragged;

        /// <summary>
        /// Flag to indicate if the user selected loading as group
        /// </summary>
        private bool _isLoadingAsGroup;

        /// <summary>
        ///  Browse Back ICommand
        /// </summary>
        private ICommand _browseBackCommand;

        /// <summary>
        ///     Bulk Load ICommand
        /// </summary>
        private ICommand _bulkLoadCommand;

        /// <summary>
        ///     Double Click ICommand
        /// </summary>
        private ICommand _doubleClickCommand;

        /// <summary>
        ///     Export View Image  ICommand
        /// </summary>
        private ICommand _exportViewImageCommand;

        /// <summary>
        ///     Insert Revit file ICommand
        /// </summary>
        private ICommand _insertRevitFileCommand;

        /// <summary>
        /// Upgrade Revit file ICommand
        /// </summary>
        private ICommand _upgradeRevitFileCommand;

        /// <summary>
        ///     Insert Family ICommand
        /// </summary>
        private ICommand _insertFamilyCommand;

        /// <summary>
        ///  Icon Size Changed ICommand
        /// </summary>
        private ICommand _iconSliderChangedCommand;

        /// <summary>
        ///     Place Family Type ICommand
        /// </summary>
        private ICommand _placeFamilySymbolCommand;

        /// <summary>
        ///     Open File ICommand
        /// </summary>
        private ICommand _openFileCommand;

        /// <summary>
        ///     Load Template ICommand
        /// </summary>
        private ICommand _loadTemplateCommand;

        /// <summary>
        ///     Load Sheets ICommand
        /// </summary>
        private ICommand _loadSheetsCommand;

        /// <summary>
        ///     Load Schedules ICommand
        /// </summary>
        private ICommand _loadSchedulesCommand;

        /// <summary>
        ///     Load Selected ICommand
        /// </summary>
        private ICommand _loadSelectedCommand;

        /// <summary>
        ///     Load As Group ICommand
        /// </summary>
        private ICommand _loadAsGroupCommand;

        /// <summary>
        ///     Load Groups ICommand
        /// </summary>
        private ICommand _loadGroupsCommand;

        /// <summary>
        ///     Load Assemblies ICommand
        /// </summary>
        private ICommand _loadAssembliesCommand;

        /// <summary>
        ///     Load TypeCatalog ICommand
        /// </summary>
        private ICommand _loadTypeCatalogCommand;

        /// <summary>
        ///     Search Completed ICommand
        /// </summary>
        private ICommand _searchCompleteCommand;

        /// <summary>
        ///     Selection Changed ICommand
        /// </summary>
        private ICommand _selectionChangedCommand;

        /// <summary>
        ///     Show Preview Control ICommand
        /// </summary>
        private ICommand _showPreviewControlCommand;

        /// <summary>
        ///     Show Family details  ICommand
        /// </summary>
        private ICommand _showFamilyDetailCommand;

        /// <summary>
        ///     Insert Views From File ICommand
        /// </summary>
        private ICommand _insertViewsFromFileCommand;

        /// <summary>
        ///     Drag ICommand
        /// </summary>
        private ICommand _dragCommand;

        /// <summary>
        ///     Click ICommand
        /// </summary>
        private ICommand _clickCommand;

        /// <summary>
        ///     Expand or Collapse the Groups ICommand
        /// </summary>
        private ICommand _expandCollapseGroupsCommand;

        /// <summary>
        ///     TabSelectionChangedCommand ICommand
        /// </summary>
        private ICommand _tabSelectionChangeCommand;

        /// <summary>
        ///     Toggle Display This ICommand
        /// </summary>
        private ICommand _toggleDisplayThisCommand;

        /// <summary>
        /// Option selection command
        /// </summary>
        private ICommand _selectionOptionCommand;

        /// <summary>
        ///     Selected Drag Item
        /// </summary>
        private ItemViewModel _selectedDragItem = new ItemViewModel();

        /// <summary>
        ///     failedItemCount
        /// </summary>
        private int _failedItemCount;

        /// <summary>
        /// number of successful items
        /// </summary>
        private int _successfulItemCount;

        /// <summary>
        /// First successful item, in case the load is successful
        /// </summary>
        private ItemViewModel _firstSuccessfulItem;

        /// <summary>
        /// Flag determines whether a selection option is clicked.
        /// </summary>
        private bool _isChangingOption = false;

        /// <summary>
        /// Ids of the new elements.
        /// </summary>
        private ICollection<ElementId> _newElementIds;

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets the PluginService.
        /// </summary>
        public IPluginService PluginService { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The base constructor receives the error-code map service and finishes before this body
        /// runs, so base state is ready before OnInitialize is called below.
        /// </summary>
        public ContentModePresenter(IErrorCodeMapService errorCodeMapService, IPluginService pluginService)
            : base(errorCodeMapService)
        {
            // PluginService is assigned before OnInitialize runs, so any handler or initialization
            // step that reads it during construction sees the injected instance and not null.
            PluginService = pluginService;
            // OnInitialize is virtual and is called from inside the constructor. Event-aggregator
            // subscriptions and both Idling handlers are therefore attached before the caller gets
            // the presenter back. Each further call to OnInitialize attaches another set.
            OnInitialize();
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Register Commands used by this presenter.
        /// </summary>
        public override void RegisterCommands()
        {
            // Each registration both creates the wrapper and stores it in its field in one
            // expression. UnregisterCommands later hands that exact field value back, so the field
            // must keep the instance registered here. The generic argument, here
            // ItemListViewModel, is the type of parameter that the handler and its Can check
            // accept.
            ContentModeCommands.BrowseBackCommand.Register(
                _browseBackCommand = new CommandingExternalEvent<ItemListViewModel>(OnBrowseBack, CanBrowseBack)
            );

            // The non-generic CommandingExternalEvent form is used for commands that declare no
            // typed parameter. BulkLoad, InsertViewsFromFile and most of the Load commands below
            // follow the same pattern.
            ContentModeCommands.BulkLoadCommand.Register(
                _bulkLoadCommand = new CommandingExternalEvent(OnBulkLoad, CanBulkLoad)
            );

            // Click, DoubleClick, ExportViewImage, InsertFamily, ShowFamilyDetail and
            // ShowPreviewControl all take a single ItemViewModel as their parameter.
            ContentModeCommands.ClickCommand.Register(
                _clickCommand = new CommandingExternalEvent<ItemViewModel>(OnClick, CanClick)
            );

            ContentModeCommands.DoubleClickCommand.Register(
                _doubleClickCommand = new CommandingExternalEvent<ItemViewModel>(OnDoubleClick, CanDoubleClick)
            );

            // Drag takes an IList, which allows several selected items to be passed in one
            // command. InsertRevitFile and LoadSelected use the same parameter type.
            ContentModeCommands.DragCommand.Register(
                _dragCommand = new CommandingExternalEvent<IList>(OnDrag, CanDrag)
            );

            // ExpandCollapseGroups, IconSliderChanged, SearchComplete and BrowseBack all take an
            // ItemListViewModel, so the handler receives the whole list and not a single item.
            ContentModeCommands.ExpandCollapseGroupsCommand.Register(
                _expandCollapseGroupsCommand = new CommandingExternalEvent<ItemListViewModel>(OnExpandCollapseGroups, CanExpandCollapseGroups)
            );

            ContentModeCommands.ExportViewImageCommand.Register(
                _exportViewImageCommand = new CommandingExternalEvent<ItemViewModel>(OnExportImage, CanExportImage)
            );

            ContentModeCommands.IconSliderChangedCommand.Register(
                _iconSliderChangedCommand = new CommandingExternalEvent<ItemListViewModel>(OnIconSizeChange, CanIconSizeChange)
            );

            ContentModeCommands.InsertFamilyCommand.Register(
                _insertFamilyCommand = new CommandingExternalEvent<ItemViewModel>(OnPlaceFamily, CanPlaceFamily)
            );

            // The command name and its handler names differ here. InsertRevitFileCommand runs
            // OnLoadDraftingViews and is gated by CanPlaceFile, so search by the handler names
            // when tracing this command.
            ContentModeCommands.InsertRevitFileCommand.Register(
                _insertRevitFileCommand = new CommandingExternalEvent<IList>(OnLoadDraftingViews, CanPlaceFile)
            );

            ContentModeCommands.InsertViewsFromFileCommand.Register(
                _insertViewsFromFileCommand = new CommandingExternalEvent(OnInsertViewsFromFile, CanInsertViewsFromFile)
            );

            // LoadAssemblies and LoadGroups are gated by CanCopyAssemblies and CanCopyGroups,
            // whose names do not follow the Load pattern of their commands.
            ContentModeCommands.LoadAssembliesCommand.Register(
                _loadAssembliesCommand = new CommandingExternalEvent(OnLoadAssemblies, CanCopyAssemblies)
            );

            ContentModeCommands.LoadAsGroupCommand.Register(
                _loadAsGroupCommand = new CommandingExternalEvent(OnLoadAsGroup, CanLoadAsGroup)
            );

            ContentModeCommands.LoadGroupsCommand.Register(
                _loadGroupsCommand = new CommandingExternalEvent(OnLoadGroups, CanCopyGroups)
            );

            ContentModeCommands.LoadSchedulesCommand.Register(
                _loadSchedulesCommand = new CommandingExternalEvent(OnLoadSchedules, CanPlaceSchedules)
            );

            ContentModeCommands.LoadSelectedCommand.Register(
                _loadSelectedCommand = new CommandingExternalEvent<IList>(OnLoadSelected, CanLoadSelected)
            );

            ContentModeCommands.LoadSheetsCommand.Register(
                _loadSheetsCommand = new CommandingExternalEvent(OnLoadSheets, CanLoadSheets)
            );

            // LoadTemplate and LoadTypeCatalog are bound to handlers without the On prefix:
            // LoadProjectWithTemplate and LoadTypeCatalog.
            ContentModeCommands.LoadTemplateCommand.Register(
                _loadTemplateCommand = new CommandingExternalEvent(LoadProjectWithTemplate, CanLoadProjectWithTemplate)
            );

            ContentModeCommands.LoadTypeCatalogCommand.Register(
                _loadTypeCatalogCommand = new CommandingExternalEvent(LoadTypeCatalog, CanLoadTypeCatalog)
            );

            ContentModeCommands.OpenFileCommand.Register(
                _openFileCommand = new CommandingExternalEvent(OnOpenFile, CanOpenFile)
            );

            // PlaceFamilySymbolCommand is bound to OnPlaceFamilyType and CanPlaceFamilyType.
            ContentModeCommands.PlaceFamilySymbolCommand.Register(
                _placeFamilySymbolCommand = new CommandingExternalEvent(OnPlaceFamilyType, CanPlaceFamilyType)
            );

            // SelectionChanged uses CommandBase<IList> instead of CommandingExternalEvent, and so
            // does SelectionOption below. These two are the only registrations in this method that
            // do not use CommandingExternalEvent.
            ContentModeCommands.SelectionChangedCommand.Register(
                 _selectionChangedCommand = new CommandBase<IList>(OnSelectionChanged, CanSelectionChanged)
            );

            ContentModeCommands.SearchCompleteCommand.Register(
                _searchCompleteCommand = new CommandingExternalEvent<ItemListViewModel>(OnSearchComplete, CanSearchComplete)
            );

            ContentModeCommands.ShowFamilyDetailCommand.Register(
                _showFamilyDetailCommand = new CommandingExternalEvent<ItemViewModel>(OnShowFamilyDetail, CanShowFamilyDetail)
            );

            ContentModeCommands.ShowPreviewControlCommand.Register(
                _showPreviewControlCommand = new CommandingExternalEvent<ItemViewModel>(ShowPreviewControl, CanShowPreviewControl)
            );

            // TabSelectionChange is typed on the TabContentType enum, so its handler receives the
            // tab kind directly rather than a view model.
            ContentModeCommands.TabSelectionChangeCommand.Register(
                _tabSelectionChangeCommand = new CommandingExternalEvent<TabContentType>(OnTabSelectionChange, CanTabSelectionChange)
            );

            ContentModeCommands.ToggleDisplayThisCommand.Register(
                _toggleDisplayThisCommand = new CommandingExternalEvent(ToggleDisplayThis, CanToggleDisplayThis)
            );

            // UpgradeRevitFile is bound to UpgradeFile and CanUpgradeFile.
            ContentModeCommands.UpgradeRevitFileCommand.Register(
                _upgradeRevitFileCommand = new CommandingExternalEvent(UpgradeFile, CanUpgradeFile)
            );

            // SelectionOption is typed on SelectionOption. It is the last registration, and it has
            // a matching Unregister call at the end of UnregisterCommands.
            ContentModeCommands.SelectionOptionCommand.Register(
                _selectionOptionCommand = new CommandBase<SelectionOption>(OnSelectionOption, CanSelectionOption)
            );
        }

        /// <summary>
        ///     Unregister Commands that are used by this presenter.
        /// </summary>
        public override void UnregisterCommands()
        {
            // Every line passes back the field that RegisterCommands stored for the same command,
            // and every command registered there has its own line here. A new command needs both a
            // Register line and an Unregister line. If RegisterCommands has not run, these fields
            // are still null when they are passed.
            ContentModeCommands.BrowseBackCommand.Unregister(_browseBackCommand);
            ContentModeCommands.BulkLoadCommand.Unregister(_bulkLoadCommand);
            ContentModeCommands.ClickCommand.Unregister(_clickCommand);
            ContentModeCommands.DoubleClickCommand.Unregister(_doubleClickCommand);
            ContentModeCommands.DragCommand.Unregister(_dragCommand);
            ContentModeCommands.ExpandCollapseGroupsCommand.Unregister(_expandCollapseGroupsCommand);
            ContentModeCommands.ExportViewImageCommand.Unregister(_exportViewImageCommand);
            ContentModeCommands.IconSliderChangedCommand.Unregister(_iconSliderChangedCommand);
            ContentModeCommands.InsertFamilyCommand.Unregister(_insertFamilyCommand);
            ContentModeCommands.InsertRevitFileCommand.Unregister(_insertRevitFileCommand);
            ContentModeCommands.InsertViewsFromFileCommand.Unregister(_insertViewsFromFileCommand);
            ContentModeCommands.LoadAssembliesCommand.Unregister(_loadAssembliesCommand);
            ContentModeCommands.LoadAsGroupCommand.Unregister(_loadAsGroupCommand);
            ContentModeCommands.LoadGroupsCommand.Unregister(_loadGroupsCommand);
            ContentModeCommands.LoadSchedulesCommand.Unregister(_loadSchedulesCommand);
            ContentModeCommands.LoadSelectedCommand.Unregister(_loadSelectedCommand);
            ContentModeCommands.LoadSheetsCommand.Unregister(_loadSheetsCommand);
            ContentModeCommands.LoadTemplateCommand.Unregister(_loadTemplateCommand);
            ContentModeCommands.LoadTypeCatalogCommand.Unregister(_loadTypeCatalogCommand);
            ContentModeCommands.OpenFileCommand.Unregister(_openFileCommand);
            ContentModeCommands.PlaceFamilySymbolCommand.Unregister(_placeFamilySymbolCommand);
            ContentModeCommands.SearchCompleteCommand.Unregister(_searchCompleteCommand);
            // SearchComplete and SelectionChanged appear in the opposite order from
            // RegisterCommands. The order does not matter here because each call names its own
            // command and field.
            ContentModeCommands.SelectionChangedCommand.Unregister(_selectionChangedCommand);
            ContentModeCommands.ShowFamilyDetailCommand.Unregister(_showFamilyDetailCommand);
            ContentModeCommands.ShowPreviewControlCommand.Unregister(_showPreviewControlCommand);
            ContentModeCommands.TabSelectionChangeCommand.Unregister(_tabSelectionChangeCommand);
            ContentModeCommands.ToggleDisplayThisCommand.Unregister(_toggleDisplayThisCommand);
            ContentModeCommands.UpgradeRevitFileCommand.Unregister(_upgradeRevitFileCommand);
            // This matches the SelectionOption registration. It is the last of the unregister
            // calls that Dispose relies on.
            ContentModeCommands.SelectionOptionCommand.Unregister(_selectionOptionCommand);
        }


        /// <summary>
        ///     Initialize the ViewModel
        /// </summary>
        public override void OnInitialize()
        {
            // Base initialization runs first, before the subscriptions and the Idling handlers
            // below are attached.
            base.OnInitialize();

            // A single try covers every step. If one subscription throws, the remaining
            // subscriptions, both Idling handlers and the folder cleanup are all skipped, and the
            // error is only logged. Only the RefreshThumbnails subscription asks for
            // ThreadOption.UIThread, so its handler is delivered on the UI thread. The other
            // subscriptions use the aggregator's default delivery.
            try
            {
                // Listens to the UI updated event
                EventAggregator
                    .GetEvent<AVAIL.UI.Core.Events.AvailEvents.UIUpdated>()
                    .Subscribe(UIUpdated);

                // Listens to experimental toggle
                EventAggregator
                    .GetEvent<AVAIL.UI.Core.Events.AvailEvents.EnableExperimentalEvent>()
                    .Subscribe(EnableExperimentalHandler);

                // Listens to an event to update UI
                EventAggregator.GetEvent<Events.AvailEvents.LoadItem>()
                    .Subscribe(UpdateUIEventHandler);

                // Listens to an event to refresh the current UI
                EventAggregator.GetEvent<Events.AvailEvents.RefreshItem>()
                    .Subscribe(Refresh);

                // Listens to an event to refresh the thumbnails
                EventAggregator.GetEvent<Events.AvailEvents.RefreshThumbnails>()
                    .Subscribe(UpdateThumbnailsEventHandler, ThreadOption.UIThread);


                // Two separate handlers, OnIdling and Application_IdleEvent, are attached to
                // Revit's Idling event. Both run on each idle notification, in the order they were
                // attached. They are added after the aggregator subscriptions, so a failure in any
                // earlier subscription leaves them unattached.
                RevitApp.UIControlledApplication.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(OnIdling);
                RevitApp.UIControlledApplication.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(Application_IdleEvent);
                
                // Folder cleanup is the final step. An exception here is caught below, but the
                // subscriptions and Idling handlers above are already attached by then.
                TryToDeleteTemporaryServicesFolder();
            }
            catch (Exception exc)
            {
                // The exception is logged and not rethrown, so the constructor still returns a
                // presenter even if part of the setup did not complete.
                LOG.Error("Error occurred during Initialization. ERROR ", exc);
            }
        }

        /// <summary>
        ///     Called on View Open
        /// </summary>
        public override void OnLoad()
        {
            // Only defers to the base class. View-open behaviour specific to this presenter would
            // be added after this call.
            base.OnLoad();
        }

        /// <summary>
        /// Teardown order: commands are unregistered first, so command routing to these handlers is
        /// detached before Revit events and the view model are released.
        /// </summary>
        public override void Dispose()
        {
            // One try covers the whole teardown. An exception at any step skips the steps after
            // it.
            try
            {
                // ViewModel is read before anything is unregistered. A null ViewModel therefore
                // sends control straight to the catch, and no commands or events are unregistered.
                LOG.Debug(ViewModel.Filename);

                // Unregister Commands
                UnregisterCommands();

                // Unregister events.
                UnregisterEvents(RevitApp.UIApplication);

                // Dispose ViewModel
                ViewModel.Dispose();
            }
            catch (Exception e)
            {
                // The error is logged and swallowed, so callers of Dispose never see a teardown
                // failure.
                LOG.Error(e);
            }
        }
        #endregion
    }
}
