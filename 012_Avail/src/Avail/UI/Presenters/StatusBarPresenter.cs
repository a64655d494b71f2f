using System;
using System.Collections.Generic;
using System.Linq;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using static Hydrogen.Net.Core.Events.ChannelEvents;
using static Hydrogen.Net.Core.Events.NavigationEvents;
using static Hydrogen.Net.Core.Events.PublishEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// Shows the running indexing and upload jobs of channels in the status bar; opening a job
    /// navigates to its channel.
    /// </summary>
    public class StatusBarPresenter : PresenterBase<StatusBarView, StatusBarViewModel>
    {
        /// <summary>
        /// One job per channel and kind: indexing and uploads of the same channel are listed apart.
        /// </summary>
        private readonly Dictionary<string, Guid> _jobIds = new Dictionary<string, Guid>();

        public StatusBarPresenter(IErrorCodeMapService errorCodeMapService) : base(errorCodeMapService)
        {
            OnInitialize();
        }

        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<ChannelIndexingAlert>().Subscribe(ChannelIndexingAlertHandler, ThreadOption.UIThread);
            EventAggregator.GetEvent<ChannelIndexingCompleteAlert>().Subscribe(ChannelIndexingCompleteAlertHandler, ThreadOption.UIThread);
            EventAggregator.GetEvent<ChannelUploadStatusChangeEvent>().Subscribe(ChannelUploadStatusChangeHandler, ThreadOption.UIThread);
            StatusBarViewModel.OpenChannel += StatusBarViewModel_OpenChannel;
        }

        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<ChannelIndexingAlert>().Unsubscribe(ChannelIndexingAlertHandler);
            EventAggregator.GetEvent<ChannelIndexingCompleteAlert>().Unsubscribe(ChannelIndexingCompleteAlertHandler);
            EventAggregator.GetEvent<ChannelUploadStatusChangeEvent>().Unsubscribe(ChannelUploadStatusChangeHandler);
            StatusBarViewModel.OpenChannel -= StatusBarViewModel_OpenChannel;
        }

        private Guid JobId(string kind, Guid channelId)
        {
            var key = kind + channelId;
            if (!_jobIds.TryGetValue(key, out var id))
            {
                id = Guid.NewGuid();
                _jobIds[key] = id;
            }
            return id;
        }

        private void ChannelIndexingAlertHandler(ChannelIndexingAlertArgs args)
        {
            try
            {
                ViewModel.HandleJobs(new JobStatus
                {
                    ChannelId = args.Channel.Id,
                    ChannelName = args.Channel.Name,
                    JobStatusId = JobId("index", args.Channel.Id),
                    JobType = "Index",
                    JobStatusEnum = IndexJobStatusEnum.Running,
                    TotalJobs = args.Content?.Count() ?? 0,
                    StatusMessage = $"Indexing {args.Content?.Count() ?? 0} items into {args.Channel.Name}",
                    DateCreated = DateTime.Now
                });
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private void ChannelIndexingCompleteAlertHandler(ChannelIndexingCompleteAlertArgs args)
        {
            try
            {
                ViewModel.HandleJobs(new JobStatus
                {
                    ChannelId = args.Channel.Id,
                    ChannelName = args.Channel.Name,
                    JobStatusId = JobId("index", args.Channel.Id),
                    JobType = "Index",
                    JobStatusEnum = IndexJobStatusEnum.Completed,
                    PercentageComplete = 100,
                    StatusMessage = $"Indexing into {args.Channel.Name} completed",
                    DateCreated = DateTime.Now
                });
                _jobIds.Remove("index" + args.Channel.Id);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private void ChannelUploadStatusChangeHandler(ChannelUploadStatusChangeEventArgs args)
        {
            try
            {
                var key = "upload" + args.ChannelId;
                var status = args.IsUploading ? IndexJobStatusEnum.Running : args.PublishError ? IndexJobStatusEnum.WithErrors : IndexJobStatusEnum.Completed;
                ViewModel.HandleJobs(new JobStatus
                {
                    ChannelId = args.ChannelId,
                    JobStatusId = JobId("upload", args.ChannelId),
                    JobType = args.JobType,
                    IsUploadJob = true,
                    JobStatusEnum = status,
                    StatusMessage = args.PublishError ? args.ErrorLog : args.JobType,
                    DateCreated = DateTime.Now
                });
                if (!args.IsUploading)
                {
                    _jobIds.Remove(key);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private void StatusBarViewModel_OpenChannel(object sender, StatusBarViewModel.OpenChannelEventArgs args)
        {
            EventAggregator.GetEvent<ChannelNavigationEvent>().Publish(args.ChannelId);
        }
    }
}
