using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using static Hydrogen.Net.Core.Events.ContentEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The comments side panel: the comments and flags of the selected content; adds and deletes
    /// comments and flags.
    /// </summary>
    internal class CommentsPresenter : SidePanelPresenterBase<CommentsView, CommentsViewModel>
    {
        private readonly IContentService _contentService;
        private readonly IChannelService _channelService;
        private IChannel _channel;

        private ICommand _createCommand;
        private ICommand _deleteCommand;
        private ICommand _createFlagCommand;
        private ICommand _cancelFlagCommand;

        public CommentsPresenter(IErrorCodeMapService errorCodeMapService, IContentService contentService, IChannelService channelService) : base(errorCodeMapService)
        {
            SidePanelMode = SidePanelMode.Comments;
            _contentService = contentService;
            _channelService = channelService;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            CommentCommands.Create.Register(_createCommand = new RelayCommand(OnCreate));
            CommentCommands.Delete.Register(_deleteCommand = new RelayCommand<CommentViewModel>(OnDelete));
            CommentCommands.CreateFlag.Register(_createFlagCommand = new RelayCommand<FlagViewModel>(OnCreateFlag));
            CommentCommands.CancelFlag.Register(_cancelFlagCommand = new RelayCommand<FlagViewModel>(OnCancelFlag));
        }

        public override void UnregisterCommands()
        {
            CommentCommands.Create.Unregister(_createCommand);
            CommentCommands.Delete.Unregister(_deleteCommand);
            CommentCommands.CreateFlag.Unregister(_createFlagCommand);
            CommentCommands.CancelFlag.Unregister(_cancelFlagCommand);
        }

        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<SelectionChange>().TrySubscribe(SelectionChangeHandler, ThreadOption.UIThread);
            EventAggregator.GetEvent<DeselectionChange>().Subscribe(ViewModel.Reset, ThreadOption.UIThread);
        }

        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<SelectionChange>().Unsubscribe(SelectionChangeHandler);
            EventAggregator.GetEvent<DeselectionChange>().Unsubscribe(ViewModel.Reset);
        }

        private async void SelectionChangeHandler(ContentSelectionArgs args)
        {
            try
            {
                var content = args?.content?.LastOrDefault();
                if (content == null)
                {
                    ViewModel.Reset();
                    return;
                }
                _channel = args.channel;
                ViewModel.SetContent(content);
                await LoadComments(content);
                if (_channel != null)
                {
                    ViewModel.SetFlagConfigurations(await _channelService.GetFlagConfigurationsAsync(_channel));
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to load the comments - ERROR ", e);
            }
        }

        private async Task LoadComments(IContent content)
        {
            ViewModel.SetComments(await _contentService.GetCommentsAsync(content));
        }

        private async void OnCreate()
        {
            var content = ViewModel.Content;
            if (content == null || string.IsNullOrWhiteSpace(ViewModel.CommentBoxText))
            {
                return;
            }
            try
            {
                var comment = new Comment
                {
                    Content = content,
                    AvailUserId = ApplicationContext.LocalCredentials.AvailUserId,
                    Text = ViewModel.CommentBoxText.Trim()
                };
                await _contentService.AddCommentAsync(_channel, content, comment);
                ViewModel.CommentBoxText = string.Empty;
                await LoadComments(content);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add the comment - ERROR ", e);
            }
        }

        private async void OnDelete(CommentViewModel comment)
        {
            var content = ViewModel.Content;
            if (content == null || comment == null)
            {
                return;
            }
            try
            {
                await _contentService.RemoveCommentAsync(content, comment.Comment);
                await LoadComments(content);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to delete the comment - ERROR ", e);
            }
        }

        /// <summary>
        /// A flag that requires a comment carries the text typed for it.
        /// </summary>
        private async void OnCreateFlag(FlagViewModel flag)
        {
            var content = ViewModel.Content;
            if (content == null || flag == null)
            {
                return;
            }
            try
            {
                IComment comment = string.IsNullOrWhiteSpace(flag.CommentText) ? null : new Comment
                {
                    Content = content,
                    AvailUserId = ApplicationContext.LocalCredentials.AvailUserId,
                    Text = flag.CommentText.Trim()
                };
                await _contentService.AddFlagAsync(_channel, content, ToFlagConfiguration(flag), comment);
                await LoadComments(content);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add the flag - ERROR ", e);
            }
        }

        private async void OnCancelFlag(FlagViewModel flag)
        {
            var content = ViewModel.Content;
            if (content == null || flag == null)
            {
                return;
            }
            try
            {
                await _contentService.RemoveFlagAsync(_channel, content, ToFlagConfiguration(flag));
                await LoadComments(content);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to remove the flag - ERROR ", e);
            }
        }
    
        private static IFlagConfiguration ToFlagConfiguration(FlagViewModel flag)
        {
            return new FlagConfiguration
            {
                AccountId = ApplicationContext.LocalCredentials.AccountId.GetValueOrDefault(),
                Key = flag.Key,
                Value = flag.Value,
                Color = flag.Color,
                RequiresComment = flag.RequiresComment
            };
        }
    }
}
