using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using static Hydrogen.Net.Core.Events.ContentEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// Content found by a search across channels, a channel group or an add-in application, one
    /// page at a time.
    /// </summary>
    public class SearchResultsPresenter : PresenterBase<SearchResultsView, SearchResultsViewModel>
    {
        private const int DEFAULT_ITEMS_PER_PAGE = 200;

        private readonly IChannelService _channelService;
        private SearchItem _currentSearch;

        private ICommand _scrollCommand;
        private ICommand _refreshCommand;
        private ICommand _clearSearchCommand;
        private ICommand _contentSelectionChangedCommand;
        private ICommand _contentDeselectionChangedCommand;
        private ICommand _doubleClickChannelCommand;
        private ICommand _viewModeChangedCommand;
        private ICommand _iconSliderChangedCommand;

        public SearchResultsPresenter(IErrorCodeMapService errorCodeMapService, IChannelService channelService) : base(errorCodeMapService)
        {
            _channelService = channelService;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            SearchResultsCommands.ScrollCommand.Register(_scrollCommand = new RelayCommand(OnScroll));
            SearchResultsCommands.RefreshCommand.Register(_refreshCommand = new RelayCommand(OnRefresh));
            SearchResultsCommands.ClearSearchCommand.Register(_clearSearchCommand = new RelayCommand(() => MainChannelsCommand.ClearSearchCommand.TryExecute(null)));
            SearchResultsCommands.ContentSelectionChangedCommand.Register(_contentSelectionChangedCommand = new RelayCommand<IList>(OnContentSelectionChanged));
            SearchResultsCommands.ContentDeselectionChangedCommand.Register(_contentDeselectionChangedCommand = new RelayCommand(() => EventAggregator.GetEvent<DeselectionChange>().Publish()));
            SearchResultsCommands.DoubleClickChannelCommand.Register(_doubleClickChannelCommand = new RelayCommand<ChannelViewModel>(channel => MainChannelsCommand.ChannelSelectionCommand.TryExecute(channel)));
            SearchResultsCommands.ViewModeChangedCommand.Register(_viewModeChangedCommand = new RelayCommand<ViewMode>(mode => ViewModel.ViewMode = mode));
            SearchResultsCommands.IconSliderChangedCommand.Register(_iconSliderChangedCommand = new RelayCommand<double>(ratio => ViewModel.IconRatio = ratio));
        }

        public override void UnregisterCommands()
        {
            SearchResultsCommands.ScrollCommand.Unregister(_scrollCommand);
            SearchResultsCommands.RefreshCommand.Unregister(_refreshCommand);
            SearchResultsCommands.ClearSearchCommand.Unregister(_clearSearchCommand);
            SearchResultsCommands.ContentSelectionChangedCommand.Unregister(_contentSelectionChangedCommand);
            SearchResultsCommands.ContentDeselectionChangedCommand.Unregister(_contentDeselectionChangedCommand);
            SearchResultsCommands.DoubleClickChannelCommand.Unregister(_doubleClickChannelCommand);
            SearchResultsCommands.ViewModeChangedCommand.Unregister(_viewModeChangedCommand);
            SearchResultsCommands.IconSliderChangedCommand.Unregister(_iconSliderChangedCommand);
        }

        /// <summary>
        /// Starts a new search for the item's text, narrowed to its channel, channel group or
        /// application when it has one, and shows the first page.
        /// </summary>
        public async Task Search(SearchItem item, CancellationToken ct)
        {
            _currentSearch = item;
            ViewModel.CleanupView();
            ViewModel.SetSearch(item.Text ?? string.Empty);
            ViewModel.CurrentAddin = item.Application?.Application;
            await LoadPage(1, ct);
        }

        private async Task LoadPage(int page, CancellationToken ct)
        {
            if (_currentSearch == null || ViewModel.IsBusyLoadingPageOfContent)
            {
                return;
            }
            try
            {
                ViewModel.IsBusyLoadingPageOfContent = true;
                var request = new SearchRequest(page, DEFAULT_ITEMS_PER_PAGE, page == 1 ? null : ViewModel.PagingState)
                    .AddQuery(_currentSearch.Text ?? string.Empty)
                    .AddChannelsAggregation();
                if (_currentSearch.Channel != null)
                {
                    request.AddChannel(_currentSearch.Channel.Channel.Id);
                }
                if (_currentSearch.ChannelGroup != null && !_currentSearch.ChannelGroup.IsAll)
                {
                    request.AddChannelGroups(new[] { _currentSearch.ChannelGroup.Id });
                }
                if (_currentSearch.Application != null)
                {
                    request.AddAddins(new[] { _currentSearch.Application.Id });
                }

                var result = await _channelService.SearchAsync(request, ct, Hydrogen.Net.Core.Authorization.Constants.CLAIMS_CONTENT);
                ViewModel.PopulateContentList(result.Results);
                ViewModel.ContentCount = result.ResultSize;
                ViewModel.PagingState = result.PagingState;
                ViewModel.NumberOfPagesLoaded = page;
                ViewModel.AllPagesLoaded = ViewModel.ContentList.Count >= result.ResultSize || result.Results.Count == 0;
            }
            catch (OperationCanceledException)
            {
                LOG.Debug("Search cancelled");
            }
            catch (Exception e)
            {
                LOG.Error("Search failed - ERROR ", e);
            }
            finally
            {
                ViewModel.IsBusyLoadingPageOfContent = false;
            }
        }

        private async void OnScroll()
        {
            if (!ViewModel.AllPagesLoaded)
            {
                await LoadPage(ViewModel.NumberOfPagesLoaded + 1, CancellationToken.None);
            }
        }

        private async void OnRefresh()
        {
            if (_currentSearch != null)
            {
                await Search(_currentSearch, CancellationToken.None);
            }
        }

        private void OnContentSelectionChanged(IList selectedItems)
        {
            var content = selectedItems?.OfType<ContentViewModel>().Select(x => x.Content).ToList();
            if (content == null || content.Count == 0)
            {
                return;
            }
            ViewModel.CurrentSelectedContent = selectedItems.OfType<ContentViewModel>().Last();
            EventAggregator.GetEvent<SelectionChange>().Publish(new ContentSelectionArgs(content, content.Last().Channels?.FirstOrDefault()));
        }
    }
}
