using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using static Hydrogen.Net.Core.Events.ChannelEvents;
using static Hydrogen.Net.Core.Events.NavigationEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The publish wizard shown as a full view: publishing a channel to the cloud or the
    /// marketplace, publishing its changes, and uploading or deleting its content's thumbnails.
    /// </summary>
    public class CloudPresenter : PresenterBase<PublishView, CloudViewModel>
    {
        private const int CHANGES_PAGE_SIZE = 100;

        private readonly IChannelService _channelService;
        private readonly IContentService _contentService;
        private readonly ICloudService _cloudService;

        private List<ChangeItem> _changes = new List<ChangeItem>();

        private ICommandCancellable _publishChannelCommand;
        private ICommand _cancelPublishCommand;
        private ICommand _virtualizeThumbnailsCommand;
        private ICommand _virtualizeSelectedThumbnailsCommand;
        private ICommand _deleteVirtualizedThumbnailsCommand;
        private ICommand _deleteSelectedVirtualizedThumbnailsCommand;

        public CloudPresenter(IErrorCodeMapService errorCodeMapService, IChannelService channelService, IContentService contentService, ICloudService cloudService) : base(errorCodeMapService)
        {
            _channelService = channelService;
            _contentService = contentService;
            _cloudService = cloudService;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            PublishCommands.PublishChannelCommand.Register(_publishChannelCommand = new CancellableCommandEx<CancellationToken>(OnPublishChannel));
            PublishCommands.CancelPublishCommand.Register(_cancelPublishCommand = new RelayCommand(OnCancelPublish));
            PublishCommands.VirtualizeThumbnailsCommand.Register(_virtualizeThumbnailsCommand = new RelayCommand(async () => await UploadThumbnails(null)));
            PublishCommands.VirtualizeSelectedThumbnailsCommand.Register(_virtualizeSelectedThumbnailsCommand = new RelayCommand(async () => await UploadThumbnails(ViewModel.ContentItems)));
            PublishCommands.DeleteVirtualizedThumbnailsCommand.Register(_deleteVirtualizedThumbnailsCommand = new RelayCommand(() => DeleteThumbnails(() => _channelService.DeleteVirtualizedThumbnailsAsync(ViewModel.LocalChannel))));
            PublishCommands.DeleteSelectedVirtualizedThumbnailsCommand.Register(_deleteSelectedVirtualizedThumbnailsCommand = new RelayCommand(() => DeleteThumbnails(DeleteSelectedThumbnails)));
        }

        public override void UnregisterCommands()
        {
            PublishCommands.PublishChannelCommand.Unregister(_publishChannelCommand);
            PublishCommands.CancelPublishCommand.Unregister(_cancelPublishCommand);
            PublishCommands.VirtualizeThumbnailsCommand.Unregister(_virtualizeThumbnailsCommand);
            PublishCommands.VirtualizeSelectedThumbnailsCommand.Unregister(_virtualizeSelectedThumbnailsCommand);
            PublishCommands.DeleteVirtualizedThumbnailsCommand.Unregister(_deleteVirtualizedThumbnailsCommand);
            PublishCommands.DeleteSelectedVirtualizedThumbnailsCommand.Unregister(_deleteSelectedVirtualizedThumbnailsCommand);
        }

        #region Called by the channel view

        /// <summary>
        /// Only a signed-in user, and only while no other cloud step is running.
        /// </summary>
        public bool CanUploadThumbnails()
        {
            return ApplicationContext.LocalCredentials.IsAuthenticated && !ViewModel.IsBusy;
        }

        public bool CanPublish()
        {
            return CanUploadThumbnails() && (ViewModel.LocalChannel == null || !_channelService.IsChannelPublishing(ViewModel.LocalChannel.Id));
        }

        public void SetBusy()
        {
            ViewModel.IsBusy = true;
        }

        public void SetNotBusy()
        {
            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// Starts the wizard afresh for the channel.
        /// </summary>
        public void SetLocalChannel(IChannel channel)
        {
            ViewModel.Clear();
            ViewModel.SetLocalChannel(channel);
        }

        public void StartVirtualizeThumbnails()
        {
            ViewModel.SetCurrentStep((int)PublishSteps.VirtualizeThumbnails);
        }

        public void StartVirtualizeSelectedThumbnails()
        {
            ViewModel.SetCurrentStep((int)PublishSteps.VirtualizeSelectedThumbnails);
        }

        public void StartDeleteVirtualizedThumbnails()
        {
            ViewModel.SetCurrentStep((int)PublishSteps.DeleteVirtualized);
        }

        public void StartDeleteSelectedVirtualizedThumbnails()
        {
            ViewModel.SetCurrentStep((int)PublishSteps.DeleteSelectedVirtualized);
        }

        public void StartHostInCloud()
        {
            ViewModel.SetCurrentStep((int)PublishSteps.Details);
        }

        public void StartMarketplacePublish()
        {
            ViewModel.SetCurrentStep((int)PublishSteps.Details);
        }

        /// <summary>
        /// Lists the local channel's changes not yet published, then shows them.
        /// </summary>
        public async void StartPublishChanges()
        {
            try
            {
                SetBusy();
                var changes = await _channelService.GetChannelChangeLogAsync(ViewModel.LocalChannel, 0, CHANGES_PAGE_SIZE);
                _changes = changes?.Changes?.ToList() ?? new List<ChangeItem>();
                ViewModel.PopulateChanges(_changes, true);
                ViewModel.TotalChanges = changes?.Total ?? 0;
                ViewModel.SetCurrentStep((int)PublishSteps.Changes);
                ViewModel.CurrentStep = (int)PublishSteps.Changes;
            }
            catch (Exception e)
            {
                LOG.Error("Failed to load the channel's changes - ERROR ", e);
                ShowError(e);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Adds the content (ContentViewModel items) to the channel published from the local one.
        /// </summary>
        public async Task UploadContentToCloud(IList contentToUpload)
        {
            try
            {
                SetBusy();
                foreach (var content in contentToUpload.OfType<ContentViewModel>().Select(x => x.Content))
                {
                    await _contentService.AddContentToPublishedChannelAsync(ViewModel.LocalChannel.CloudChannelId, content, new List<string>());
                }
                EventAggregator.GetEvent<HasChanges>().Publish(ViewModel.LocalChannel);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to upload the content - ERROR ", e);
            }
            finally
            {
                SetNotBusy();
            }
        }

        #endregion

        #region Command handlers

        /// <summary>
        /// The details step creates the published channel, the changes step publishes each change;
        /// both end on the wait step, an error on the errors step.
        /// </summary>
        private async Task OnPublishChannel(CancellationToken ct)
        {
            var local = ViewModel.LocalChannel;
            if (local == null)
            {
                return;
            }
            try
            {
                SetBusy();
                _channelService.AddOrUpdateCurrentPublishChannel(local.Id, true);
                if (ViewModel.CurrentStep == (int)PublishSteps.Changes && ViewModel.PublishedChannel != null)
                {
                    foreach (var change in _changes.OrderBy(x => x.date))
                    {
                        ct.ThrowIfCancellationRequested();
                        await _channelService.PublishChannelChangeAsync(ViewModel.PublishedChannel.Id, change, ct);
                        ViewModel.NumberChanges++;
                    }
                }
                else
                {
                    var credentials = ApplicationContext.LocalCredentials;
                    var publish = _channelService.ChannelFactory.CreateChannel(ViewModel.PublishInfo.ChannelName, ViewModel.PublishInfo.ChannelDescription,
                        ViewModel.TypeToPublish == ChannelTypeEnum.Community, credentials.AvailUserId, credentials.Email);
                    publish.Type = ViewModel.TypeToPublish;
                    var published = await _channelService.CreatePublishedChannelAsync(local, publish, ct);
                    ViewModel.SetPublishedChannel(published);
                    EventAggregator.GetEvent<AddChannel>().Publish(published);
                }
                ViewModel.SetCurrentStep((int)PublishSteps.Wait);
            }
            catch (OperationCanceledException)
            {
                LOG.Debug("Publish cancelled");
            }
            catch (Exception e)
            {
                LOG.Error("Publish failed - ERROR ", e);
                ShowError(e);
            }
            finally
            {
                _channelService.AddOrUpdateCurrentPublishChannel(local.Id, false);
                SetNotBusy();
            }
        }

        private void OnCancelPublish()
        {
            ViewModel.Clear();
            EventAggregator.GetEvent<FullViewCloseEvent>().Publish();
        }

        /// <summary>
        /// Queues one thumbnail upload per content item: the given items, or all of the channel's.
        /// </summary>
        private async Task UploadThumbnails(IList<IContent> content)
        {
            var channel = ViewModel.LocalChannel;
            if (channel == null)
            {
                return;
            }
            try
            {
                SetBusy();
                ViewModel.SetCurrentStep((int)PublishSteps.Wait);
                var items = content ?? (await _channelService.SearchAsync(channel, new AVAIL.Infrastructure.Models.SearchRequest(1, await _channelService.GetContentCount(channel)).AddChannel(channel.Id), CancellationToken.None, Hydrogen.Net.Core.Authorization.Constants.CLAIMS_CONTENT)).Results;
                foreach (var item in items.OfType<Content>())
                {
                    var job = new UploadThumbnailJob
                    {
                        JobId = Guid.NewGuid(),
                        JobStatusId = Guid.NewGuid(),
                        AccountId = ApplicationContext.LocalCredentials.AccountId.GetValueOrDefault(),
                        ChannelId = channel.Id,
                        ChannelName = channel.Name,
                        Content = item,
                        FullPath = item.Locations?.FirstOrDefault()?.Value,
                        JobItemCount = items.Count,
                        CloudService = _cloudService
                    };
                    await job.ProcessJob();
                }
                EventAggregator.GetEvent<HasChanges>().Publish(channel);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to upload the thumbnails - ERROR ", e);
                ShowError(e);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Deletes the channel's uploaded thumbnails, or those of the selected content.
        /// </summary>
        private async void DeleteThumbnails(Func<Task> delete)
        {
            try
            {
                SetBusy();
                await delete();
                EventAggregator.GetEvent<HasChanges>().Publish(ViewModel.LocalChannel);
                OnCancelPublish();
            }
            catch (Exception e)
            {
                LOG.Error("Failed to delete the thumbnails - ERROR ", e);
                ShowError(e);
            }
            finally
            {
                SetNotBusy();
            }
        }

        private async Task DeleteSelectedThumbnails()
        {
            foreach (var content in ViewModel.ContentItems)
            {
                await _contentService.DeleteVirtualizedThumbnailAsync(content);
            }
        }

        #endregion

        private void ShowError(Exception e)
        {
            ViewModel.Error = true;
            ViewModel.AlertMsg = e.Message;
            ViewModel.SetCurrentStep((int)PublishSteps.Errors);
        }
    }
}
