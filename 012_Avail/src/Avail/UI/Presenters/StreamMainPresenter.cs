/*
 * Shows stream servers and their stream definitions, and passes the screen's commands on to the
 * stream service. LoadStreams fetches the servers and selects the first one; selecting a server
 * loads its definitions, restores the stored icon ratio when definitions come back, and tracks a
 * "View" analytics event. Create and edit fetch a StreamCreatePresenter from the service provider
 * and publish it through FullViewOpenEvent. When a StreamCreateEvent arrives, the current server
 * is reloaded and the new definition is selected. Delete asks for confirmation first, rescan
 * patches the definition, and the view filters by the search text.
 */
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Windows;
using System.Windows.Input;

using Avail.Stream;

using Avail.UI.UserSettings;
using System.Threading;
using System.Threading.Tasks;
using static Hydrogen.Net.Core.Events.StreamEvents;
using Hydrogen.Net.Core.Models.Analytics;
using Microsoft.Extensions.DependencyInjection;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Avail.Stream.Models.Analytics;
using static Hydrogen.Net.Core.Events.NavigationEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// Each command handler wraps its work in try/catch and logs failures with LOG.Error, so errors
    /// from the service or view never leave a command callback.
    /// </summary>
    public class StreamMainPresenter : PresenterBase<StreamMainView, StreamMainViewModel>
    {
        public IAuthorizationService AuthorizationService { get; set; }
        public IAnalyticsService AnalyticsService { get; set; }
        public IStreamService StreamService { get; set; }

        /// <summary>
        /// The registered command instances are kept so that UnregisterCommands can pass the same
        /// objects back to Unregister.
        /// </summary>
        ICommand _createStreamDefinitionCommand;
        ICommand _deleteStreamDefinition;
        ICommand _editStreamDefinition;
        ICommand _rescanStreamDefinition;
        ICommand _streamServerSelected;
        ICommand _streamDefinitionSelected;
        ICommand _iconSliderChangedCommand;
        ICommand _clearSearchCommand;
        ICommand _searchCommand;

        /// <summary>
        /// These flags back the CanExecute callbacks. They start true, and no code in this class
        /// assigns them, so the guarded commands stay enabled.
        /// </summary>
        bool _canCreate = true;
        bool _canDelete = true;
        bool _canEdit = true;
        bool _canIconRatioChange = true;
        bool _canSelectServer = true;

        readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// The constructor calls OnInitialize itself once the services are stored, so the services
        /// are set before any base initialization runs.
        /// </summary>
        public StreamMainPresenter(IErrorCodeMapService errorCodeMapService, IServiceProvider serviceProvider, IAuthorizationService authorizationService, IAnalyticsService analyticsService, IStreamService streamService) : base(errorCodeMapService)
        {
            _serviceProvider = serviceProvider;
            AuthorizationService = authorizationService;
            AnalyticsService = analyticsService;
            StreamService = streamService;
            OnInitialize();
        }

        public override void OnInitialize()
        {
            base.OnInitialize();
        }

        public override void OnLoad()
        {
            base.OnLoad();
            // Search mode is reset on every load, so the view does not reopen in a searching state
            // left over from an earlier visit.
            this.ViewModel.IsSearching = false;
        }

        public override void RegisterCommands()
        {
            StreamMainCommands.CreateStreamDefinitionCommand.Register(_createStreamDefinitionCommand = new RelayCommand(OnCreateNewStreamDefintion, CanCreate));
            StreamMainCommands.DeleteStreamDefinition.Register(_deleteStreamDefinition = new CommandBase<StreamDefinitionViewModel>(OnDeleteStreamDefintion, CanDelete));
            StreamMainCommands.EditStreamDefinition.Register(_editStreamDefinition = new CommandBase<StreamDefinitionViewModel>(OnEditStreamDefintion, CanEdit));
            StreamMainCommands.RescanStreamDefinition.Register(_rescanStreamDefinition = new CommandBase<StreamDefinitionViewModel>(OnRescanStreamDefinition, CanRescan));
            StreamMainCommands.IconSliderChangedCommand.Register(_iconSliderChangedCommand = new RelayCommand(OnIconRatioChange, CanIconRatioChange));
            StreamMainCommands.StreamServerSelected.Register(_streamServerSelected = new CommandBase<StreamServerViewModel>(OnStreamServerSelected, CanSelectServer));
            // Selecting a definition, clearing the search and searching have no CanExecute
            // callback, unlike the other commands registered here.
            StreamMainCommands.StreamDefinitionSelected.Register(_streamDefinitionSelected = new CommandBase<StreamDefinitionViewModel>(OnStreamDefintionSelected));
            StreamMainCommands.ClearSearchCommand.Register(_clearSearchCommand = new RelayCommand(OnClearSearch));
            StreamMainCommands.SearchCommand.Register(_searchCommand = new CommandBase<string>(OnSearch));
        }

        public override void UnregisterCommands()
        {
            StreamMainCommands.CreateStreamDefinitionCommand.Unregister(_createStreamDefinitionCommand);
            StreamMainCommands.DeleteStreamDefinition.Unregister(_deleteStreamDefinition);
            StreamMainCommands.EditStreamDefinition.Unregister(_editStreamDefinition);
            StreamMainCommands.RescanStreamDefinition.Unregister(_rescanStreamDefinition);
            StreamMainCommands.IconSliderChangedCommand.Unregister(_iconSliderChangedCommand);
            StreamMainCommands.StreamServerSelected.Unregister(_streamServerSelected);
            StreamMainCommands.StreamDefinitionSelected.Unregister(_streamDefinitionSelected);
            StreamMainCommands.ClearSearchCommand.Unregister(_clearSearchCommand);
            StreamMainCommands.SearchCommand.Unregister(_searchCommand);
        }

        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<StreamCreateEvent>().Subscribe(StreamDefinitionCreateEventHandler);
        }

        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<StreamCreateEvent>().Unsubscribe(StreamDefinitionCreateEventHandler);
        }

        /// <summary>
        /// Handles a definition created in the full view. The reload of the current server is
        /// started without awaiting, because OnStreamServerSelected is async void. The new
        /// definition is therefore assigned as SelectedStreamDefinition once the reload reaches its
        /// first await, while the server's definitions may still be loading. obj must be a
        /// StreamDefinition, and a failed cast is logged.
        /// </summary>
        private void StreamDefinitionCreateEventHandler(object obj)
        {
            try
            {
                this.OnStreamServerSelected(this.ViewModel.SelectedStreamServer);
                this.ViewModel.SelectedStreamDefinition = new StreamDefinitionViewModel((StreamDefinition)obj);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        #region CanMethods
        private bool CanCreate()
        {
            return _canCreate;
        }
        private bool CanDelete()
        {
            return _canDelete;
        }
        private bool CanEdit()
        {
            return _canEdit;
        }
        private bool CanRescan()
        {
            // Rescan is always allowed; it has no flag of its own.
            return true;
        }
        private bool CanIconRatioChange()
        {
            return _canIconRatioChange;
        }
        private bool CanSelectServer()
        {
            return _canSelectServer;
        }
        #endregion

        /// <summary>
        /// IsBusy stays true for the whole load and is reset in finally, even on cancellation or
        /// error. The token reaches only GetServersAsync; loading the first server's definitions
        /// does not observe it. With no servers, nothing is selected and the definition list is
        /// left as it was.
        /// </summary>
        public async Task LoadStreams(CancellationToken ct = default)
        {
            try
            {
                this.ViewModel.IsBusy = true;
                ClearSearch();
                await GetandSetServers(ct);
                StreamServerViewModel firstModel = this.ViewModel.StreamServers.FirstOrDefault();
                if (firstModel != null)
                {
                    await this.StreamServerSelected(firstModel);
                }
            }
            catch (System.OperationCanceledException) { }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                this.ViewModel.IsBusy = false;
            }
        }

        private void OnStreamDefintionSelected(StreamDefinitionViewModel obj)
        {
            try
            {
                EventAggregator.GetEvent<StreamDefinitionSelectionEvent>().Publish(obj);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        #region Search
        private void OnSearch(string searchTerms)
        {
            try
            {
                Search(searchTerms);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// The view does the filtering; the view model only records the search terms.
        /// </summary>
        private void Search(string searchTerms)
        {
            OnSearchStreamDefinitions(searchTerms);
            this.ViewModel.SetSearch(searchTerms);
        }

        private void OnClearSearch()
        {
            try
            {
                ClearSearch();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Clearing is a search for the empty string, so the view shows its whole list again, and
        /// IsSearching is reset before that happens.
        /// </summary>
        private void ClearSearch()
        {
            this.ViewModel.IsSearching = false;
            OnSearchStreamDefinitions(string.Empty);
        }
        #endregion

        private async Task GetandSetServers(CancellationToken ct = default)
        {
            var servers = await this.StreamService.GetServersAsync(ct);
            // GetServersAsync's results are cast item by item, so an element that is not a
            // StreamServer throws InvalidCastException when SetStreamServers enumerates the
            // sequence.
            this.ViewModel.SetStreamServers(servers.Cast<StreamServer>());
        }

        private void OnSearchStreamDefinitions(string terms)
        {
            this.View.SearchStreamDefinitions(terms);
        }

        /// <summary>
        /// async void wrapper for the command binding. Awaiting inside try/catch keeps exceptions
        /// from StreamServerSelected from escaping the async void method.
        /// </summary>
        private async void OnStreamServerSelected(StreamServerViewModel vm)
        {
            try
            {
                await this.StreamServerSelected(vm);

            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// A null server is ignored. The selection is stored before the definitions are fetched.
        /// When GetAsync returns null, the old definition list and icon ratio are kept, but the
        /// "View" analytics event is still tracked.
        /// </summary>
        private async Task StreamServerSelected(StreamServerViewModel vm)
        {
            if (vm != null)
            {
                this.ViewModel.SetSelectedStreamServer(vm);
                var definitions = await this.StreamService.GetAsync(vm.StreamServer);
                if (definitions != null)
                {
                    this.ViewModel.SetStreamDefinitions((IEnumerable<StreamDefinition>)definitions);
                    SetPreviewImageRatio();
                }

                // track server selection
                StreamEventActivity analytics = new StreamEventActivity("View", "Stream", vm.StreamServer.Name, 1);
                analytics.SourceApplication = "AVAIL";
                analytics.SourceMode = "Stream";
                analytics.StreamServer = vm.StreamServer;
                this.AnalyticsService.Track(analytics);
            }
        }

        private void OnCreateNewStreamDefintion()
        {
            try
            {
                StartStreamFullView(false);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// The order of calls matters: the server is set before the optional definition, and the
        /// presenter is made active before FullViewOpenEvent hands it to whatever shows full views.
        /// A create passes false, so no definition is set.
        /// </summary>
        private void StartStreamFullView(bool isEdit = false)
        {
            StreamCreatePresenter createPresenter = _serviceProvider.GetService<StreamCreatePresenter>();
            createPresenter.LoadChannelsAsync();
            createPresenter.SetStreamServer(this.ViewModel.SelectedStreamServer);
            if (isEdit)
            {
                createPresenter.SetStreamDefinition(this.ViewModel.SelectedStreamDefinition);
            }
            createPresenter.SetAsActive();
            EventAggregator.GetEvent<FullViewOpenEvent>().Publish(createPresenter);
        }

        private void OnEditStreamDefintion(StreamDefinitionViewModel obj)
        {
            try
            {
                EditStreamDefinition(obj);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// The command parameter is not used; edit opens whatever
        /// ViewModel.SelectedStreamDefinition holds at that moment.
        /// </summary>
        private void EditStreamDefinition(StreamDefinitionViewModel obj)
        {
            StartStreamFullView(true);
        }

        private async void OnRescanStreamDefinition(StreamDefinitionViewModel obj)
        {
            try
            {
                await RescanStreamDefinition(obj);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Asks the service to start a rescan right away. The local definition list is not
        /// refreshed here.
        /// </summary>
        private async Task RescanStreamDefinition(StreamDefinitionViewModel obj)
        {
            await this.StreamService.PatchStreamDefinitionAsync((StreamDefinition)obj, new StreamDefinitionPatchRequest(StreamDefinitionRescanState.StartRescanNow));
        }

        private async void OnDeleteStreamDefintion(StreamDefinitionViewModel obj)
        {
            try
            {
                await DeleteStreamDefinition(obj);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Nothing happens unless the user confirms. The definition is removed from the view model
        /// only after the service delete finishes. If the delete throws, the item stays listed and
        /// OnDeleteStreamDefintion logs the error. The analytics event reads vm.TargetChannel and
        /// vm.StreamServer, so both must be set.
        /// </summary>
        public async Task DeleteStreamDefinition(StreamDefinitionViewModel vm)
        {
            if (ShowDeleteStreamConfirmDialog())
            {
                await this.StreamService.DeleteStreamDefinitionAsync(vm.StreamDefinition);
                this.ViewModel.RemoveStreamDefintion(vm);
                StreamEventActivity analytics = new StreamEventActivity("Delete Definition", "Stream", vm.Name, 1);
                analytics.SourceApplication = "AVAIL";
                analytics.SourceMode = "Stream";
                analytics.Channel = vm.TargetChannel.Channel;
                analytics.StreamServer = vm.StreamServer.StreamServer;
                analytics.StreamDefinition = vm.StreamDefinition;
                this.AnalyticsService.Track(analytics);
            }
        }

        /// <summary>
        /// The modal alert is centred on the application's main window. ShowDialog returns a
        /// nullable bool, so a dialog closed without a result (null) counts as a refusal, the same
        /// as false.
        /// </summary>
        private bool ShowDeleteStreamConfirmDialog()
        {
            var deleteAlert = new DeleteStreamDefinitionAlert()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };

            var result = deleteAlert.ShowDialog();
            return result != null && result.Value;
        }

        /// <summary>
        /// Loads the saved icon ratio into the view model each time a server's definitions are
        /// shown.
        /// </summary>
        private void SetPreviewImageRatio()
        {
            double ratio = UserSettingsHelper.GetMainIconRatio();
            this.ViewModel.IconRatio = ratio;
        }

        private void OnIconRatioChange()
        {
            try
            {
                IconRatioChange();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Saves only when the slider's value differs from the stored one. For example, a stored
        /// 1.0 and a slider at 1.5 saves 1.5, while a slider still at 1.0 writes nothing.
        /// </summary>
        private void IconRatioChange()
        {
            double ratio = UserSettingsHelper.GetMainIconRatio();
            if (this.ViewModel.IconRatio != ratio)
            {
                UserSettingsHelper.SaveMainIconRatio(this.ViewModel.IconRatio);
            }
        }
    }
}
