/*
 * Runs the search box of the channels UI. It shows and hides the box, lists recent searches,
 * narrows the search to a channel, channel group, application or stream, and sends the search to
 * the matching MainChannelsCommand command. Each SearchCommands entry is bound to a RelayCommand
 * whose On* handler marks the presenter busy, logs any exception and calls the real method. All
 * paths share the view model's SearchScope, TextBoxValue and its static and dynamic item lists.
 * The scope decides which recent searches LoadSearchBoxItems asks for and which branch
 * ExecuteSearch takes.
 */
namespace Avail.UI.Presenters
{
    using AVAIL.Infrastructure;
    using AVAIL.Infrastructure.Interfaces;
    using Avail.UI.Commands;
    using Avail.UI.ViewModels;
    using Avail.UI.Views;
    using static Hydrogen.Net.Core.Events.ChannelEvents;
    using Hydrogen.Net.Core.Models;
    using Hydrogen.Net.Services;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Principal;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Presenter bound to SearchView and SearchViewModel; View and ViewModel come from
    /// PresenterBase.
    /// </summary>
    public class SearchPresenter :
    PresenterBase<SearchView, SearchViewModel>
    {
        public IRecentSearchesService RecentSearchesService { get; set; }

        public IParameterService ParameterService { get; set; }
        public IAddinApplicationService AddinApplicationService { get; set; }
        /// <summary>
        /// The command instances are kept in fields so UnregisterCommands can pass the same objects
        /// that RegisterCommands handed to each SearchCommands entry.
        /// </summary>
        private ICommand _launchSearchBoxCommand;
        private ICommand _closeSearchBoxCommand;
        private ICommand _loadSearchItemsCommand;
        private ICommand _searchCommand;
        private ICommand _clearSearchCommand;
        private ICommand _deleteRecentSearchCommand;
        private ICommand _navigateToChannelCommand;
        private ICommand _navigateToChannelGroupCommand;
        private ICommand _clearScopeCommand;
        private ICommand _addAsScopeCommand;

        public SearchPresenter(IErrorCodeMapService errorCodeMapService,
                               IRecentSearchesService recentSearchesService,
                               IParameterService parameterService,
                               IAddinApplicationService addinApplicationService)
          : base(errorCodeMapService)
        {
            this.RecentSearchesService = recentSearchesService;
            this.ParameterService = parameterService;
            this.AddinApplicationService = addinApplicationService;

            // OnInitialize runs only after the three services are assigned, so anything it
            // triggers can already use them.
            this.OnInitialize();
        }

        /// <summary>
        /// Adds nothing to the base initialization; it is only the place to extend it.
        /// </summary>
        public override void OnInitialize()
        {
            base.OnInitialize();
        }

        public override void RegisterCommands()
        {
            SearchCommands.LaunchSearchBoxCommand.Register(this._launchSearchBoxCommand = new RelayCommand(this.OnOpenSearchBox));
            SearchCommands.CloseSearchBoxCommand.Register(this._closeSearchBoxCommand = new RelayCommand(this.OnCloseSearchBox));
            // Only loading search items has a CanExecute guard, so the recent-searches list can be
            // refreshed only while the local credentials are authenticated.
            SearchCommands.LoadSearchItemsCommand.Register(this._loadSearchItemsCommand = new RelayCommand<string>(this.OnLoadSearchBoxItems, this.CanExecute));
            SearchCommands.NavigateToChannelCommand.Register(this._navigateToChannelCommand = new RelayCommand<SearchItem>(this.OnNavigateToChannel));
            SearchCommands.NavigateToChannelGroupCommand.Register(this._navigateToChannelGroupCommand = new RelayCommand<SearchItem>(this.OnNavigateToChannelGroup));
            SearchCommands.SearchCommand.Register(this._searchCommand = new RelayCommand<SearchItem>(this.OnExecuteSearch));
            SearchCommands.ClearSearchCommand.Register(this._clearSearchCommand = new RelayCommand(this.OnClearSearchText));
            SearchCommands.ClearScopeCommand.Register(this._clearScopeCommand = new RelayCommand(this.OnClearSearchScope));
            SearchCommands.DeleteRecentSearchCommand.Register(this._deleteRecentSearchCommand = new RelayCommand<SearchItem>(this.OnDeleteRecentSearch));
            SearchCommands.AddAsScopeCommand.Register(this._addAsScopeCommand = new RelayCommand<SearchItem>(this.OnAddSearchItemAsSearchScope));
        }

        public override void UnregisterCommands()
        {
            SearchCommands.LaunchSearchBoxCommand.Unregister(this._launchSearchBoxCommand);
            SearchCommands.CloseSearchBoxCommand.Unregister(this._closeSearchBoxCommand);
            SearchCommands.LoadSearchItemsCommand.Unregister(this._loadSearchItemsCommand);
            SearchCommands.NavigateToChannelCommand.Unregister(this._navigateToChannelCommand);
            SearchCommands.NavigateToChannelGroupCommand.Unregister(this._navigateToChannelGroupCommand);
            SearchCommands.SearchCommand.Unregister(this._searchCommand);
            SearchCommands.ClearSearchCommand.Unregister(this._clearSearchCommand);
            SearchCommands.ClearScopeCommand.Unregister(this._clearScopeCommand);
            SearchCommands.DeleteRecentSearchCommand.Unregister(this._deleteRecentSearchCommand);
            SearchCommands.AddAsScopeCommand.Unregister(this._addAsScopeCommand);
        }

        protected override void RegisterEvents()
        {
            // These events are static, so the static event holds a reference to this presenter
            // until UnregisterEvents removes both handlers.
            ChannelGroupViewModel.ChannelGroupSelected += this.ChannelGroupSelected;
            ChannelGroupViewModel.ChannelGroupDeselected += this.ChannelGroupDeselected;
        }

        protected override void UnregisterEvents()
        {
            ChannelGroupViewModel.ChannelGroupSelected -= this.ChannelGroupSelected;
            ChannelGroupViewModel.ChannelGroupDeselected -= this.ChannelGroupDeselected;
        }

        private void ChannelGroupSelected(object sender, ChannelGroupViewModel channelGroupViewModel)
        {
            // A null group or the "All" group removes the scope and puts back the unscoped prompt;
            // any other group becomes the search scope.
            if (channelGroupViewModel != null && !channelGroupViewModel.IsAll)
            {
                this.ViewModel.SearchScope = new SearchScopeViewModel(channelGroupViewModel);
            }
            else
            {
                this.ViewModel.SearchScope = null;
                this.ViewModel.ClosedSearchBoxText = "Search Across All Channels";
            }
        }

        private void ChannelGroupDeselected(object sender, ChannelGroupViewModel channelGroupViewModel)
        {
            // Deselecting any group always falls back to searching across all channels, whatever
            // the current scope is.
            this.ViewModel.SearchScope = null;
            this.ViewModel.ClosedSearchBoxText = "Search Across All Channels";
        }

        /// <summary>
        /// Handles a search request from outside the search box. An empty or null query is ignored
        /// before the window is touched. With an AddinId, the scope is set to that application
        /// first. A plain query item then takes the scoped Application branch of ExecuteSearch, and
        /// SearchAddinCommand runs with item.Application set. Failures are logged and not rethrown.
        /// </summary>
        public async System.Threading.Tasks.Task SearchEventHandler(SearchEventArgs args)
        {
            try
            {
                if (string.IsNullOrEmpty(args.Query))
                {
                    return;
                }

                this.BringWindowToTop();

                var item = new SearchItem(args.Query);

                if (args.AddinId.HasValue)
                {
                    var addinApp = await this.AddinApplicationService.GetAsync(args.AddinId.Value);
                    this.ViewModel.SearchScope = new SearchScopeViewModel(new ApplicationViewModel(addinApp));
                }

                this.OnExecuteSearch(item);
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }
        }

        public bool CanExecute(string args)
        {
            // The args are ignored. Null credentials give false through the null-conditional
            // operator and the ?? fallback.
            return ((IIdentity)ApplicationContext.LocalCredentials)?.IsAuthenticated ?? false;
        }

        /// <summary>
        /// Returns the view model to its unscoped start: both item lists are empty, there is no
        /// scope and no text, and the closed box shows the all-channels prompt.
        /// </summary>
        public void ResetViewModel()
        {
            this.ViewModel.DynamicSearchBoxItems.Clear();

            this.ViewModel.SearchScope = null;
            this.ViewModel.TextBoxValue = string.Empty;
            this.ViewModel.ClosedSearchBoxText = "Search Across All Channels";

            this.ViewModel.StaticSearchBoxItems.Clear();
        }

        /// <summary>
        /// DeferRefresh holds back the collection view's refresh until the using block ends, so the
        /// view refreshes once instead of once per added item. The static list is cleared first, so
        /// each call starts empty before channels, groups and applications are added.
        /// </summary>
        public void LoadSearchableItems(IEnumerable<ChannelViewModel> channels, IEnumerable<ChannelGroupViewModel> channelGroups, IEnumerable<ApplicationViewModel> applications)
        {
            using (this.ViewModel.StaticSearchBoxListCollectionView.DeferRefresh())
            {
                this.ViewModel.StaticSearchBoxItems.Clear();

                this.ViewModel.AddChannels(channels);
                this.ViewModel.AddChannelGroups(channelGroups);
                this.ViewModel.AddApplications(applications);
            }
        }

        private async void OnClearSearchScope()
        {
            try
            {
                await this.ClearSearchScope();
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }
        }

        /// <summary>
        /// Removes the scope, then reloads recent searches. With no scope, channelId stays null in
        /// LoadSearchBoxItems. Focus returns to the text box so the user can keep typing.
        /// </summary>
        public async System.Threading.Tasks.Task ClearSearchScope()
        {
            this.ViewModel.ClearSearchScope();

            await this.LoadSearchBoxItems();

            View.SearchTextBox.Focus();
        }

        /// <summary>
        /// When the current scope is already a channel, static items belonging to any other channel
        /// are removed. Items without a channel and items for the selected channel stay. For
        /// example, with items for channels 1, 2 and 3, selecting channel 2 removes the items for 1
        /// and 3. The check reads the old scope before it is replaced below.
        /// </summary>
        public void ChannelSelected(ChannelViewModel channel)
        {
            if (this.ViewModel.SearchScope != null
                && this.ViewModel.SearchScope.SearchScopeType == SearchScopeType.Channel)
            {
                var existingChannels = this.ViewModel.StaticSearchBoxItems.Where(x => x.Channel != null && x.Channel.Id != channel.Id).ToList();

                this.ViewModel.StaticSearchBoxItems.RemoveRange(existingChannels);
            }

            // Scope change and tag additions share one deferred refresh so the static list redraws
            // once.
            using (this.ViewModel.StaticSearchBoxListCollectionView.DeferRefresh())
            {
                this.ViewModel.SearchScope = new SearchScopeViewModel(channel);

                this.ViewModel.AddChannelTags(channel);
            }
        }

        public void StreamSelected()
        {
            // A stream scope makes LoadSearchBoxItems return without asking for recent searches.
            this.ViewModel.SearchScope = new SearchScopeViewModel("Stream Definitions", false, SearchScopeType.Stream);
        }

        private async void OnOpenSearchBox()
        {
            try
            {
                await this.OpenSearchBox();
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }
        }

        /// <summary>
        /// Shows the box before focusing it. Focus is queued on the dispatcher at Background
        /// priority so it runs after the now-visible text box has been laid out. A collapsed
        /// element cannot take keyboard focus.
        /// </summary>
        public async System.Threading.Tasks.Task OpenSearchBox()
        {
            this.ViewModel.SearchBoxControlVisibility = Visibility.Visible;

            await this.View.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                this.View.SearchTextBox.Focus();
                Keyboard.Focus(this.View.SearchTextBox);
            }));

            // When a scope is set, the filter options are hidden.
            if (this.ViewModel.IsScoped)
            {
                this.ViewModel.FilterOptionsVisibility = Visibility.Collapsed;
            }

            // Loads recent searches with no terms, matching the current scope.
            await this.LoadSearchBoxItems();
        }

        private void OnCloseSearchBox()
        {
            try
            {
                this.CloseSearchBox();
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }
        }

        /// <summary>
        /// Only the dynamic recent-search items are dropped; the static items and the scope stay
        /// for the next opening.
        /// </summary>
        private void CloseSearchBox()
        {
            this.ViewModel.SearchBoxControlVisibility = Visibility.Collapsed;
            this.ViewModel.DynamicSearchBoxItems.Clear();
        }

        private void OnClearSearchText()
        {
            try
            {
                this.ClearSearchText();
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }
        }

        /// <summary>
        /// Besides emptying the box, the main channels view is told to clear its own search.
        /// </summary>
        private void ClearSearchText()
        {
            this.ViewModel.TextBoxValue = string.Empty;

            MainChannelsCommand.ClearSearchCommand.TryExecute();
        }

        /// <summary>
        /// Wraps ExecuteSearch in the busy state; the finally block clears busy even when the
        /// search throws.
        /// </summary>
        public void OnExecuteSearch(SearchItem item)
        {
            try
            {
                this.SetBusy();

                this.ExecuteSearch(item);
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }
            finally
            {
                this.SetNotBusy();
            }
        }

        /// <summary>
        /// Decides whether the item is run as a search or turned into a new scope. Items that
        /// become a scope keep the box open and return focus to the text box. Every other branch
        /// closes it.
        /// </summary>
        private void ExecuteSearch(SearchItem item)
        {
            bool closeSearchBox = true;
            bool isSelectedItem = false;

            // While scoped, the text box shows the item's text. An item carrying an application,
            // group or channel counts as a picked entry rather than typed text. The code reads
            // SearchScope members whenever IsScoped is true, so IsScoped must imply a non-null
            // SearchScope.
            if (this.ViewModel.IsScoped)
            {
                this.ViewModel.TextBoxValue = item.Text;

                if (item.Application != null || item.ChannelGroup != null || item.Channel != null)
                {
                    isSelectedItem = true;
                }
            }

            // For typed text under a scope, the scope kind picks the command. An application scope
            // is checked first, then a group, then a channel.
            if (this.ViewModel.IsScoped && !isSelectedItem)
            {
                if (this.ViewModel.SearchScope.Application != null)
                {
                    item.Application = this.ViewModel.SearchScope.Application;
                    MainChannelsCommand.SearchAddinCommand.TryExecute(item);
                }
                else if (this.ViewModel.SearchScope.ChannelGroup != null
                             && item.ChannelGroup == null)
                {
                    item.ChannelGroup = this.ViewModel.SearchScope.ChannelGroup;
                    MainChannelsCommand.SearchChannelGroupCommand.TryExecute(item);
                }
                else if (this.ViewModel.SearchScope.Channel != null
                            && item.Channel == null)
                {
                    // The closed-box text is set before the channel search runs. The box is closed
                    // here, and closeSearchBox stays true.
                    this.ViewModel.SetClosedSearchText();

                    item.Channel = this.ViewModel.SearchScope.Channel;
                    MainChannelsCommand.SearchCommand.TryExecute(item);

                    this.OnCloseSearchBox();
                }
                else if (item.Channel != null
                            && string.IsNullOrEmpty(this.ViewModel.TextBoxValue))
                {
                    this.ViewModel.SearchScope = new SearchScopeViewModel(item.Channel);
                    this.ViewModel.TextBoxValue = string.Empty;

                    closeSearchBox = false;
                }
                else if (item.ChannelGroup != null)
                {
                    this.ViewModel.SearchScope = new SearchScopeViewModel(item.ChannelGroup);
                    this.ViewModel.TextBoxValue = string.Empty;

                    closeSearchBox = false;
                }
                else if (item.Application != null)
                {
                    this.ViewModel.SearchScope = new SearchScopeViewModel(item.Application);
                    this.ViewModel.TextBoxValue = string.Empty;

                    closeSearchBox = false;
                }
                else
                {
                    MainChannelsCommand.SearchCommand.TryExecute(item);
                }
            }
            else if (item.ItemType == SearchItemType.RecentSearch)
            {
                this.ViewModel.TextBoxValue = item.Text;
                MainChannelsCommand.RecentSearchCommand.TryExecute(item);
            }
            else if (item.Channel != null
                && item.ItemType != SearchItemType.ChannelParameter
                && item.ItemType != SearchItemType.RecentSearch)
            {
                this.ViewModel.SearchScope = new SearchScopeViewModel(item.Channel);
                this.ViewModel.TextBoxValue = string.Empty;

                closeSearchBox = false;
            }
            else if (item.ChannelGroup != null)
            {
                this.ViewModel.SearchScope = new SearchScopeViewModel(item.ChannelGroup);
                this.ViewModel.TextBoxValue = string.Empty;

                closeSearchBox = false;
            }
            else if (item.Application != null)
            {
                this.ViewModel.SearchScope = new SearchScopeViewModel(item.Application);
                this.ViewModel.TextBoxValue = string.Empty;

                closeSearchBox = false;
            }
            else
            {
                MainChannelsCommand.SearchCommand.TryExecute(item);
            }

            // Runs for every branch: either the box closes or the text box gets focus back for the
            // next entry.
            if (closeSearchBox)
            {
                this.CloseSearchBox();
            }
            else
            {
                this.View.SearchTextBox.Focus();
            }
        }

        private void OnAddSearchItemAsSearchScope(SearchItem item)
        {
            try
            {
                this.SetBusy();

                this.AddSearchItemAsSearchScope(item);

                this.View.SearchTextBox.Focus();
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }
            finally
            {
                this.SetNotBusy();
            }
        }

        /// <summary>
        /// The scope is built from the whole item rather than from one of its channel, group or
        /// application parts. The text is emptied so the next entry searches inside it.
        /// </summary>
        private void AddSearchItemAsSearchScope(SearchItem item)
        {
            this.ViewModel.SearchScope = new SearchScopeViewModel(item);
            this.ViewModel.TextBoxValue = string.Empty;
        }

        private void OnNavigateToChannel(SearchItem item)
        {
            try
            {
                this.NavigateToChannel(item);
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }
        }

        /// <summary>
        /// Scopes to the item's channel, asks the main view to select that channel, and closes the
        /// box. This method expects item.Channel to be set.
        /// </summary>
        private void NavigateToChannel(SearchItem item)
        {
            this.ViewModel.SearchScope = new SearchScopeViewModel(item.Channel);
            this.ViewModel.SetClosedSearchText();
            this.ViewModel.TextBoxValue = string.Empty;

            MainChannelsCommand.ChannelSelectionCommand.TryExecute(item.Channel);

            this.CloseSearchBox();
        }

        private void OnNavigateToChannelGroup(SearchItem item)
        {
            try
            {
                this.NavigateToChannelGroup(item);
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }
        }

        /// <summary>
        /// The group search receives a new SearchItem built from item with Text empty, so the group
        /// opens without a query filter.
        /// </summary>
        private void NavigateToChannelGroup(SearchItem item)
        {
            this.ViewModel.SearchScope = new SearchScopeViewModel(item.ChannelGroup);
            this.ViewModel.SetClosedSearchText();
            this.ViewModel.TextBoxValue = string.Empty;

            var searchItem = new SearchItem(item)
            {
                Text = string.Empty
            };
            MainChannelsCommand.SearchChannelGroupCommand.TryExecute(searchItem);

            this.CloseSearchBox();
        }

        /// <summary>
        /// Handler for LoadSearchItemsCommand; terms is the text typed so far.
        /// </summary>
        private async void OnLoadSearchBoxItems(string terms)
        {
            try
            {
                this.SetBusy();

                await this.LoadSearchBoxItems(terms);
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }
            finally
            {
                this.SetNotBusy();
            }
        }

        /// <summary>
        /// Fills the dynamic list with recent searches. Blank or whitespace terms become null. A
        /// channel scope passes that channel's Id as a string. A stream scope only raises change
        /// notifications and returns without a query. Any other scope, or none, passes a null
        /// channelId. For example, terms "  " under a channel scope calls GetRecentSearchesAsync
        /// with the channel's Id and null. Returning inside the using block still disposes the
        /// deferral, so the view refreshes.
        /// </summary>
        private async System.Threading.Tasks.Task LoadSearchBoxItems(string terms = null)
        {
            using (this.ViewModel.DynamicSearchBoxListCollectionView.DeferRefresh())
            {
                string channelId = null;

                if (string.IsNullOrWhiteSpace(terms))
                {
                    terms = null;
                }

                if (this.ViewModel.IsScoped)
                {
                    if (this.ViewModel.SearchScope.SearchScopeType == SearchScopeType.Channel)
                    {
                        channelId = this.ViewModel.SearchScope.Channel.Id.ToString();
                    }
                    else if (this.ViewModel.SearchScope.SearchScopeType == SearchScopeType.Stream)
                    {
                        this.ViewModel.NotifyChanges();

                        return;
                    }
                }

                // A null result from the service is replaced by an empty list, so
                // AddRecentSearchResults always gets a sequence.
                var recentSearches = await this.RecentSearchesService.GetRecentSearchesAsync(channelId, terms) ?? new List<RecentSearch>();

                this.ViewModel.AddRecentSearchResults(recentSearches);
            }
        }

        private async void OnDeleteRecentSearch(SearchItem item)
        {
            try
            {
                await this.DeleteRecentSearch(item);
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }
        }

        /// <summary>
        /// The item leaves the list only after the service deletion finishes. If the service
        /// throws, the exception is logged by OnDeleteRecentSearch and the entry stays visible.
        /// </summary>
        private async System.Threading.Tasks.Task DeleteRecentSearch(SearchItem item)
        {
            await this.RecentSearchesService.DeleteRecentSearch(item.RecentSearch);

            this.ViewModel.DynamicSearchBoxItems.Remove(item);
        }

        /// <summary>
        /// Brings the main window forward for an outside search request. A hidden window is shown
        /// and a minimized one is restored before activation.
        /// </summary>
        private void BringWindowToTop()
        {
            if (!System.Windows.Application.Current.MainWindow.IsVisible)
            {
                System.Windows.Application.Current.MainWindow.Show();
            }

            if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal;
            }

            System.Windows.Application.Current.MainWindow.Activate();
            // Setting Topmost true and then false lifts the window above others without leaving it
            // pinned on top.
            System.Windows.Application.Current.MainWindow.Topmost = true;
            System.Windows.Application.Current.MainWindow.Topmost = false;
            System.Windows.Application.Current.MainWindow.Focus();
        }

        /// <summary>
        /// Returns early when already busy, so IsLoading set by the first caller is not
        /// overwritten. InvalidateRequerySuggested makes WPF re-check CanExecute for bound
        /// commands.
        /// </summary>
        public void SetBusy(bool isInitialLoad = false)
        {
            if (this.ViewModel.IsBusy)
            {
                return;
            }

            this.ViewModel.IsBusy = true;
            this.ViewModel.IsLoading = isInitialLoad;

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Does nothing unless busy. The reset runs through the view's dispatcher at Render
        /// priority. The caret moves to the end of the restored text so typing continues after it.
        /// This needs TextBoxValue to be non-null.
        /// </summary>
        public void SetNotBusy()
        {
            if (!this.ViewModel.IsBusy)
            {
                return;
            }

            View.Dispatcher.Invoke(new Action(() =>
            {
                this.ViewModel.IsBusy = false;
                this.ViewModel.IsLoading = false;
                this.View.SearchTextBox.CaretIndex = this.ViewModel.TextBoxValue.Length;

                CommandManager.InvalidateRequerySuggested();
            }), System.Windows.Threading.DispatcherPriority.Render);
        }
    }
}
