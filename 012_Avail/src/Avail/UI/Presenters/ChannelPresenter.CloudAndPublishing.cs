/*
 * Runs the channel view's cloud, publishing, subscription, audit, busy-state, analytics, plugin
 * and download actions. Most user actions come in pairs. An On... handler wraps the work in
 * SetBusy and SetNotBusy and logs any exception instead of rethrowing it. The inner method checks
 * a CloudPresenter permission, collapses the side panel, gives CloudPresenter the current local
 * channel, starts one of its flows and publishes FullViewOpenEvent so that flow is shown. SetBusy
 * and SetNotBusy switch the shared set of _can... flags that gate commands. Download events find
 * the matching ContentViewModel in the current channel and update it and the downloads list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Avail.UI.Interfaces;
using Avail.UI.Models;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using Hydrogen.Net;
using Hydrogen.Net.Core.Authorization;
using static Hydrogen.Net.Core.Events.ContentEvents;
using static Hydrogen.Net.Core.Events.NavigationEvents;
using Hydrogen.Net.Core.Models.Analytics;
using Hydrogen.Net.Services;
using Microsoft.Extensions.DependencyInjection;
using Application = System.Windows.Application;
using DownloadStartEventArgs = Hydrogen.Net.Core.Events.ContentEvents.DownloadStartEventArgs;
using DownloadStatus = Hydrogen.Net.Core.Events.ContentEvents.DownloadStatus;
using FileInfo = System.IO.FileInfo;

namespace Avail.UI.Presenters
{
    public partial class ChannelPresenter: PresenterBase<ChannelView, ChannelSelectedViewModel>, IStatusMessageProvider
    {
        /// <summary>
        /// The persisted search is cleared according to the two reset flags and the scroll position
        /// is reset on every call. Scroll is only awaited when scroll is true, so passing scroll:
        /// false leaves a reset state without calling Scroll.
        /// </summary>
        private async Task SearchAsync(CancellationToken ct = default, bool resetTextSearch = true, bool resetTags = true, bool scroll = true, bool sendAnalytics = false)
        {
            ClearPersistedSearch(resetTextSearch, resetTags);
            ResetScrollPosition();

            if (scroll)
            {
                await Scroll(ct: ct, sendAnalytics: sendAnalytics);
            }
        }

        /// <summary>
        /// Connector channels are authorized through the service and return early; the finally
        /// block still runs SetNotBusy. Other channels show the request-access dialog. Only when
        /// that dialog is confirmed is IsAuthorized set to false and a ChannelNavigationEvent
        /// published with the channel id. Errors are logged, not rethrown.
        /// </summary>
        private async Task OnUnlockChannelAsync(CancellationToken ct, ChannelViewModel vm)
        {
            try
            {
                SetBusy();
                if (vm.ChannelType == ChannelTypeEnum.Connector)
                {
                    await ChannelService.AuthorizeConnectorAsync(vm.Channel, ct);
                    return;
                }
                else if (ShowRequestAccessDialog(vm.Channel))
                {
                    vm.IsAuthorized = false;
                    EventAggregator.GetEvent<ChannelNavigationEvent>().Publish(vm.Channel.Id);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Resolves RequestAccessPresenter from a fresh DI scope that is disposed after the dialog.
        /// The presenter is disposed explicitly before the scope ends. A null or false dialog
        /// result both map to false, so only an explicit true confirms.
        /// </summary>
        private bool ShowRequestAccessDialog(IChannel channel, IConnectorService service = null)
        {
            var dialogResult = false;

            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var presenter = scope.ServiceProvider.GetRequiredService<RequestAccessPresenter>();
                presenter.SetChannel(channel, service);
                var result = presenter.ShowDialog(Application.Current.MainWindow);
                presenter.Dispose();
                dialogResult = result.HasValue && result.Value;
            }

            return dialogResult;
        }

        /// <summary>
        /// This is async void, so a caller cannot await it or catch its exceptions. All failures
        /// are therefore caught and logged here.
        /// </summary>
        private async void OnSubscribeChannel(ChannelViewModel channelVm)
        {
            try
            {
                SetBusy();
                await SubscribeChannel(channelVm);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// The service is called with the negated flag first, and the view model is flipped only
        /// after that await completes. A failing call therefore leaves IsSubscribed unchanged. The
        /// analytics action is read after the flip, e.g. false becomes true and is tracked as
        /// "Subscribe".
        /// </summary>
        private async Task SubscribeChannel(ChannelViewModel channelVm)
        {
            await ChannelService.SetChannelIsSubscribedAsync(channelVm.Channel, !channelVm.IsSubscribed);
            channelVm.IsSubscribed = !channelVm.IsSubscribed;
            var channelAction = channelVm.IsSubscribed ? "Subscribe" : "Unsubscribe";
            TrackChannelActivity(channelAction, "Channel", channelVm.Name, 1, channelVm.Channel);
        }

        private void OnVirtualizeThumbnails()
        {
            try
            {
                SetBusy();
                VirtualizeThumbnails();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Does nothing unless CloudPresenter allows thumbnail upload. CloudPresenter is marked
        /// busy only around handing over the channel, starting the flow and publishing the full
        /// view.
        /// </summary>
        private void VirtualizeThumbnails()
        {
            if (!CloudPresenter.CanUploadThumbnails()) return;
            Avail.UI.Commands.SidePanelCommands.CollapsePanelCommand.Execute(null);

            CloudPresenter.SetBusy();
            CloudPresenter.SetLocalChannel(ViewModel.CurrentChannel.Channel);
            CloudPresenter.StartVirtualizeThumbnails();
            EventAggregator.GetEvent<FullViewOpenEvent>().Publish(CloudPresenter);
            CloudPresenter.SetNotBusy();
        }

        private async Task OnVirtualizeSelectedThumbnails(CancellationToken ct, IList contentToUpload)
        {
            try
            {
                SetBusy();
                await VirtualizeSelectedThumbnails(ct, contentToUpload);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Unlike the whole-channel version, this publishes the full view first and then builds the
        /// selected list asynchronously. The finally block clears CloudPresenter's busy state even
        /// if BuildSelectedList throws or ct is cancelled. Any exception still reaches
        /// OnVirtualizeSelectedThumbnails, which logs it.
        /// </summary>
        private async Task VirtualizeSelectedThumbnails(CancellationToken ct, IList contentToUpload)
        {
            if (!CloudPresenter.CanUploadThumbnails()) return;
            Avail.UI.Commands.SidePanelCommands.CollapsePanelCommand.Execute(null);

            CloudPresenter.SetBusy();
            CloudPresenter.SetLocalChannel(ViewModel.CurrentChannel.Channel);
            EventAggregator.GetEvent<FullViewOpenEvent>().Publish(CloudPresenter);

            try
            {
                var contentList = await BuildSelectedList(contentToUpload, ct);

                CloudPresenter.ViewModel.SetContentItems(contentList);
                CloudPresenter.StartVirtualizeSelectedThumbnails();
            }
            finally
            {
                CloudPresenter.SetNotBusy();
            }
        }

        private async void OnUploadContentToCloud(IList contentToUpload)
        {
            try
            {
                SetBusy();
                await UploadContentToCloud(contentToUpload);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Uses the same upload permission check, but it neither collapses the side panel nor opens
        /// the full view. The upload itself is awaited here, so the On handler keeps the channel
        /// view busy until it ends.
        /// </summary>
        private async Task UploadContentToCloud(IList contentToUpload)
        {
            if (!CloudPresenter.CanUploadThumbnails()) return;
            CloudPresenter.SetLocalChannel(ViewModel.CurrentChannel.Channel);
            await CloudPresenter.UploadContentToCloud(contentToUpload);
        }

        private void OnDeleteVirtualizedThumbnails()
        {
            try
            {
                SetBusy();
                DeleteVirtualizedThumbnails();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Unlike the virtualize actions, this does not switch CloudPresenter's own busy state
        /// around starting the delete flow.
        /// </summary>
        private void DeleteVirtualizedThumbnails()
        {
            if (!CloudPresenter.CanUploadThumbnails()) return;

            Avail.UI.Commands.SidePanelCommands.CollapsePanelCommand.Execute(null);

            CloudPresenter.SetLocalChannel(ViewModel.CurrentChannel.Channel);
            CloudPresenter.StartDeleteVirtualizedThumbnails();
            EventAggregator.GetEvent<FullViewOpenEvent>().Publish(CloudPresenter);
        }

        private async Task OnDeleteSelectedVirutalizedThumbnails(CancellationToken ct, IList contentItems)
        {
            try
            {
                SetBusy();
                await DeleteSelectedVirutalizedThumbnails(ct, contentItems);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Follows the same order as VirtualizeSelectedThumbnails: open the view, build the list,
        /// hand it over, start the flow. CloudPresenter's busy state is always cleared at the end.
        /// </summary>
        private async Task DeleteSelectedVirutalizedThumbnails(CancellationToken ct, IList contentItems)
        {
            if (!CloudPresenter.CanUploadThumbnails()) return;
            Avail.UI.Commands.SidePanelCommands.CollapsePanelCommand.Execute(null);

            CloudPresenter.SetBusy();
            CloudPresenter.SetLocalChannel(ViewModel.CurrentChannel.Channel);
            EventAggregator.GetEvent<FullViewOpenEvent>().Publish(CloudPresenter);

            try
            {
                var contentList = await BuildSelectedList(contentItems, ct);

                CloudPresenter.ViewModel.SetContentItems(contentList);
                CloudPresenter.StartDeleteSelectedVirtualizedThumbnails();
            }
            finally
            {
                CloudPresenter.SetNotBusy();
            }
        }

        private void OnHostInCloud()
        {
            try
            {
                SetBusy();
                HostInCloud();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Gated by CanPublish rather than the thumbnail check. TypeToPublish is set to AdHoc
        /// before the flow starts, whereas PublishToMarketplace sets Community.
        /// </summary>
        private void HostInCloud()
        {
            if (!CloudPresenter.CanPublish()) return;
            Avail.UI.Commands.SidePanelCommands.CollapsePanelCommand.Execute(null);

            CloudPresenter.SetLocalChannel(ViewModel.CurrentChannel.Channel);
            CloudPresenter.ViewModel.TypeToPublish = ChannelTypeEnum.AdHoc;
            CloudPresenter.StartHostInCloud();
            EventAggregator.GetEvent<FullViewOpenEvent>().Publish(CloudPresenter);
        }

        private void OnPublishToMarketplace()
        {
            try
            {
                SetBusy();
                PublishToMarketplace();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        private void PublishToMarketplace()
        {
            if (!CloudPresenter.CanPublish()) return;
            Avail.UI.Commands.SidePanelCommands.CollapsePanelCommand.Execute(null);

            CloudPresenter.SetLocalChannel(ViewModel.CurrentChannel.Channel);
            CloudPresenter.ViewModel.TypeToPublish = ChannelTypeEnum.Community;
            CloudPresenter.StartMarketplacePublish();
            EventAggregator.GetEvent<FullViewOpenEvent>().Publish(CloudPresenter);
        }

        private async void OnPublishChannel()
        {
            try
            {
                SetBusy();
                await PublishChannel();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Returns silently when the current channel has no cloud id (Guid.Empty). Otherwise it
        /// fetches the cloud copy and publishes changes with that copy's Type, so the published
        /// type is kept. If GetChannelAsync throws, the full view is never opened.
        /// </summary>
        private async Task PublishChannel()
        {
            if (!CloudPresenter.CanPublish()) return;
            if (ViewModel.CurrentChannel.Channel.CloudChannelId != Guid.Empty)
            {
                Avail.UI.Commands.SidePanelCommands.CollapsePanelCommand.Execute(null);

                CloudPresenter.SetLocalChannel(ViewModel.CurrentChannel.Channel);
                var channel = await ChannelService.GetChannelAsync(ViewModel.CurrentChannel.Channel.CloudChannelId);
                CloudPresenter.ViewModel.SetPublishedChannel(channel);
                CloudPresenter.ViewModel.TypeToPublish = channel.Type;
                CloudPresenter.StartPublishChanges();
                EventAggregator.GetEvent<FullViewOpenEvent>().Publish(CloudPresenter);
            }
        }

        #region Audit 
        /// <summary>
        /// There is no SetBusy here. RunAuditUtilityAsync sets busy only after the modal dialog
        /// closes, so the view stays usable while the dialog is open. If an exception occurs before
        /// that SetBusy, the SetNotBusy in finally returns at once because the view is not busy.
        /// </summary>
        private async Task OnRunAuditUtilityAsync(CancellationToken ct)
        {
            try
            {
                await RunAuditUtilityAsync(ct);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// The dialog is modal and centred on the main window. Busy is set whatever the dialog
        /// result is, and OnRunAuditUtilityAsync clears it afterwards.
        /// </summary>
        private async Task RunAuditUtilityAsync(CancellationToken ct)
        {
            var auditViewModel = new ChannelAuditViewModel(ChannelService, ViewModel.CurrentChannel);
            var result = new ChannelAuditDialog(auditViewModel) { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow }.ShowDialog();

            SetBusy();

            if (result.HasValue && result.Value)
            {
                switch (auditViewModel.Action)
                {
                    // Adds the fixed system key/value parameter to every item in the audit's error
                    // list. ChannelHasChangesHandler is then called for the current channel.
                    case ChannelAction.Tag:

                        var brokenParameter = new ParameterViewModel { Key = "AVAIL System", Value = "Broken" };
                        await RemoveOrAddTagsAsync(ct, new List<ParameterViewModel> { brokenParameter }, auditViewModel.Errors, true);
                        ChannelHasChangesHandler(ViewModel.CurrentChannel.Channel);
                        break;
                    // If no destination or no destination channel is chosen, nothing happens. The
                    // move is first authorized as IndexContent for the error items and the target
                    // channel. When ShowAlert returns false, the method returns early and the
                    // caller's finally still clears busy.
                    case ChannelAction.Move:

                        AddContentToItemViewModel destination = GetAddToDestination(AddToType.Channel, !ViewModel.CurrentChannel.IsGlobal);
                        if (destination != null && destination.Channel != null)
                        {
                            var authResult = await AuthorizationService.AuthorizeAsync(AuthorizeActivities.IndexContent, new IndexContentAuthArgs
                            {
                                Content = auditViewModel.Errors,
                                ContentCount = auditViewModel.Errors.Count,
                                TargetChannel = destination.Channel,
                                Credentials = ApplicationContext.LocalCredentials
                            });

                            if (!ShowAlert(authResult))
                            {
                                return;
                            }

                            await CopyOrMoveContentAsync(ct, destination.Channel, auditViewModel.Errors);
                        }
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns at once when already busy, so a nested call does not overwrite IsLoading. Busy
        /// is not counted: one SetNotBusy ends it for every caller. For example, if handler A sets
        /// busy and calls code that calls SetBusy (no effect) and then SetNotBusy, A's remaining
        /// work runs with the flags enabled.
        /// </summary>
        public void SetBusy(bool isLoading = false)
        {
            if (ViewModel.IsBusy) return;

            ViewModel.IsBusy = true;
            ViewModel.IsLoading = isLoading;
            Status = Status.Busy;

            _canAddTags = false;
            _canRemoveFlag = false;
            _canCancel = false;
            _canDrag = false;
            _canDoubleClick = false;
            _canContentSelectionChange = false;
            _canDeselectContent = false;
            _canRemoveContent = false;
            _canModifyChannel = false;
            _canDeleteChannel = false;
            _canScroll = false;
            _canSelectFilter = false;
            _canPublishCloudChannel = false;
            _canRegisterUser = false;
            _canOpenContent = false;

            // Makes WPF re-query CanExecute, so commands that read the _can... flags are disabled
            // right away rather than at the next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The flags are set on the calling thread. The view model and view changes are marshalled
        /// to the view's dispatcher with Invoke at Render priority, which blocks until they run.
        /// This lets the method be called from background continuations.
        /// </summary>
        public void SetNotBusy()
        {
            if (!ViewModel.IsBusy) return;

            _canAddTags = true;
            _canRemoveFlag = true;
            _canCancel = true;
            _canDrag = true;
            _canDoubleClick = true;
            _canContentSelectionChange = true;
            _canDeselectContent = true;
            _canRemoveContent = true;
            _canModifyChannel = true;
            _canDeleteChannel = true;
            _canScroll = true;
            _canSelectFilter = true;
            _canPublishCloudChannel = true;
            _canRegisterUser = true;
            _canOpenContent = true;

            View.Dispatcher.Invoke(() =>
            {
                ViewModel.IsBusy = false;
                ViewModel.IsLoading = false;
                Status = Status.NotBusy;
                ViewModel.IsBusyLoadingPageOfContent = false;
                View.ResetDragView();
            }, DispatcherPriority.Render);
        }

        #region Analytics
               
        /// <summary>
        /// When no channel is passed, the current channel is used. The default value of 1 counts
        /// one occurrence.
        /// </summary>
        private void TrackChannelActivity(string action, string category, string label = null, int? value = 1, IChannel channel = null)
        {
            var eventActivity = new AvailEventActivity(action, category, label, value)
            {
                SourceMode = "Channels",
                Channel = channel ?? ViewModel.CurrentChannel.Channel
            };

            AnalyticsService.Track(eventActivity);
        }

        /// <summary>
        /// Records palette activity without any channel. palette may be null.
        /// </summary>
        private void TrackPaletteActivity(string action, string category, string label = null, int? value = 1, Palette palette = null)
        {
            var eventActivity = new AvailEventActivity(action, category, label, value)
            {
                SourceMode = "Channels",
                Palette = palette
            };

            AnalyticsService.Track(eventActivity);
        }

        /// <summary>
        /// SourceMode is "Content Tag Editor" only when category is exactly "Tag Editor". Content
        /// falls back to the current selected content, which may be null when nothing is selected.
        /// </summary>
        private void TrackContentActivity(string action, string category, string label = null, int? value = 1, IContent content = null, IChannel channel = null)
        {
            var eventActivity = new AvailEventActivity(action, category, label, value)
            {
                SourceMode = category == "Tag Editor" ? "Content Tag Editor" : "Channels",
                Channel = channel ?? ViewModel.CurrentChannel.Channel,
                Content = content ?? ViewModel.CurrentChannel.CurrentSelectedContent?.Content
            };

            AnalyticsService.Track(eventActivity);
        }
        #endregion

        /// <summary>
        /// Forwards straight to ViewModel.Status, so SetBusy and SetNotBusy change the view model
        /// through this property.
        /// </summary>
        public Status Status
        {
            get => ViewModel.Status;
            set => ViewModel.Status = value;
        }

        /// <summary>
        /// Always answers false; no input is requested.
        /// </summary>
        public bool RequestUserInput()
        {
            return false;
        }

        /// <summary>
        /// The list is built from Content.Copy() on the calling thread. A preview URL is put on a
        /// copy only when that bitmap is loaded and the URL is non-empty; otherwise the copy keeps
        /// its own thumbnail values. The plugin call then runs through Task.Run without being
        /// awaited, so this method returns immediately.
        /// </summary>
        private void SendPluginMessage(IEnumerable<ContentViewModel> contentViewModels, bool isDrag = false)
        {
            var contentCollection = new List<IContent>();
            foreach (var contentVm in contentViewModels)
            {
                var content = contentVm.Content.Copy();
                if (contentVm.FastBitmap.IsLoaded && !string.IsNullOrEmpty(contentVm.SmallPreviewUrl))
                {
                    content.Thumbnail.SmallPreview = contentVm.SmallPreviewUrl;
                }
                if (contentVm.LargePreview.IsLoaded && !string.IsNullOrEmpty(contentVm.LargePreviewUrl))
                {
                    content.Thumbnail.LargePreview = contentVm.LargePreviewUrl;
                }
                contentCollection.Add(content);
            }

            Task.Run(async () =>
            {
                if (isDrag)
                {
                    // The log names only the first item. For an empty list the null-conditional
                    // yields a null title, so the message ends after the prefix.
                    LOG.Debug("Dragging Content " + contentCollection.FirstOrDefault()?.Title);
                    await PluginService.Drag(ViewModel.CurrentChannel.Channel, contentCollection);
                }
                else
                {
                    LOG.Debug("Selecting Content " + contentCollection.FirstOrDefault()?.Title);
                    await PluginService.Send(ViewModel.CurrentChannel.Channel, contentCollection, ViewModel.CurrentChannel.IsAuthor);
                }
            });
        }

        /// <summary>
        /// Content is matched by Avaid, and IsDownloading is set on the current thread. Adding the
        /// download entry is queued to the UI dispatcher and not awaited. When nothing matches,
        /// nothing happens. Any exception, e.g. a null args.Content, is logged.
        /// </summary>
        private void OnDownloadStart(DownloadStartEventArgs args)
        {
            try
            {
                var contentVM = ViewModel.CurrentChannel?.ContentList?.FirstOrDefault(x => x.Avaid == args.Content.Avaid);
                if (contentVM != null)
                {
                    contentVM.IsDownloading = true;
                    Application.Current.Dispatcher.InvokeAsync(() => 
                        ViewModel.Downloads.AddDownload(contentVM, args));
                }
            }
            catch(Exception ex)
            {
                LOG.Error($"DownloadStart Exception: {ex}");
            }            
        }

        /// <summary>
        /// All the work runs on the thread pool and is not awaited. The item is matched by
        /// comparing the string form of its Id with RequestId.
        /// </summary>
        private void OnDownloadFinished(DownloadFinishedEventArgs args)
        {
            Task.Run(async() =>
            {
                var contentVM = ViewModel.CurrentChannel?.ContentList?.FirstOrDefault(x => x.Id.ToString() == args.RequestId);
                if (contentVM != null)
                {
                    contentVM.IsDownloading = false;
                    // CachedInMachine is set for any Complete status with a non-empty path, even
                    // when the file is not on disk. The file is added to the downloads list only
                    // when it exists.
                    if (args.Status == DownloadStatus.Complete && !string.IsNullOrEmpty(args.File))
                    {
                        contentVM.CachedInMachine = true;
                        if (File.Exists(args.File))
                        {
                            var content = contentVM.Content;
                            // For content with children, every occurrence of Name in the path is
                            // replaced by Title. For example, name "A1" and title "Floor" turn
                            // ".../A1/A1.pdf" into ".../Floor/Floor.pdf". The existence check
                            // above used the original path.
                            if (content.Children?.Count > 0)
                            {
                                args.File = args.File.Replace(content.Name, contentVM.Title); // Pages use titles
                            }
                            ViewModel.Downloads.AddFile(args.File);
                            LOG.Info($"Download finished: {new FileInfo(args.File)}");
                        }

                        // Stores the possibly renamed path as the local-file parameter.
                        contentVM.Content.SetParameter(HydrogenDefinitions.INTERNAL_LOCALFILE, args.File);

                        // Both previews are assigned even when empty, so an empty value replaces
                        // an existing one. The checks below only decide whether the UI refresh is
                        // queued.
                        contentVM.Content.Thumbnail.SmallPreview = args.SmallPreview;
                        contentVM.Content.Thumbnail.LargePreview = args.LargePreview;
                        
                        if (!string.IsNullOrEmpty(args.SmallPreview))
                        {
                            contentVM.Content.Thumbnail.SmallPreview = args.SmallPreview;
                            // SetThumbnail is queued with BeginInvoke so the view model's bitmap
                            // is refreshed on the UI thread.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() => contentVM.SetThumbnail()));
                        }

                        if (!string.IsNullOrEmpty(args.LargePreview))
                        {
                            contentVM.Content.Thumbnail.LargePreview = args.LargePreview;
                            Application.Current.Dispatcher.BeginInvoke(new Action(() => contentVM.SetLargePreview()));
                        }
                    }
                    // The content is saved for every matched item, including downloads that did
                    // not complete; in that case the content is stored without the changes above.
                    await ContentService.UpdateAsync(contentVM.Content);
                }
            });
        }
    }
}
