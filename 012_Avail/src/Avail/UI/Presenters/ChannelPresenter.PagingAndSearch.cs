/*
 * Handles the channel page's content flow: indexing content dropped onto the page, loading content
 * one page at a time as the user scrolls, and running or clearing searches. A drop is authorized
 * and parsed into paths or text, may pass a local-drive caution, and is then handed to the index
 * presenter with the room left under the content threshold. Scrolling, searching and clearing all
 * reach Scroll, which picks a tag-search, text-search or unfiltered loader in GetPageOfContent and
 * feeds the returned PageInformation into the content list, the filters and, when enabled, the key
 * cards. The current channel's NumberOfPagesLoaded, PagingState and AllPagesLoaded form the shared
 * paging state, and ResetScrollPosition must run before a first page is reloaded so the next
 * request starts again at page 1.
 */
namespace Avail.UI.Presenters
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using AVAIL.Infrastructure;
    using AVAIL.Infrastructure.Events;
    using AVAIL.Infrastructure.Interfaces;
    using AVAIL.Infrastructure.Models;
    using AVAIL.Infrastructure.Utility;
    using AVAIL.Infrastructure.Events;
    using Avail.UI.Commands;
    using Avail.UI.Controls;
    using Avail.UI.Helpers;
    using Avail.UI.Interfaces;
    using Avail.UI.Models;
    using Avail.UI.Properties;
    using Avail.UI.UserSettings;
    using Avail.UI.ViewModels;
    using Avail.UI.Views;
    using AvailAnalytics.Activities;
    using Hydrogen.Net.Core.Authorization;
    using static Hydrogen.Net.Core.Events.ChannelEvents;
    using static Hydrogen.Net.Core.Events.NavigationEvents;
    using Hydrogen.Net.Core.Models.Analytics;
    using Hydrogen.Net.Services;
    using Microsoft.Extensions.DependencyInjection;
    using Application = System.Windows.Application;

    /// <summary>
    /// Represents Channel Pages
    /// </summary>
    public partial class ChannelPresenter : PresenterBase<ChannelView, ChannelSelectedViewModel>, IStatusMessageProvider, IStatusProvider
    {
        #region Private Methods
        /// <summary>
        /// Drop handler for new content. Because it is async void, every exception is caught here,
        /// and the finally block clears the busy state on each path, including the early return
        /// when authorization fails.
        /// </summary>
        private async void OnAddContent(DragEventArgs e)
        {
            try
            {
                this.SetBusy(false);
                // Authorization is requested before the dropped data is read, with a content count
                // of one whatever the number of dropped items.
                var authorize = await this.AuthorizationService.AuthorizeAsync(AuthorizeActivities.IndexContent, new IndexContentAuthArgs() { Credentials = ApplicationContext.LocalCredentials, TargetChannel = this.ViewModel.CurrentChannel.Channel, ContentCount = 1 }).ConfigureAwait(true);
                // When ShowAlert returns false the drop is abandoned and nothing is parsed.
                if (!this.ShowAlert(authorize))
                {
                    return;
                }
                DataObject dataObject = e.Data as DataObject;

                var listOfNewContent = new List<string>();

                bool successfulParse = false;
                // Formats are tried in order (file list, then text, then connector data), and only
                // the first match is used; any other format shows an information message and
                // indexes nothing.
                if (dataObject.ContainsFileDropList())
                {
                    listOfNewContent = dataObject.GetFileDropList().Cast<string>().ToList();

                    // check to see if it is a local drive, if so generate modal cautioning that there could be performance issues.
                    if (listOfNewContent != null)
                    {
                        // For file drops, success comes from the local-drive check, so declining
                        // the caution dialog cancels the whole drop.
                        successfulParse = this.CheckIfLocalDrive(listOfNewContent);
                    }
                }
                else if (dataObject.ContainsText())
                {
                    dataObject.GetText();
                    // Dropped text becomes a single entry in the list.
                    listOfNewContent.Add(dataObject.GetText());
                    if (listOfNewContent != null && listOfNewContent.Count > 0)
                    {
                        successfulParse = true;
                    }
                }
                else if (AutodeskConnector.ContainsAutodeskConnectorData(dataObject))
                {
                    // Check for drag drop paths from the Autodesk connector
                    listOfNewContent = AutodeskConnector.GetAutodeskConnectorPaths(dataObject);
                    if (listOfNewContent != null && listOfNewContent.Count > 0)
                    {
                        successfulParse = true;
                    }
                }
                else
                {
                    Controls.MessageBox.Show(Application.Current.MainWindow, Resources.Label_Information, Resources.Label_Index_Url_Edge, MessageBoxButton.OK);
                }

                // AddContent runs only when a branch produced content and the user did not decline
                // it.
                if (successfulParse)
                {
                    await this.AddContent(listOfNewContent).ConfigureAwait(true);
                }
            }
            catch (System.Runtime.InteropServices.COMException cex)
            {
                // Any COM error is logged, but only the path-too-long HResult is shown to the
                // user, in the same message as PathTooLongException.
                LOG.Error(cex);

                // windows Just In Time debug error window hides itself - it is not a user friendly message
                if (cex.HResult == COM_INTEROP_PATH_TOO_LONG)
                {
                    _ = Controls.MessageBox.Show(Application.Current.MainWindow, Resources.Label_error, Resources.Label_longer_than_supported_by_filesystem, MessageBoxButton.OK);
                }
            }
            catch (PathTooLongException ptle)
            {
                LOG.Error(ptle);
                _ = Controls.MessageBox.Show(Application.Current.MainWindow, Resources.Label_error, Resources.Label_longer_than_supported_by_filesystem, MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                this.SetNotBusy();
            }
        }

#pragma warning disable SIO0042 // Identify Unsafe Usage of Path and FileSystemInfo Derived Types
        /// <summary>
        /// Matches the path's root against each drive name, ignoring case. For example,
        /// "C:\Docs\a.txt" has root "C:\", which matches drive "C:\" and returns true unless that
        /// drive is a network drive. A root that matches no drive, such as a UNC share
        /// "\\server\share", returns false and counts as not local.
        /// </summary>
        private bool IsLocal(string path)
        {
            var drive = Path.GetPathRoot(path);

            foreach (DriveInfo currentDrive in DriveInfo.GetDrives())
            {
                if (string.Compare(drive, currentDrive.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return currentDrive.DriveType != DriveType.Network;
                }
            }

            return false;
        }
#pragma warning restore SIO0042 // Identify Unsafe Usage of Path and FileSystemInfo Derived Types

        /// <summary>
        /// Returns false only when the user declines the caution. With ShowIndexLocalAlert off, or
        /// with no local path in the list, it returns true without showing anything.
        /// </summary>
        private bool CheckIfLocalDrive(List<string> fileDropList)
        {
            if (Settings.Default.ShowIndexLocalAlert)
            {
                foreach (string path in fileDropList)
                {
                    // The loop stops at the first local path, so the dialog is shown at most once
                    // per drop.
                    if (this.IsLocal(path))
                    {
                        LocalDriveIndexAlert localDriveIndexAlert = new LocalDriveIndexAlert
                        {
                            Owner = System.Windows.Application.Current.MainWindow,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        };
                        var result = localDriveIndexAlert.ShowDialog();
                        // The setting is updated from the dialog's IndexAlert flag and saved
                        // before the result is checked, so the choice is kept even when the user
                        // declines.
                        Settings.Default.ShowIndexLocalAlert = !localDriveIndexAlert.IndexAlert;
                        Settings.Default.Save();

                        if (result.Value)
                        {
                            break;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Resets the drag view and collapses the side panel, then indexes only when the
        /// "Content.Threshold" credential parses as an integer; otherwise the call ends without
        /// starting a job.
        /// </summary>
        private async Task AddContent(List<string> contentToAdd)
        {
            this.View.ResetDragView();

            // Hide the advanced filter flyout.
            SidePanelCommands.CollapsePanelCommand.Execute(null);

            if (int.TryParse(ApplicationContext.LocalCredentials["Content.Threshold"], out int contentLimit))
            {
                // Room left under the threshold. For example, a threshold of 500 with 480 items
                // already in the channel gives 20, and the value is negative when the channel is
                // already over the threshold.
                int idealLimit = contentLimit - this.ViewModel.CurrentChannel.ContentCount;
                // The index presenter is opened in full view before its job is set and navigation
                // starts.
                EventAggregator.GetEvent<FullViewOpenEvent>().Publish(this.IndexPresenter);
                this.IndexPresenter.ViewModel.SetNewIndexJob(this.ViewModel.CurrentChannel.Channel, contentToAdd, idealLimit);
                await this.IndexPresenter.StartNavigation().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Returns paging to its initial state: zero pages loaded, paging state "START" and
        /// AllPagesLoaded cleared, so the next Scroll asks for page 1. It also drops select-all and
        /// pending changes and scrolls the view to the top.
        /// </summary>
        private void ResetScrollPosition()
        {
            if (this.ViewModel.CurrentChannel == null)
            {
                return;
            }

            this.ViewModel.CurrentChannel.NumberOfPagesLoaded = 0;
            this.ViewModel.CurrentChannel.PagingState = "START";
            this.ViewModel.CurrentChannel.AllPagesLoaded = false;
            this.ViewModel.CurrentChannel.IsSelectAll = false;
            this.ViewModel.CurrentChannel.HasPendingChanges = false;
            this.View.ScrollToTop();
        }

        private void ResetFiltersScrollPosition()
        {
            if (this.ViewModel.CurrentChannel == null)
            {
                return;
            }
        }

        /// <summary>
        /// The _scrolling flag ignores scroll events while a page is loading, and also once every
        /// page is loaded. It is reset in finally so a failed load does not block later paging.
        /// </summary>
        private async void OnScroll()
        {
            if (this._scrolling || this.ViewModel.CurrentChannel.AllPagesLoaded)
            {
                return;
            }

            try
            {
                this._scrolling = true;
                this.ViewModel.IsBusyLoadingPageOfContent = true;

                await this.Scroll().ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                this._scrolling = false;
                this.ViewModel.IsBusyLoadingPageOfContent = false;
            }
        }

        /// <summary>
        /// Central page loader shared by scrolling, searching and clearing. It fetches one page,
        /// stores the new paging state, appends the content, refreshes the filters and, when key
        /// cards are on, filters them. The timed analytics activity is only sent when sendAnalytics
        /// is set.
        /// </summary>
        private async Task Scroll(bool refreshCurrentPage = false, bool filterKeyCards = false, bool clear = false, bool sendAnalytics = false, CancellationToken ct = default)
        {
            AvailAutoTimedEventActivity timedLoadPage = new AvailAutoTimedEventActivity("Channel", "Load Content", "Time Elapsed");
            timedLoadPage.SetCustomDimension(3, "Channels");
            timedLoadPage.SetCustomDimension(5, this.ViewModel.CurrentChannel.Name);
            timedLoadPage.SetCustomDimension(6, this.ViewModel.CurrentChannel.Id.ToString());

            // With two pages loaded, a refresh reloads page 2 and a normal scroll asks for page 3.
            int pageToLoad = refreshCurrentPage ? this.ViewModel.CurrentChannel.NumberOfPagesLoaded : this.ViewModel.CurrentChannel.NumberOfPagesLoaded + 1;
            if (!this.ViewModel.CurrentChannel.AllPagesLoaded)
            {
                // Get page of content
                PageInformation nextPageOfContent = await this.GetPageOfContent(pageToLoad, this.ViewModel.CurrentChannel.PagingState, clear, ct).ConfigureAwait(true);
                // Cancellation is checked after the fetch so a cancelled request does not
                // overwrite the paging state or the list.
                ct.ThrowIfCancellationRequested();

                // Populate content
                this.ViewModel.CurrentChannel.PagingState = nextPageOfContent.PagingState;
                // When no page has been loaded yet, the old list is cleaned up first, so the first
                // page replaces the content instead of adding to it.
                if (this.ViewModel.CurrentChannel.NumberOfPagesLoaded == 0)
                {
                    this.ViewModel.CurrentChannel.CleanupContentList();
                }

                await this.PopulateContent(nextPageOfContent, refreshCurrentPage, clear).ConfigureAwait(true);

                // Populate Filters
                this.PopulateFilters(nextPageOfContent, this.ViewModel.CurrentChannel.NumberOfPagesLoaded <= 1);

                if (this.ViewModel.AreKeyCardsOn)
                {
                    // Populate Keycards
                    this.FilterKeyCards(nextPageOfContent);
                }
            }

            if (sendAnalytics)
            {
                this.AnalyticsService.Track(timedLoadPage);
            }
        }

        /// <summary>
        /// Marks the channel as searching when either search mode is on. Tag search takes
        /// precedence over text search, and clear forces the unfiltered loader whatever the search
        /// flags are. Only the unfiltered loader uses pagingState.
        /// </summary>
        private async Task<PageInformation> GetPageOfContent(int pageToLoad, string pagingState, bool clear = false, CancellationToken ct = default)
        {
            if (this.ViewModel.CurrentChannel != null)
            {
                this.ViewModel.CurrentChannel.IsSearch = this.ViewModel.IsTagSearch || this.ViewModel.IsTextSearch;
            }

            PageInformation pg;
            if (this.ViewModel.IsTagSearch && !clear)
            {
                pg = await this.LoadPageOfContentUsingTags(pageToLoad, ct).ConfigureAwait(true);
            }
            else if (this.ViewModel.IsTextSearch && !clear)
            {
                pg = await this.LoadPageOfContentUsingTextSearch(pageToLoad, ct).ConfigureAwait(true);
            }
            else
            {
                pg = await this.LoadPageOfContentNoFilters(pageToLoad, pagingState, ct).ConfigureAwait(true);
            }

            return pg;
        }

        private void PopulateFilters(PageInformation pageData, bool setTagMask = true)
        {
            this.ViewModel.CurrentChannel.Filters.PopulateFilters(pageData, setTagMask);
        }

        /// <summary>
        /// For a non-empty page, ContentCount becomes the server's total result size and the page
        /// counter rises unless the page is being refreshed. The built view models are then
        /// appended, after breadcrumbs and selected tags are cleared when clear is set.
        /// </summary>
        private async Task PopulateContent(PageInformation pageData, bool isRefreshingPage = false, bool clear = false)
        {
            if (pageData.PageOfContent.Any())
            {
                this.ViewModel.CurrentChannel.ContentCount = pageData.ResultSize;
                this.ViewModel.CurrentChannel.PagingState = pageData.PagingState;

                if (!isRefreshingPage)
                {
                    this.ViewModel.CurrentChannel.NumberOfPagesLoaded++;
                }

                List<ContentViewModel> normalizedResults = await this.BuildContentViewModels(pageData.Result).ConfigureAwait(true);

                if (clear)
                {
                    this.ViewModel.ClearCrumbs();
                    this.ViewModel.CurrentChannel.ClearSelectedTags();
                }

                this.ViewModel.CurrentChannel.AddContent(normalizedResults);

                // All pages count as loaded once the list holds the total. For example, with 50
                // items per page and a total of 120, the third page brings the list to 120 and
                // paging stops.
                this.ViewModel.CurrentChannel.AllPagesLoaded = this.ViewModel.CurrentChannel.ContentCount == this.ViewModel.CurrentChannel.ContentList.Count;
            }
            else
            {
                if (!this.ViewModel.CurrentChannel.ContentList.Any())
                {
                    this.ViewModel.CurrentChannel.ContentCount = 0;
                }

                this.ViewModel.CurrentChannel.PagingState = "START";
                this.ViewModel.CurrentChannel.AllPagesLoaded = true;
            }
        }

        /// <summary>
        /// Trims the terms and saves non-empty terms under the channel id. Terms equal to the
        /// channel's current SearchValue refresh the channel instead of starting a new search, and
        /// empty terms still go to Search.
        /// </summary>
        private async Task OnSearch(CancellationToken ct, string terms)
        {
            try
            {
                this.SetBusy(false);
                this.ViewModel.CurrentChannel.CleanupContentList();
                terms = terms.Trim();

                if (this.ViewModel.CurrentChannel != null && !string.IsNullOrEmpty(terms))
                {
                    UserSettingsHelper.SaveSearchTerms(this.ViewModel.CurrentChannel.Channel.Id, terms);
                }

                if (!string.IsNullOrEmpty(terms) && this.ViewModel.CurrentChannel != null && this.ViewModel.CurrentChannel.SearchValue == terms)
                {
                    await this.RefreshChannel(ct).ConfigureAwait(true);
                }
                else
                {
                    await this.Search(ct, terms).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                this.SetNotBusy();
            }
        }

        /// <summary>
        /// Wraps ClearSearch with the busy state and logs any failure, so callers are not exposed
        /// to exceptions.
        /// </summary>
        private async Task OnClearSearch(CancellationToken ct = default)
        {
            try
            {
                this.SetBusy(false);
                await this.ClearSearch(ct).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                this.SetNotBusy();
            }
        }

        /// <summary>
        /// Clears the search text, key-card selection and list, with the layout set to List while
        /// reloading. Cancellation is checked after the state is cleared but before anything is
        /// loaded.
        /// </summary>
        private async Task ClearSearch(CancellationToken ct = default)
        {
            this.ViewModel.ChannelLayout = Layout.List;
            this.ViewModel.CurrentChannel.CleanupContentList();
            this.ViewModel.SetSearch(string.Empty);
            this.ViewModel.SelectedKeyCards.ForEach(x => x.IsSelected = false);
            if (ct.IsCancellationRequested)
            {
                return;
            }

            // With key cards on and at least one card set, the first card set is loaded instead of
            // paging the channel.
            if (this.ViewModel.AreKeyCardsOn && this.ViewModel.KeyCardSets.Any())
            {
                KeyCardLayoutViewModel firstCardSet = this.ViewModel.GetFirstKeyCardLayout();
                this.ViewModel.CurrentChannel.IsSearch = false;
                await this.LoadCardSet(firstCardSet, true, ct).ConfigureAwait(true);
            }
            else
            {
                this.ResetScrollPosition();
                // The reset comes first so the reload starts at page 1, and clear makes
                // GetPageOfContent use the unfiltered loader. The layout becomes Grid only on this
                // path.
                await this.Scroll(clear: true, ct: ct).ConfigureAwait(true);

                this.ViewModel.ChannelLayout = Layout.Grid;

                this.SetNotBusy();
            }
        }

        /// <summary>
        /// Builds a text query restricted to this channel. Selected filter parameters and flags are
        /// sent as tag terms, with tag aggregation, the selected bool filters and the current sort.
        /// </summary>
        private async Task<PageInformation> LoadPageOfContentUsingTextSearch(int nextPage, CancellationToken ct = default)
        {
            PageInformation pg = new PageInformation();

            // Refresh search
            string value = this.ViewModel.CurrentChannel.SearchValue;
            try
            {
                var paramItems = this.ViewModel.CurrentChannel.Filters.SelectedParameters.Select(i => i.Parameter).ToList();
                paramItems.AddRange(this.ViewModel.CurrentChannel.Filters.SelectedFlags.Select(i => i.Parameter).ToList());

                List<KeyCard> keycards = new List<KeyCard>();

                // filter out keys that are already parameters
                foreach (var keyCard in this.ViewModel.SelectedKeyCards)
                {
                    if (!paramItems.Any(x => x.Key == keyCard.TagKey && x.Value == keyCard.TagValue))
                    {
                        keycards.Add(keyCard.KeyCard);
                    }
                }

                var searchRequest = new SearchRequest(nextPage, DEFAULT_ITEMS_PER_PAGE)
                .AddQuery(value)
                .AddChannel(this.ViewModel.CurrentChannel.Channel.Id)
                .AddTagsQuery(paramItems)
                .AddKeycardsQuery(keycards)
                .AddTagsAggregation();

                this.AddSearchFilters(searchRequest);

                searchRequest.AddSort(this.BuildSort());

                var searchResult = await this.ChannelService.SearchAsync(searchRequest, ct, Hydrogen.Net.Core.Authorization.Constants.CLAIMS_CONTENT).ConfigureAwait(true);

                pg.Result = searchResult;
                pg.PageOfContent = searchResult.Results;
                pg.ResultSize = searchResult.ResultSize;
                pg.TagValues = searchResult.TagValues;
                // The search is tracked only when loading the first page, not on every scroll.
                if (this.ViewModel.CurrentChannel.NumberOfPagesLoaded == 0)
                {
                    this.TrackChannelActivity("Text Search", "Search", value, searchResult.ResultSize);
                }
            }
            catch (Exception ex)
            {
                LOG.Error("Error while getting page for text search", ex);
                pg.PageOfContent = new List<IContent>();
                pg.ResultSize = 0;
            }

            return pg;
        }

        /// <summary>
        /// Same request shape as the text search, but the tag terms come from the channel's
        /// selected Parameters rather than the filter panel's selected parameters, plus the
        /// selected flags.
        /// </summary>
        private async Task<PageInformation> LoadPageOfContentUsingTags(int nextPage, CancellationToken ct = default)
        {
            PageInformation pg = new PageInformation();

            // Refresh search
            try
            {
                var parameters = this.ViewModel.CurrentChannel.Parameters.Where(x => x.IsSelected).Select(i => i.Parameter).ToList();
                parameters.AddRange(this.ViewModel.CurrentChannel.Filters.SelectedFlags.Select(i => i.Parameter).ToList());

                List<KeyCard> keyCards = new List<KeyCard>();

                // filter out keys that are already parameters
                foreach (var keyCard in this.ViewModel.SelectedKeyCards)
                {
                    if (!parameters.Any(x => x.Key == keyCard.TagKey && x.Value == keyCard.TagValue))
                    {
                        keyCards.Add(keyCard.KeyCard);
                    }
                }

                var value = this.ViewModel.CurrentChannel.SearchValue;

                var searchRequest = new SearchRequest(nextPage, DEFAULT_ITEMS_PER_PAGE)
                .AddQuery(value)
                .AddChannel(this.ViewModel.CurrentChannel.Channel.Id)
                .AddTagsQuery(parameters)
                .AddKeycardsQuery(keyCards)
                .AddTagsAggregation();

                this.AddSearchFilters(searchRequest);

                searchRequest.AddSort(this.BuildSort());

                var searchResult = await this.ChannelService.SearchAsync(searchRequest, ct, Hydrogen.Net.Core.Authorization.Constants.CLAIMS_CONTENT).ConfigureAwait(true);

                pg.Result = searchResult;
                pg.PageOfContent = searchResult.Results;
                pg.ResultSize = searchResult.ResultSize;
                pg.TagValues = searchResult.TagValues;
                // Tracked on every page loaded, whenever any parameter is selected. The label
                // joins the distinct values from parameters and key cards with "||", for example
                // "Door||Steel".
                if (parameters.Count > 0)
                {
                    var hs = new HashSet<string>(parameters.Select(x => x.Value).Union(keyCards.Select(x => x.TagValue)));
                    this.TrackChannelActivity("Tag Search", "Search", string.Join("||", hs), searchResult.ResultSize);
                }
            }
            catch (OperationCanceledException)
            {
                pg.PageOfContent = new List<IContent>();
                pg.ResultSize = 0;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
                pg.PageOfContent = new List<IContent>();
                pg.ResultSize = 0;
            }

            return pg;
        }

        /// <summary>
        /// The only loader that passes the server paging state into the request and copies the
        /// returned state back, which Scroll then stores on the channel. It adds no query or tag
        /// terms, only the channel, tag aggregation, the selected bool filters and the sort.
        /// </summary>
        private async Task<PageInformation> LoadPageOfContentNoFilters(int nextPage, string pagingState, CancellationToken ct = default)
        {
            PageInformation pg = new PageInformation();

            try
            {
                var searchRequest = new SearchRequest(nextPage, DEFAULT_ITEMS_PER_PAGE, pagingState);
                searchRequest.AddChannel(this.ViewModel.CurrentChannel.Channel.Id);
                searchRequest.AddTagsAggregation();

                this.AddSearchFilters(searchRequest);

                searchRequest.AddSort(this.BuildSort());
                var pageResults = await this.ChannelService.SearchAsync(this.ViewModel.CurrentChannel.Channel, searchRequest, ct, Hydrogen.Net.Core.Authorization.Constants.CLAIMS_CONTENT).ConfigureAwait(true);

                pg.Result = pageResults;
                pg.PageOfContent = pageResults.Results;
                pg.ResultSize = pageResults.ResultSize;
                pg.PagingState = pageResults.PagingState;
                pg.TagValues = pageResults.TagValues;
            }
            catch (Exception ex)
            {
                // Failures are logged at debug level and return an empty page, which
                // PopulateContent treats as the end of paging.
                LOG.Debug("Error while getting page of content", ex);
                pg.PageOfContent = new List<IContent>();
                pg.ResultSize = 0;
            }

            return pg;
        }

        /// <summary>
        /// Gives every search field of the selected sort option the same direction. The direction
        /// is cast through int to SortOrder, so the two enums must share numeric values.
        /// </summary>
        private SortDescriptor BuildSort()
        {
            var sortedDirection = (int)this.ViewModel.SelectedSortDirection.Direction;
            SortDescriptor sort = new SortDescriptor();

            foreach (string field in this.ViewModel.SelectedSortOption.SearchFields)
            {
                sort.Add(field, (SortOrder)sortedDirection);
            }

            return sort;
        }

        /// <summary>
        /// Adds a bool query set to true for each selected filter option; with none selected the
        /// request is left unchanged.
        /// </summary>
        private void AddSearchFilters(SearchRequest searchRequest)
        {
            var selectedFilters = this.ViewModel.FilterOptions.Where(x => x.IsSelected);
            foreach (var filter in selectedFilters)
            {
                searchRequest.AddBoolQuery(filter.BoolQueryField, true);
            }
        }

        /// <summary>
        /// Loads the channel's parameters without the "File Extension" and "Location" keys.
        /// </summary>
        private async Task<List<ParameterViewModel>> GetAllParametersAsync()
        {
            return await this.GetAllParameters("File Extension", "Location").ConfigureAwait(true);
        }

        /// <summary>
        /// Fetches the channel's parameters from the parameter service and wraps each included one
        /// in a view model, keeping the service's order.
        /// </summary>
        private async Task<List<ParameterViewModel>> GetAllParameters(params string[] exclusions)
        {
            var paramList = await this.ParameterService.GetParametersAsync(this.ViewModel.CurrentChannel.Channel).ConfigureAwait(true);

            var parameterVMList = new List<ParameterViewModel>();
            foreach (var param in paramList)
            {
                if (this.ShouldInclude(param, exclusions))
                {
                    var paramVM = ParameterViewModel.CreateParameterViewModel(param);
                    parameterVMList.Add(paramVM);
                }
            }

            return parameterVMList;
        }

        /// <summary>
        /// With no exclusions, every parameter is included. Otherwise keys are compared with the
        /// default string equality, so a match must be exact and case-sensitive.
        /// </summary>
        private bool ShouldInclude(IChannelParameter param, string[] exclusions)
        {
            if (exclusions.Count() <= 0)
            {
                return true;
            }

            return !exclusions.Contains(param.Key);
        }

        /// <summary>
        /// Returns true only when the list holds exactly one item and that item is a
        /// ContentViewModel; a null or empty list returns false.
        /// </summary>
        private bool CanAddRemoveTags(IList list)
        {
            if (list?.Count == 1 && list[0] is ContentViewModel contentViewModel && contentViewModel is not null)
            {
                return contentViewModel is not null;
            }

            return false;
        }
        #endregion
    }
}
