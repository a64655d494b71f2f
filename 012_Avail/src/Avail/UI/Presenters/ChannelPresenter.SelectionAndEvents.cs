/*
 * Handles channel selection and the loading of a channel's first page of content. It also supplies
 * the guard predicates behind the channel commands and reacts to upload, indexing, edit,
 * content-update and sync events. OnSelectChannel authorizes the user, stops on a locked connector
 * channel, loads key card layouts and sets the current channel or channels. It then calls
 * OnSelectChannelImpl, which either opens the first key card set or runs a page-one search and
 * builds content view models off the UI thread. The event handlers share ViewModel.CurrentChannel,
 * most of them act only when the event concerns that channel, and most log exceptions instead of
 * letting them escape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Avail.UI.Commands;
using Avail.UI.Helpers;
using Avail.UI.Interfaces;
using Avail.UI.Models;
using Avail.UI.UserSettings;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Hydrogen.Net.Core.Authorization;
using Hydrogen.Net.Core.Events;
using static Hydrogen.Net.Core.Events.ChannelEvents;
using static Hydrogen.Net.Core.Events.ContentEvents;
using static Hydrogen.Net.Core.Events.NavigationEvents;
using static Hydrogen.Net.Core.Events.PublishEvents;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Core.Models.Analytics;
using Hydrogen.Net.Services;
using Application = System.Windows.Application;

namespace Avail.UI.Presenters
{
    public partial class ChannelPresenter : PresenterBase<ChannelView, ChannelSelectedViewModel>, IStatusMessageProvider, IStatusProvider
    {
        /// <summary>
        /// Detaches each handler field from its ChannelCommands entry. Each pair must match what
        /// was registered, and some names differ, for example IconSliderChangedCommand pairs with
        /// _sliderChangedCommand and RegisterAvailCommand with _registerUserCommand.
        /// </summary>
        public override void UnregisterCommands()
        {
            ChannelCommands.ActivateCloudViewCommand.Unregister(_activateCloudViewCommand);
            ChannelCommands.ActivateLocalViewCommand.Unregister(_activateLocalViewCommand);
            ChannelCommands.AddFlagCommand.Unregister(_addFlagCommand);
            ChannelCommands.AddRemoveTagsCommand.Unregister(_addRemoveTagsCommand);
            ChannelCommands.AddTagsCommand.Unregister(_addTagsCommand);
            ChannelCommands.ContentSelectionChangedCommand.Unregister(_contentSelectionChangedCommand);
            ChannelCommands.CopyOrMoveContentCommand.Unregister(_copyOrMoveContentCommand);
            ChannelCommands.DeleteChannelCommand.Unregister(_deleteChannelCommand);
            ChannelCommands.DownloadCommand.Unregister(_downloadCommand);
            ChannelCommands.FilterSelectedCommand.Unregister(_filterSelectedCommand);
            ChannelCommands.ModifyChannelCommand.Unregister(_modifyChannelCommand);
            ChannelCommands.RefreshChannelCommand.Unregister(_refreshChannelCommand);
            ChannelCommands.RemoveContentFromChannelCommand.Unregister(_removeContentFromChannelCommand);
            ChannelCommands.RemoveFlagCommand.Unregister(_removeFlagCommand);
            ChannelCommands.ScrollCommand.Unregister(_scrollCommand);
            ChannelCommands.SearchCommand.Unregister(_searchCommand);
            ChannelCommands.UnlockChannelCommand.Unregister(_unlockChannelCommand);
            ChannelCommands.RunAuditUtilityCommand.Unregister(_runAuditUtilityCommand);
            ChannelCommands.AddContentCommand.Unregister(_addContentCommand);
            ChannelCommands.EditContentCommand.Unregister(_editContentCommand);
            ChannelCommands.CancelCommand.Unregister(_cancelCommand);
            ChannelCommands.ClearSearchCommand.Unregister(_clearSearchCommand);
            ChannelCommands.DeleteSelectedVirtualizedThumbnailsCommand.Unregister(_deleteSelectedVirtualizedThumbnailsCommand);
            ChannelCommands.DeleteVirtualizedThumbnailsCommand.Unregister(_deleteVirtualizedThumbnailsCommand);
            ChannelCommands.DeselectContentCommand.Unregister(_deselectContentCommand);
            ChannelCommands.DoubleClickCommand.Unregister(_doubleClickCommand);
            ChannelCommands.DragCommand.Unregister(_dragCommand);
            ChannelCommands.FilterWrapToggleCommand.Unregister(_filterWrapToggleCommand);
            ChannelCommands.HandleImageFailedCommand.Unregister(_handleImageFailedCommand);
            ChannelCommands.HostInCloudCommand.Unregister(_hostInCloudCommand);
            ChannelCommands.IconSliderChangedCommand.Unregister(_sliderChangedCommand);
            ChannelCommands.OpenDownloadFolderCommand.Unregister(_openDownloadFolderCommand);
            ChannelCommands.OpenLocationCommand.Unregister(_openLocationCommand);
            ChannelCommands.PublishCommand.Unregister(_publishCommand);
            ChannelCommands.PublishToMarketplaceCommand.Unregister(_publishToMarketplaceCommand);
            ChannelCommands.RegisterAvailCommand.Unregister(_registerUserCommand);
            ChannelCommands.SetAsChannelImageCommand.Unregister(_setAsChannelImageCommand);
            ChannelCommands.ShowEditChannelCommand.Unregister(_showEditChannelCommand);
            ChannelCommands.SubscribeChannelCommand.Unregister(_subscribeChannelCommand);
            ChannelCommands.UpgradeAvailCommand.Unregister(_upgradeCommand);
            ChannelCommands.UploadContentToCloud.Unregister(_uploadContentToCloudCommand);
            ChannelCommands.ViewTagEditorCommand.Unregister(_viewTagEditorCommand);
            ChannelCommands.ViewModeChangedCommand.Unregister(_viewModeChangedCommand);
            ChannelCommands.VirtualizeSelectedThumbnailCommand.Unregister(_virtualizeSelectedThumbnailCommand);
            ChannelCommands.VirtualizeThumbnailsCommand.Unregister(_virtualizeThumbnailsCommand);
            ChannelCommands.WebsiteNavigateCommand.Unregister(_websiteNavigateCommand);
            ChannelCommands.NavigateBackCommand.Unregister(_navigateBackCommand);
            ChannelCommands.OpenFullContentViewCommand.Unregister(_openFullContentViewCommand);
            ChannelCommands.GetLinkCommand.Unregister(_getLinkCommand);
            ChannelCommands.DoubleClickKeyCardCommand.Unregister(_doubleClickKeyCardCommand);
            ChannelCommands.KeyCardSelectCommand.Unregister(_keyCardSelectCommand);
            ChannelCommands.KeyCardDeSelectCommand.Unregister(_keyCardDeSelectCommand);
            ChannelCommands.BreadCrumbClickCommand.Unregister(_breadCrumbClickCommand);
            ChannelCommands.ClearBreadCrumbCommand.Unregister(_clearBreadCrumbCommand);
            ChannelCommands.ToogleKeyCardVisibiltyCommand.Unregister(_toogleKeyCardVisibiltyCommand);
            ChannelCommands.ViewSidePanelCommand.Unregister(_viewSidePanelCommand);
            ChannelCommands.ShowRelatedContentCommand.Unregister(_showRelatedContentCommand);
        }

        /// <summary>
        /// Disposes the old view model's channels before the field is reassigned, because the
        /// reference is lost afterwards. It binds a fresh view to the fresh view model through
        /// DataContext and clears the global channel so nothing still points at the old selection.
        /// </summary>
        public void Cleanup()
        {
            ViewModel.DisposeChannels();
            ViewModel = new ChannelSelectedViewModel();
            View = new ChannelView() { DataContext = ViewModel };

            ApplicationContext.Channel = null;
        }

        /// <summary>
        /// Because this handler is async void, any exception escaping it would be rethrown on the
        /// synchronization context. The try/catch keeps refresh failures in the log instead.
        /// </summary>
        private async void RefreshChannelContentHandler(RefreshChannelContentArgs args)
        {
            try
            {
                await RefreshChannel();
            }
            catch (Exception e1)
            {
                LOG.Error(e1);
            }
        }

        /// <summary>
        /// Returns the channel unchanged unless it is a Connector channel that holds the formatted
        /// IsLocked claim. In that case the request-access dialog is shown, and the app either
        /// navigates back to the channel through ChannelNavigationEvent or goes home, and the
        /// method returns null so the caller stops. ConfigureAwait(true) keeps the dialog on the UI
        /// thread.
        /// </summary>
        private async Task<IChannel> CheckConnectorChannelSettings(IChannel channel)
        {
            if (channel.Type == ChannelTypeEnum.Connector && channel.ContainsFormattedClaim("Channel.{0}.IsLocked"))
            {
                var connector = await ChannelService.GetConnectorAsync(channel).ConfigureAwait(true);
                var requestAccess = ShowRequestAccessDialog(channel, connector);
                if (requestAccess)
                {
                    EventAggregator.GetEvent<ChannelNavigationEvent>().Publish(channel.Id);
                }
                else
                {
                    MainChannelsCommand.HomeCommand.Execute(null);
                }

                return null;
            }

            return channel;
        }

        /// <summary>
        /// When a cloud view model is given, its channel is both the authorization target and the
        /// value stored in ApplicationContext.Channel, while the local view model drives the
        /// connector check. Any failure, including authorization or cancellation, is only logged,
        /// and SetNotBusy runs in every case.
        /// </summary>
        public async Task OnSelectChannel(ChannelViewModel localChannelVM, ChannelViewModel cloudChannelVM = null, CancellationToken ct = default)
        {
            try
            {
                // authorize the user before changing channels
                var args = new LoadClaimsAuthArgs
                {
                    Credentials = Hydrogen.Net.Services.ApplicationContext.LocalCredentials,
                    TargetChannel = cloudChannelVM != null ? cloudChannelVM.Channel : localChannelVM.Channel
                };
                // If authorization throws, control jumps to the catch before any view model state
                // has changed.
                await AuthorizationService.AuthorizeAsync(
                    AuthorizeActivities.PerformAction,
                        args, ct)
                    .ConfigureAwait(true);

                // The scroll position is reset before the connector check, so it is reset even
                // when the selection is abandoned at the null return below.
                ResetScrollPosition();
                var channel = await CheckConnectorChannelSettings(localChannelVM.Channel).ConfigureAwait(true);
                if (channel == null)
                {
                    return;
                }

                // Layouts are fetched one after another. With a null cloud view model, the
                // null-conditional call skips evaluating its argument, so no second lookup is
                // made.
                localChannelVM.SetKeyCardLayouts(await KeyCardsService.GetLayoutsByChannel(localChannelVM.Channel.Id, ct).ConfigureAwait(true));
                cloudChannelVM?.SetKeyCardLayouts(await KeyCardsService.GetLayoutsByChannel(cloudChannelVM.Channel.Id, ct).ConfigureAwait(true));

                if (cloudChannelVM != null)
                {
                    ViewModel.SetCurrentChannels(localChannelVM, cloudChannelVM);
                }
                else
                {
                    ViewModel.SetCurrentChannel(localChannelVM);
                }

                // ApplicationContext.Channel is set only after the content load completes. If the
                // load throws, the context keeps the previously selected channel.
                await OnSelectChannelImpl(ct);

                ApplicationContext.Channel = cloudChannelVM != null ? cloudChannelVM.Channel : localChannelVM.Channel;
            }
            catch (Exception e1)
            {
                LOG.Error(e1);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Shows the Loading layout, then follows one of two branches: the key card branch opens
        /// the first key card layout, and the search branch loads page one of the channel's
        /// content. Both branches end by publishing SelectionChange and tracking a View activity
        /// for the current channel.
        /// </summary>
        private async Task OnSelectChannelImpl(CancellationToken ct = default)
        {
            ViewModel.ChannelLayout = Layout.Loading;
            ViewModel.SetSortDescriptions();


            // Requires both the key card toggle and at least one set. This branch does not call
            // SetNotBusy itself and relies on the caller's finally block.
            if (ViewModel.AreKeyCardsOn && ViewModel.KeyCardSets.Any())
            {
                var item = ViewModel.GetFirstKeyCardLayout();
                await LoadCardSet(item, false, ct).ConfigureAwait(true);
            }
            else
            {
                // Clears the previous content so the page-one results appended by AddContent below
                // are not mixed with old items.
                ViewModel.CurrentChannel.CleanupContentList();

                // Timed analytics activity tagged with the channel name and id.
                var activity = new AvailAutoTimedEventActivity("Channel", "Load Content", "Time Elapsed");
                activity.SetCustomDimension(3, "Channels");
                activity.SetCustomDimension(5, ViewModel.CurrentChannel.Name);
                activity.SetCustomDimension(6, ViewModel.CurrentChannel.Id.ToString());

                var hasSearch = !String.IsNullOrEmpty(ViewModel.CurrentChannel.SearchValue);

                // Requests page 1 of DEFAULT_ITEMS_PER_PAGE items limited to this channel. The
                // tags aggregation makes the result carry the TagValues that PopulateFilters uses
                // below.
                var request = new SearchRequest(1, DEFAULT_ITEMS_PER_PAGE, null).AddChannel(ViewModel.CurrentChannel.Channel.Id).AddTagsAggregation();
                if (hasSearch)
                {
                    request.AddQuery(ViewModel.CurrentChannel.SearchValue);
                }

                AddSearchFilters(request);
                request.AddSort(BuildSort());

                // A search string selects the request-only overload, and otherwise the channel
                // overload is used. Both ask for the CLAIMS_CONTENT claims.
                var content = hasSearch
                    ? await ChannelService.SearchAsync(request, ct, Hydrogen.Net.Core.Authorization.Constants.CLAIMS_CONTENT)
                    : await ChannelService.SearchAsync(ViewModel.CurrentChannel.Channel, request, ct, Hydrogen.Net.Core.Authorization.Constants.CLAIMS_CONTENT);

                ViewModel.CurrentChannel.ContentCount = content.ResultSize;
                // A result size of zero stores the literal START, and otherwise the server's
                // paging state is kept for fetching the next page.
                ViewModel.CurrentChannel.PagingState = content.ResultSize == 0 ? "START" : content.PagingState;
                ViewModel.CurrentChannel.NumberOfPagesLoaded++;

                // Awaited without ConfigureAwait, so the view model updates below resume on the
                // captured UI context.
                var models = await BuildContentViewModels(content);

                ViewModel.CurrentChannel.AddContent(models);
                ViewModel.CurrentChannel.ApplyFilters();
                // The second argument is true while at most one page has been counted, so page-one
                // filter population can be told apart from later pages.
                PopulateFilters(new PageInformation { TagValues = content.TagValues, ResultSize = content.ResultSize }, ViewModel.CurrentChannel.NumberOfPagesLoaded <= 1);

                // Compares the total result size with the loaded item count. For example, 120
                // results with 50 items loaded gives false, and 30 results with all 30 loaded
                // gives true.
                ViewModel.CurrentChannel.AllPagesLoaded = ViewModel.CurrentChannel.ContentCount == ViewModel.CurrentChannel.ContentList.Count;
                ViewModel.ChannelLayout = Layout.Grid;

                // Only this branch clears the busy state here, once the grid is ready.
                SetNotBusy();
            }
            EventAggregator.GetEvent<Hydrogen.Net.Core.Events.ChannelEvents.SelectionChange>().Publish(ViewModel.CurrentChannel.Channel);
            TrackChannelActivity("View", "Channel", ViewModel.CurrentChannel.Name, 1);
        }

        /// <summary>
        /// Runs on the thread pool so building many view models does not block the UI, and it reads
        /// ViewModel.CurrentChannel from that worker. For channels that are not Cloud, each content
        /// item is first filled from the download cache. Every item gets the same presenter command
        /// instances, so actions on any tile route back to this presenter's handlers.
        /// </summary>
        private Task<List<ContentViewModel>> BuildContentViewModels(IAdvancedContentSearchResult searchResult)
        {
            return Task.Run(() =>
            {
                var models = new List<ContentViewModel>();
                var isConnectorChannel = ViewModel.CurrentChannel.Channel.Type == ChannelTypeEnum.Connector;
                foreach (var content in searchResult.Results)
                {
                    if (ViewModel.CurrentChannel.Channel.Type != ChannelTypeEnum.Cloud)
                    {
                        DownloadService.GetContentFromCache(content);
                    }

                    var contentViewModel = ContentViewModel.CreateContentViewModel(content);

                    contentViewModel.IsConnectorContent = isConnectorChannel;
                    // An item is enabled when the channel has no disabled entries, or when its id
                    // is not among them. For example, a channel with entries for items A and B
                    // enables item C but disables A.
                    contentViewModel.IsEnabled = !DisabledContentMap.HasDisabledContent(ViewModel.CurrentChannel.Id) || !DisabledContentMap.IsDisabled(ViewModel.CurrentChannel.Id, content.Id);
                    contentViewModel.DoubleClickCommand = _doubleClickCommand;
                    contentViewModel.OpenLocationCommand = _openLocationCommand;
                    contentViewModel.DownloadCommand = _downloadCommand;
                    contentViewModel.RemoveFlagCommand = _removeFlagCommand;
                    contentViewModel.AddFlagCommand = _addFlagCommand;
                    contentViewModel.OpenFullViewCommand = _openFullContentViewCommand;
                    contentViewModel.GetLinkCommand = _getLinkCommand;
                    contentViewModel.EditCommand = _editContentCommand;
                    contentViewModel.ViewSidePanelCommand = _viewSidePanelCommand;
                    contentViewModel.ShowRelatedContentCommand = _showRelatedContentCommand;
                    contentViewModel.SearchMatch = ViewModel.CurrentChannel.SearchValue;

                    models.Add(contentViewModel);
                }
                return models;
            });
        }


        /// <summary>
        /// Adding and editing content are allowed only while the presenter Status is NotBusy.
        /// </summary>
        private bool CanAddContent()
        {
            return Status == Status.NotBusy;
        }

        private bool CanEditContent()
        {
            return Status == Status.NotBusy;
        }

        /// <summary>
        /// This and the simple predicates that follow return their backing flag directly, so
        /// availability changes only when that flag does.
        /// </summary>
        private bool CanAddTags(object list)
        {
            return _canAddTags;
        }

        private bool CanRemoveFlag(object obj)
        {
            return _canRemoveFlag;
        }

        private bool CanCancel()
        {
            return _canCancel;
        }

        private bool CanContentSelectionChange(object vm)
        {
            return _canContentSelectionChange;
        }

        private bool CanDeleteChannel()
        {
            return _canDeleteChannel;
        }
        /// <summary>
        /// Double-click also requires the drag flag, so disabling drag disables double-click too.
        /// </summary>
        private bool CanDoubleClick()
        {
            return _canDoubleClick && _canDrag;
        }
        /// <summary>
        /// True once a current channel has been set, and false before any selection.
        /// </summary>
        private bool IsChannelViewModelValid()
        {
            return null != ViewModel.CurrentChannel;
        }

        /// <summary>
        /// The elements must be ContentViewModel instances, or Cast throws. With both flags set and
        /// a non-empty selection, dragging is blocked if any selected item is downloadable but has
        /// an invalid location, unless edit mode is on. For example, two items where one is
        /// downloadable with IsValidContentLocation false is blocked, but allowed in edit mode.
        /// </summary>
        private bool CanDrag(IList e)
        {
            if (_canDrag && _canDoubleClick && e.Count > 0)
                return !e.Cast<ContentViewModel>().Any(item => item.IsValidContentLocation == false && item.IsDownloadable) || SessionSettings.EditModeEnabled;
            return false;
        }



        /// <summary>
        /// Deselection is blocked while the view is switching view modes.
        /// </summary>
        private bool CanDeselectContent(IList e)
        {
            return ViewModel.IsSwitchingViewModes == false && _canDeselectContent;
        }

        private bool CanFilterSelect(object p)
        {
            return ViewModel.CurrentChannel != null && _canSelectFilter;
        }

        /// <summary>
        /// Modifying a channel and showing the edit UI share the same rule: the view model must not
        /// be busy and the modify flag must be set.
        /// </summary>
        private bool CanModifyChannel(object vm)
        {
            return !ViewModel.IsBusy && _canModifyChannel;
        }
       
        private bool CanShowEditChannel()
        {
            return !ViewModel.IsBusy && _canModifyChannel;
        }

        private bool CanRegisterUser()
        {
            return _canRegisterUser;
        }

        private bool CanRemoveContentFromChannel(object list)
        {

            return _canRemoveContent;
        }

        private bool CanScroll()
        {
            return _canScroll;
        }

        /// <summary>
        /// Navigation and refresh are both blocked while the view model is busy.
        /// </summary>
        private bool CanNavigate()
        {
            return !ViewModel.IsBusy;
        }

        private bool CanRefreshChannel(object vm)
        {
            return !ViewModel.IsBusy;
        }

        private bool CanPublishCloudChannel()
        {
            return _canPublishCloudChannel;
        }

        private bool CanOpenContent(object vm)
        {
            return _canOpenContent;
        }

        #region event handling
        /// <summary>
        /// Ignores notices where the upload is still running. Once it finishes, the handler reloads
        /// the channel and its newest change-log entry (offset 0, count 1), stores that entry on
        /// the view model, and shows an error dialog if publishing failed.
        /// </summary>
        private async void ChannelUploadStatusChange(ChannelUploadStatusChangeEventArgs args)
        {
            try
            {
                if (args.IsUploading)
                {
                    return;
                }
                var channel = await ChannelService.GetChannelAsync(args.ChannelId).ConfigureAwait(true);
                var changes = await ChannelService.GetChannelChangeLogAsync(channel, 0, 1).ConfigureAwait(true);
                ViewModel.SetChannelChanges(args.ChannelId, changes);
                if (args.PublishError)
                {
                    ShowErrorMessage(channel, args);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Chooses the dialog by exact JobType text. Any other job type shows nothing.
        /// </summary>
        private void ShowErrorMessage(IChannel channel, ChannelUploadStatusChangeEventArgs args)
        {
            if (args.JobType == "Publish Content")
            {
                ShowPublishErrorMessage(channel, args.ErrorLog);
            }
            else if (args.JobType == "Virtualize Thumbnails")
            {
                ShowThumbnailErrorMessage(channel, args.ErrorLog);
            }
        }

        /// <summary>
        /// Opens a modal dialog centered on the main window. ShowDialog blocks until the user
        /// closes it.
        /// </summary>
        private void ShowPublishErrorMessage(IChannel channel, string errorLog)
        {
            var vm = new PublishWarningDialogViewModel(channel, errorLog);
            var dialog = new PublishWarningDialog(vm) { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Reuses the publish warning view model but shows it in the thumbnail warning dialog.
        /// </summary>
        private void ShowThumbnailErrorMessage(IChannel channel, string errorLog)
        {
            var vm = new PublishWarningDialogViewModel(channel, errorLog);
            var dialog = new ThumbnailWarningDialog(vm) { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Generic modal error dialog, owned by and centered on the main window.
        /// </summary>
        private void ShowErrorMessage(string message, string title)
        {
            var vm = new ErrorDialogViewModel(message,title);
            var dialog = new ErrorDialog(vm) { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            dialog.ShowDialog();
        }


        /// <summary>
        /// The result goes back through args.Result: false when the settings service reports a bad
        /// path or the path is null, and true otherwise.
        /// </summary>
        private void ContentViewModel_IsPathGood(object sender, ContentViewModel.IsPathGoodEventArgs args)
        {
            if (SettingsService.IsBadPath(args.Path) || args.Path== null)
            {
                args.Result = false;
                return;
            }
            args.Result = true;
        }


        /// <summary>
        /// Raises the Channel Updates Available message only for the current channel, and only when
        /// it is not already flagged and changes are not being ignored. Setting HasPendingChanges
        /// first makes repeated events no-ops until the flag is cleared. The message offers Refresh
        /// through ChannelSelectionCommand and dismissal through IgnoreChangesCommand.
        /// </summary>
        private void ChannelHasChangesHandler(IChannel channel)
        {
            try
            {
                if (ViewModel.CurrentChannel != null && ViewModel.CurrentChannel.Channel.Id == channel.Id && !ViewModel.CurrentChannel.HasPendingChanges
                    && !ViewModel.CurrentChannel.IgnorePendingChanges)
                {
                    ViewModel.CurrentChannel.HasPendingChanges = true;
                    ViewModel.MessageObject = new MessageObject("Channel Updates Available",
                                                                "Refresh",
                                                                MainChannelsCommand.ChannelSelectionCommand, ViewModel.CurrentChannel.IgnoreChangesCommand, true);

                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Gathers two deduplicated id sets: the channels any content was removed from, and all
        /// indexed content. Each indexed id is then removed from every such channel's disabled map.
        /// For example, if A leaves channel X and B leaves channel Y, both X and Y drop both A and
        /// B.
        /// </summary>
        private void ChannelIndexAlertHandler(ChannelIndexingAlertArgs args)
        {
            try
            {
                var removedFromChannel = new HashSet<Guid>();
                var contentIndexed = new HashSet<Guid>();
                foreach (var content in args.Content)
                {
                    foreach(var removed in content.ChannelsToRemove)
                    {
                        removedFromChannel.Add(removed.Id);
                    }
                    contentIndexed.Add(content.Id);
                }
                foreach(var channelId in removedFromChannel)
                {
                    DisabledContentMap.Remove(channelId, contentIndexed);
                }
                ChannelHasChangesHandler(args.Channel);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// After the pending-changes check, refreshes the stored newest change-log entry when the
        /// current channel is among the removed channels.
        /// </summary>
        private async void ChannelIndexingCompleteAlertHandler(ChannelIndexingCompleteAlertArgs args)
        {
            try
            {
                ChannelHasChangesHandler(args.Channel);

                if (ViewModel.CurrentChannel != null && args.RemovedChannels.Contains(ViewModel.CurrentChannel.Id))
                {
                    var removedChannelId = ViewModel.CurrentChannel.Id;
                    var channel = await ChannelService.GetChannelAsync(removedChannelId);
                    var changes = await ChannelService.GetChannelChangeLogAsync(channel, 0, 1);
                    ViewModel.SetChannelChanges(removedChannelId, changes);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// The sender must be a ChannelViewModel. A failed cast is caught and logged, and the pin
        /// is not saved.
        /// </summary>
        private void SubscribeChannelHandler(object sender)
        {
            try
            {
                UserSettingsHelper.SavePinnedChannel(((ChannelViewModel)sender).Channel.Id);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Same cast rule as pinning, and on success the channel id is removed from the pinned
        /// channels.
        /// </summary>
        private void UnSubscribeChannelHandler(object sender)
        {
            try
            {
                UserSettingsHelper.RemovePinnedChannel(((ChannelViewModel)sender).Channel.Id);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// The as cast yields null for a sender that is not an IChannel, and that null is what
        /// UpdateChannelDetails then receives.
        /// </summary>
        private void ChannelEditedHandler(object obj)
        {
            try
            {
                var channel = obj as IChannel;
                ViewModel.UpdateChannelDetails(channel);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Acts only when the updated content is in the current channel's loaded list. The handler
        /// refetches that item's content, parameters and related content, clears its
        /// related-content cache before applying them, and then re-initializes the channel.
        /// </summary>
        private async void ContentUpdatedHandler(ContentUpdatedArgs args)
        {
            try
            {
                if (ViewModel.CurrentChannel == null)
                    return;

                var contentViewModel = ViewModel.CurrentChannel.ContentList.FirstOrDefault(x => x.Content.Id == args.Content.Id);
                if (contentViewModel != null)
                {
                    var contentTask = ContentService.GetAsync(contentViewModel.Id);
                    var parametersTask = ParameterService.GetParametersAsync(ViewModel.CurrentChannel.Channel, contentViewModel.Id);
                    var relatedContentTask = ContentService.GetRelatedContentAsync(contentViewModel.Content.Id);
                    // The three requests run concurrently. After WhenAll, reading Result does not
                    // wait, because every task has already completed.
                    await Task.WhenAll(contentTask, parametersTask, relatedContentTask);
                    contentViewModel.ClearRelatedContentCache();
                    contentViewModel.SetContent(contentTask.Result, ViewModel.CurrentChannel, parametersTask.Result, relatedContentTask.Result);
                    await InitializeChannel();
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }
        #endregion

        #region index sync event handling

        /// <summary>
        /// Marks the current channel as syncing when the sequence concerns it. Sequences for other
        /// objects are ignored.
        /// </summary>
        void OnObjectBeginSync(ISynchronizationSequence sequence)
        {
            ObjectBeginSync(sequence);
        }

        void ObjectBeginSync(ISynchronizationSequence sequence)
        {
            if (ViewModel.CurrentChannel != null && ViewModel.CurrentChannel.Id == sequence.ObjectId)
            {
                ViewModel.CurrentChannel.SetIsSyncing(true);
            }
        }

        void OnObjectEndSync(ISynchronizationSequence sequence)
        {
            ObjectEndSync(sequence);
        }

        /// <summary>
        /// Ending a matching sync clears the syncing flag and bumps the channel's change count.
        /// Sequences for other objects are ignored.
        /// </summary>
        void ObjectEndSync(ISynchronizationSequence sequence)
        {
            if (ViewModel.CurrentChannel != null && ViewModel.CurrentChannel.Id == sequence.ObjectId)
            {
                ViewModel.CurrentChannel.SetIsSyncing(false);
                ViewModel.CurrentChannel.IncreaseChangeCount();
            }
        }
        #endregion
    }
}
