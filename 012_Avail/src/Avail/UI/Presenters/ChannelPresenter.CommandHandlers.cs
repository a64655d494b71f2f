using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Avail.UI.Commands;
using Avail.UI.Interfaces;
using Avail.UI.Models;
using Avail.UI.UserSettings;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Core.Models.Cloud;
using Hydrogen.Net.Services;
using Microsoft.Extensions.DependencyInjection;
using static Hydrogen.Net.Core.Events.ContentEvents;
using Application = System.Windows.Application;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The channel view's command handlers that no other piece of ChannelPresenter holds.
    /// </summary>
    public partial class ChannelPresenter
    {
        #region Loading

        /// <summary>
        /// The channel view needs no service set-up beyond the constructor's.
        /// </summary>
        private void InitializeServices()
        {
        }

        /// <summary>
        /// Escape cancels a drag of content out of the view.
        /// </summary>
        private void DragSourceQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
                e.Handled = true;
            }
        }

        private void ResetPaging()
        {
            ViewModel.CurrentChannel.NumberOfPagesLoaded = 0;
            ViewModel.CurrentChannel.AllPagesLoaded = false;
            ViewModel.CurrentChannel.PagingState = "START";
        }

        /// <summary>
        /// Loads the channel's content again from the first page, keeping its search and filters.
        /// </summary>
        private async Task RefreshChannel(CancellationToken ct = default)
        {
            if (ViewModel.CurrentChannel == null)
            {
                return;
            }
            ResetPaging();
            ResetScrollPosition();
            ViewModel.CurrentChannel.CleanupContentList();
            await OnSelectChannelImpl(ct);
        }

        /// <summary>
        /// A new text search in the channel, from the first page.
        /// </summary>
        private async Task Search(CancellationToken ct, string terms)
        {
            ViewModel.SetSearch(terms);
            ViewModel.CurrentChannel.IsSearch = !string.IsNullOrEmpty(terms);
            ResetPaging();
            ResetScrollPosition();
            await Scroll(clear: true, sendAnalytics: true, ct: ct);
            ViewModel.ChannelLayout = Layout.Grid;
        }

        /// <summary>
        /// Shows a key card set and the content of the cards chosen so far; clear starts again
        /// from the top of the breadcrumb.
        /// </summary>
        private async Task LoadCardSet(KeyCardLayoutViewModel cardSet, bool clear, CancellationToken ct = default)
        {
            if (cardSet == null)
            {
                return;
            }
            if (clear)
            {
                ViewModel.ClearCrumbs();
            }
            ViewModel.CurrentCardSet = cardSet;
            ViewModel.SetKeyCards(cardSet.KeyCards);
            ViewModel.ChannelLayout = cardSet.Layout;
            ResetPaging();
            ResetScrollPosition();
            await Scroll(clear: true, filterKeyCards: true, ct: ct);
            SetNotBusy();
        }

        /// <summary>
        /// Takes the channel's details (name, counts, claims...) from the service again.
        /// </summary>
        private async Task InitializeChannel()
        {
            var channel = await ChannelService.GetChannelAsync(ViewModel.CurrentChannel.Id);
            if (channel != null)
            {
                ViewModel.UpdateChannelDetails(channel);
            }
        }

        /// <summary>
        /// Content previewed elsewhere becomes the selected item here when the channel lists it.
        /// </summary>
        private void PreviewSelectionHandler(ContentSelectionArgs args)
        {
            var content = args?.content?.LastOrDefault();
            var contentVM = content == null ? null : ViewModel.CurrentChannel?.ContentList.FirstOrDefault(x => x.Id == content.Id);
            if (contentVM != null)
            {
                ViewModel.CurrentChannel.CurrentSelectedContent = contentVM;
            }
        }

        /// <summary>
        /// The plug-in asked for the current selection again.
        /// </summary>
        private void ResendPluginMessageHandler()
        {
            var selected = ViewModel.CurrentChannel?.SelectedItems;
            if (selected != null && selected.Count > 0)
            {
                SendPluginMessage(selected);
            }
        }

        /// <summary>
        /// The full content items of the selected view models, as the service holds them now.
        /// </summary>
        private async Task<List<IContent>> BuildSelectedList(IList items, CancellationToken ct)
        {
            var result = new List<IContent>();
            foreach (var contentVM in ContentItems(items))
            {
                result.Add(await ContentService.GetAsync(contentVM.Id, ct) ?? contentVM.Content);
            }
            return result;
        }

        #endregion

        #region Cloud and local copy

        /// <summary>
        /// A channel published to the cloud is shown either as its cloud copy or its local copy;
        /// switching reloads the content of the copy now shown.
        /// </summary>
        private async Task OnActivateCloudView(CancellationToken ct)
        {
            if (ViewModel.CurrentChannel == null || ViewModel.CurrentChannel.IsInternalCloud)
            {
                return;
            }
            ViewModel.ToggleCurrentChannel();
            await SearchAsync(ct);
        }

        private async Task OnActivateLocalView(CancellationToken ct)
        {
            if (ViewModel.CurrentChannel == null || !ViewModel.CurrentChannel.IsInternalCloud)
            {
                return;
            }
            ViewModel.ToggleCurrentChannel();
            await SearchAsync(ct);
        }

        #endregion

        #region Selection

        private static List<ContentViewModel> ContentItems(IList items)
        {
            return items?.OfType<ContentViewModel>().ToList() ?? new List<ContentViewModel>();
        }

        /// <summary>
        /// The last selected item becomes the current one; the selection is announced to the side
        /// panels with the channel.
        /// </summary>
        private Task OnContentSelectionChange(CancellationToken ct, IList selected)
        {
            var items = ContentItems(selected);
            if (items.Count == 0)
            {
                return Task.CompletedTask;
            }
            ViewModel.CurrentChannel.CurrentSelectedContent = items.Last();
            EventAggregator.GetEvent<SelectionChange>().Publish(new ContentSelectionArgs(items.Select(x => x.Content).ToList(), ViewModel.CurrentChannel.Channel));
            return Task.CompletedTask;
        }

        private void OnDeselectContent(IList items)
        {
            ViewModel.CurrentChannel.CurrentSelectedContent = null;
            EventAggregator.GetEvent<DeselectionChange>().Publish();
        }

        #endregion

        #region Flags and tags

        /// <summary>
        /// The flag configuration of the channel that the flag view model shows.
        /// </summary>
        private IFlagConfiguration FlagConfiguration(FlagViewModel flag)
        {
            return ViewModel.CurrentChannel.FlagConfigurations?.FirstOrDefault(x => x.Key == flag.Key && x.Value == flag.Value);
        }

        private async void OnAddFlag(CancellationToken ct, FlagViewModel flag)
        {
            try
            {
                var configuration = FlagConfiguration(flag);
                if (configuration == null)
                {
                    return;
                }
                IComment comment = string.IsNullOrWhiteSpace(flag.CommentText) ? null : new Comment
                {
                    AvailUserId = ApplicationContext.LocalCredentials.AvailUserId,
                    Text = flag.CommentText.Trim()
                };
                foreach (var content in ViewModel.CurrentChannel.SelectedItems)
                {
                    await ContentService.AddFlagAsync(ViewModel.CurrentChannel.Channel, content.Content, configuration, comment, ct);
                    content.AddFlag(flag);
                }
                TrackContentActivity("Add Flag", "Content", flag.Key);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add the flag - ERROR ", e);
            }
        }

        private async Task OnRemoveFlag(CancellationToken ct, FlagViewModel flag)
        {
            var configuration = FlagConfiguration(flag);
            var content = ViewModel.CurrentChannel.CurrentSelectedContent;
            if (configuration == null || content == null)
            {
                return;
            }
            await ContentService.RemoveFlagAsync(ViewModel.CurrentChannel.Channel, content.Content, configuration, ct);
            content.RemoveFlag(flag);
            TrackContentActivity("Remove Flag", "Content", flag.Key);
        }

        /// <summary>
        /// Tags are edited in the tag editor side panel, for the given content.
        /// </summary>
        private Task OnAddRemoveTagsAsync(CancellationToken ct, IList selected)
        {
            var items = ContentItems(selected);
            if (items.Count > 0)
            {
                EventAggregator.GetEvent<SelectionChange>().Publish(new ContentSelectionArgs(items.Select(x => x.Content).ToList(), ViewModel.CurrentChannel.Channel));
            }
            SidePanelCommands.OpenPanelCommand.TryExecute(SidePanelMode.TagEditor);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The given tags (ParameterViewModel items) are added to the selected content.
        /// </summary>
        private async Task OnAddTags(CancellationToken ct, IList tags)
        {
            var parameters = tags?.OfType<ParameterViewModel>().ToList() ?? new List<ParameterViewModel>();
            await RemoveOrAddTagsAsync(ct, parameters, ViewModel.CurrentChannel.SelectedItems.Select(x => x.Content).ToList(), true);
        }

        /// <summary>
        /// Adds (add true) or removes the tags on each content item, then reloads their tags.
        /// </summary>
        private async Task RemoveOrAddTagsAsync(CancellationToken ct, List<ParameterViewModel> parameters, List<IContent> content, bool add)
        {
            if (parameters.Count == 0 || content.Count == 0)
            {
                return;
            }
            var channel = ViewModel.CurrentChannel.Channel;
            var tags = parameters.Select(p => (IParameter)new Parameter { Key = p.Key, Value = p.Value }).ToList();
            if (add)
            {
                await ContentService.AddParametersAsync(channel, content, tags, ct);
            }
            else
            {
                foreach (var item in content)
                {
                    await ContentService.RemoveParametersAsync(channel, item, tags, ct);
                }
            }
            foreach (var contentVM in ViewModel.CurrentChannel.ContentList.Where(x => content.Any(c => c.Id == x.Id)))
            {
                contentVM.SetParameters(await ParameterService.GetParametersAsync(channel, contentVM.Id, ct), ViewModel.CurrentChannel);
            }
            TrackContentActivity(add ? "Add Tags" : "Remove Tags", "Tag Editor", null, parameters.Count);
        }

        private Task OnFilterSelected(CancellationToken ct, ParameterViewModel parameter)
        {
            UserSettingsHelper.SaveSelectedFilters(ViewModel.CurrentChannel.Id, ViewModel.CurrentChannel.Filters.SelectedParameters.Select(p => p.Parameter).ToArray());
            return SearchAsync(ct, resetTextSearch: false, resetTags: false);
        }

        private void OnFilterWrapToggle()
        {
            var state = UserSettingsHelper.GetState(ViewModel.CurrentChannel.Id);
            UserSettingsHelper.SaveFilterWrapState(ViewModel.CurrentChannel.Id, !(state?.WrapFilters ?? false));
        }

        /// <summary>
        /// Forgets the channel's saved search text and tag filters (as asked) and starts paging
        /// from the first page.
        /// </summary>
        private void ClearPersistedSearch(bool resetTextSearch, bool resetTags)
        {
            var channel = ViewModel.CurrentChannel;
            if (channel == null)
            {
                return;
            }
            if (resetTextSearch)
            {
                channel.SearchValue = string.Empty;
                UserSettingsHelper.SaveSearchTerms(channel.Id, string.Empty);
            }
            if (resetTags)
            {
                ViewModel.ClearCrumbs();
                UserSettingsHelper.SaveSelectedFilters(channel.Id, new IParameter[0]);
            }
            channel.NumberOfPagesLoaded = 0;
            channel.AllPagesLoaded = false;
            channel.PagingState = "START";
        }

        #endregion

        #region Key cards

        /// <summary>
        /// The selected cards of the banner narrow the content to their tags.
        /// </summary>
        private Task OnKeyCardBannerSelect(CancellationToken ct, List<KeyCardViewModel> cards)
        {
            (cards ?? new List<KeyCardViewModel>()).ForEach(card => card.IsSelected = true);
            return SearchAsync(ct, resetTextSearch: false, resetTags: false);
        }

        private Task OnKeyCardBannerDeSelect(CancellationToken ct, List<KeyCardViewModel> cards)
        {
            (cards ?? new List<KeyCardViewModel>()).ForEach(card => card.IsSelected = false);
            return SearchAsync(ct, resetTextSearch: false, resetTags: false);
        }

        /// <summary>
        /// Opening a key card goes one level down: the card joins the breadcrumb.
        /// </summary>
        private Task OnKeyCardSelection(CancellationToken ct, KeyCardViewModel card)
        {
            ViewModel.AddKeyCardLayoutToBreadcrumb(card);
            return SearchAsync(ct, resetTextSearch: false, resetTags: false);
        }

        private Task OnBreadCrumbClick(CancellationToken ct, KeyCardViewModel card)
        {
            ViewModel.RemoveBreadCrumbsAfter(card);
            return SearchAsync(ct, resetTextSearch: false, resetTags: false);
        }

        private Task OnClearBreadcrumb(CancellationToken ct)
        {
            ViewModel.ClearCrumbs();
            return SearchAsync(ct, resetTextSearch: false, resetTags: true);
        }

        private void OnToggleKeyCardOnOff()
        {
            ViewModel.AreKeyCardsOn = !ViewModel.AreKeyCardsOn;
        }

        /// <summary>
        /// Only the cards whose tag occurs in the loaded content stay visible.
        /// </summary>
        private void FilterKeyCards(PageInformation page)
        {
            var tags = page?.TagValues ?? new List<IParameter>();
            foreach (var card in ViewModel.KeyCards)
            {
                card.IsVisible = tags.Any(t => t.Key == card.TagKey && (string.IsNullOrEmpty(card.TagValue) || t.Value == card.TagValue));
            }
        }

        #endregion

        #region Copy, move, remove

        /// <summary>
        /// Asks where content goes (a palette, or a channel for the audit's move); null when the dialog
        /// was cancelled.
        /// Remembers whether the user chose to move rather than copy.
        /// </summary>
        private AddContentToItemViewModel GetAddToDestination(AddToType type, bool canMoveContent)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var presenter = scope.ServiceProvider.GetRequiredService<AddContentToPresenter>();
            _ = presenter.LoadAsync(type, ViewModel.CurrentChannel.Channel, canMoveContent);
            var destination = presenter.GetDestination(Application.Current.MainWindow);
            _moveSelected = destination != null && presenter.ViewModel.IsMove;
            return destination;
        }

        private async Task OnCopyOrMoveContentAsync(CancellationToken ct, IList selected)
        {
            var content = ContentItems(selected).Select(x => x.Content).ToList();
            if (content.Count == 0)
            {
                return;
            }
            // The add-to-library dialog lists the channels the user may write to and can create one.
            using var scope = _serviceScopeFactory.CreateScope();
            var presenter = scope.ServiceProvider.GetRequiredService<AddToLibraryPresenter>();
            presenter.ViewModel.CurrentChannel = ViewModel.CurrentChannel;
            if (presenter.ShowDialog(Application.Current.MainWindow) == true && presenter.ViewModel.DestinationChannel != null)
            {
                _moveSelected = presenter.ViewModel.MoveContentSelected;
                await CopyOrMoveContentAsync(ct, presenter.ViewModel.DestinationChannel.Channel, content);
            }
        }

        /// <summary>
        /// Copies the content to the destination; a move also removes it from this channel.
        /// </summary>
        private async Task CopyOrMoveContentAsync(CancellationToken ct, IChannel destination, List<IContent> content)
        {
            var source = ViewModel.CurrentChannel.Channel;
            await ChannelService.CopyContentAsync(source, destination, content, ct);
            if (_moveSelected)
            {
                await ChannelService.RemoveContentFromChannelAsync(source, content.ToArray(), ct);
                RemoveFromList(content);
            }
            EventAggregator.GetEvent<Hydrogen.Net.Core.Events.ChannelEvents.HasChanges>().Publish(destination);
            TrackContentActivity(_moveSelected ? "Move Content" : "Copy Content", "Content", destination.Name, content.Count);
        }

        private async Task OnAddContentToPaletteAsync(CancellationToken ct, IList selected)
        {
            var content = ContentItems(selected).Select(x => x.Content).ToList();
            if (content.Count == 0)
            {
                return;
            }
            var destination = GetAddToDestination(AddToType.Palette, false);
            if (destination?.Palette != null)
            {
                await PaletteService.AddContentAsync(destination.Palette, content, ct);
                TrackPaletteActivity("Add Content", "Palette", destination.Palette.Name, content.Count, destination.Palette);
            }
        }

        private async Task OnRemoveContentFromChannel(CancellationToken ct, IList selected)
        {
            var content = ContentItems(selected).Select(x => x.Content).ToList();
            if (content.Count == 0)
            {
                return;
            }
            var alert = new DeleteContentAlert(ViewModel.CurrentChannel.Channel)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            if (alert.ShowDialog() != true)
            {
                return;
            }
            await ChannelService.RemoveContentFromChannelAsync(ViewModel.CurrentChannel.Channel, content.ToArray(), ct);
            RemoveFromList(content);
            TrackContentActivity("Remove Content", "Content", null, content.Count);
        }

        private void RemoveFromList(List<IContent> content)
        {
            foreach (var contentVM in ViewModel.CurrentChannel.ContentList.Where(x => content.Any(c => c.Id == x.Id)).ToList())
            {
                ViewModel.CurrentChannel.ContentList.Remove(contentVM);
            }
        }

        #endregion

        #region Channel

        private void OnDeleteChannel(CancellationToken ct)
        {
            var channel = ViewModel.CurrentChannel?.Channel;
            if (channel == null)
            {
                return;
            }
            var alert = new DeleteChannelAlert(channel.Name)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            if (alert.ShowDialog() != true)
            {
                return;
            }
            _ = DeleteChannel(channel, ct);
        }

        private async Task DeleteChannel(IChannel channel, CancellationToken ct)
        {
            try
            {
                if (await ChannelService.DeleteChannelAsync(channel, ct))
                {
                    TrackChannelActivity("Delete Channel", "Channel", channel.Name, 1, channel);
                    MainChannelsCommand.HomeCommand.TryExecute(null);
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to delete the channel - ERROR ", e);
            }
        }

        /// <summary>
        /// Saves the channel's name, description and download folder as edited.
        /// </summary>
        private async Task OnModifyChannel(CancellationToken ct, ChannelViewModel channelVM)
        {
            if (await ChannelService.UpdateAsync(channelVM.Channel, channelVM.Name, channelVM.Description, channelVM.DownloadLocation, ct))
            {
                ViewModel.UpdateChannelDetails(channelVM.Channel);
                EventAggregator.GetEvent<Hydrogen.Net.Core.Events.ChannelEvents.HasChanges>().Publish(channelVM.Channel);
            }
        }

        /// <summary>
        /// Takes the changes announced for the channel: the message is dismissed and the content
        /// is loaded again.
        /// </summary>
        private async Task OnRefreshChannel(CancellationToken ct, ChannelViewModel channelVM)
        {
            ViewModel.CurrentChannel.HasPendingChanges = false;
            ViewModel.MessageObject = null;
            ViewModel.IsRefresh = true;
            try
            {
                await SearchAsync(ct, resetTextSearch: false, resetTags: false);
            }
            finally
            {
                ViewModel.IsRefresh = false;
            }
        }

        private void OnShowEditChannel()
        {
            SidePanelCommands.OpenPanelCommand.TryExecute(SidePanelMode.Details);
            DetailsCommands.SelectionChangeCommand.TryExecute(ViewModel.CurrentChannel);
        }

        private void OnNavigateBack()
        {
            MainChannelsCommand.HomeCommand.TryExecute(null);
        }

        private void OnIconRatioChange()
        {
            UserSettingsHelper.SaveIconRatio(ViewModel.CurrentChannel.Id, ViewModel.CurrentChannel.IconRatio);
        }

        private void OnViewModeChange()
        {
            UserSettingsHelper.SaveViewMode(ViewModel.CurrentChannel.Id, ViewModel.CurrentChannel.ViewMode);
        }

        private void OnCancel()
        {
            ViewModel.CancelAddContent = true;
        }

        #endregion

        #region Content

        /// <summary>
        /// A double-click hands the content to the CAD plug-in, like a send.
        /// </summary>
        private void OnDoubleClick(ContentViewModel content)
        {
            if (content != null)
            {
                SendPluginMessage(new[] { content });
            }
        }

        private void OnDrag(IList items)
        {
            var content = ContentItems(items);
            if (content.Count > 0)
            {
                SendPluginMessage(content, true);
            }
        }

        /// <summary>
        /// Downloads the content into the channel's download folder as the channel shows it (the
        /// Downloads folder when none is set); the download service announces start and end.
        /// </summary>
        private async Task OnDownload(CancellationToken ct, ContentViewModel content)
        {
            ViewModel.CurrentChannel.Channel.DownloadLocation = ViewModel.CurrentChannel.DownloadLocation;
            var result = await DownloadService.DownloadContent(new DownloadContentRequest(content.Content, ViewModel.CurrentChannel.Channel, content.Id.ToString()), ct);
            if (result != null && !result.IsSuccess)
            {
                LOG.Warn("Download failed: " + result.Error);
            }
            TrackContentActivity("Download", "Content", content.Title, 1, content.Content);
        }

        private void OnEditContent(ContentViewModel content)
        {
            ViewModel.CurrentChannel.CurrentSelectedContent = content;
            EventAggregator.GetEvent<SelectionChange>().Publish(new ContentSelectionArgs(new List<IContent> { content.Content }, ViewModel.CurrentChannel.Channel));
            SidePanelCommands.OpenPanelCommand.TryExecute(SidePanelMode.TagEditor);
        }

        private void OnHandleImageFailed(ImageFailedEventArgs e)
        {
            LOG.Warn("The " + e?.PreviewType + " preview image failed to load", e?.ExceptionArgs?.ErrorException);
        }

        private void OnOpenDownloadFolderClicked(string folder)
        {
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true });
            }
        }

        private void OnOpenLocation(ContentViewModel content)
        {
            if (content != null && !content.OpenLocation())
            {
                LOG.Warn("Could not open the location of " + content.Title);
            }
        }

        /// <summary>
        /// Puts a link to the content in the channel on the clipboard.
        /// </summary>
        private async void OnGetLink(ContentViewModel content)
        {
            if (await CopyLinkAsync(LinkService, ViewModel.CurrentChannel.Id, content?.Id.ToString()))
            {
                TrackContentActivity("Get Link", "Content", content?.Title, 1, content?.Content);
            }
        }

        /// <summary>
        /// Puts a link to the channel, or to the content in it, on the clipboard; false when the
        /// link could not be created.
        /// </summary>
        internal static async Task<bool> CopyLinkAsync(ILinkService linkService, Guid channelId, string contentId = null)
        {
            try
            {
                Clipboard.SetText(await linkService.CreateLinkAsync(new Link { ChannelId = channelId.ToString(), ContentId = contentId }));
                return true;
            }
            catch (Exception e)
            {
                LOG.Error("Failed to create the link - ERROR ", e);
                return false;
            }
        }

        private Task OnOpenContentFullView(CancellationToken ct, ContentViewModel content)
        {
            content.IsOpenInFullView = true;
            ViewModel.CurrentChannel.CurrentSelectedContent = content;
            EventAggregator.GetEvent<PreviewSelection>().Publish(new ContentSelectionArgs(new List<IContent> { content.Content }, ViewModel.CurrentChannel.Channel));
            SidePanelCommands.OpenPanelCommand.TryExecute(SidePanelMode.ExpandedPreview);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Uploads the content's local file as the channel's preview image.
        /// </summary>
        private async void OnSetAsChannelImage(ContentViewModel content)
        {
            try
            {
                var channel = ViewModel.CurrentChannel.Channel;
                var job = new UploadChannelPreviewImageJob
                {
                    JobId = Guid.NewGuid(),
                    JobStatusId = Guid.NewGuid(),
                    AccountId = ApplicationContext.LocalCredentials.AccountId.GetValueOrDefault(),
                    ChannelId = channel.Id,
                    PreviewImageLocation = content.FirstAccessibleLocation?.Value,
                    FullPath = content.FirstAccessibleLocation?.Value,
                    CloudService = _serviceScopeFactory.CreateScope().ServiceProvider.GetRequiredService<ICloudService>()
                };
                await job.CloudService.PerformChannelPreviewImageJobUpload(job);
                EventAggregator.GetEvent<Hydrogen.Net.Core.Events.ChannelEvents.HasChanges>().Publish(channel);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to set the channel image - ERROR ", e);
            }
        }

        private void OnShowRelatedContent(ContentViewModel content)
        {
            EventAggregator.GetEvent<SelectionChange>().Publish(new ContentSelectionArgs(new List<IContent> { content.Content }, ViewModel.CurrentChannel.Channel));
            SidePanelCommands.OpenPanelCommand.TryExecute(SidePanelMode.RelatedContent);
        }

        #endregion

        #region Side panel, account, web

        private void OnViewSidePanel(SidePanelMode mode)
        {
            SidePanelCommands.OpenPanelCommand.TryExecute(mode);
        }

        private void OnViewTagEditor()
        {
            SidePanelCommands.OpenPanelCommand.TryExecute(SidePanelMode.TagEditor);
        }

        /// <summary>
        /// An anonymous user registers through the sign-in.
        /// </summary>
        private void OnRegisterUser()
        {
            MainWindowCommands.LoginCommand.TryExecute(null);
        }

        private void OnUpgrade()
        {
            OpenWebPage(ViewModel.CurrentChannel?.PurchaseUrl);
        }

        private void OnWebsiteNavigate()
        {
            OpenWebPage(ViewModel.CurrentChannel?.InfoUrl);
        }

        private static void OpenWebPage(string url)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// Shows why an action is not allowed (upgrade, sign in...); true when it is allowed.
        /// </summary>
        private bool ShowAlert(IAuthorizationResult authResult)
        {
            if (!authResult.Result && authResult.AlertType != AlertTypes.None)
            {
                new UpgradeAvailAlert(ErrorCodeMapService, authResult)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.ShowDialog();
            }
            return authResult.Result;
        }

        #endregion

        /// <summary>
        /// A download of one content item of the channel; the request id is the content id.
        /// </summary>
        private class DownloadContentRequest : IDownloadContentRequest
        {
            public DownloadContentRequest(IContent content, IChannel targetChannel, string requestId)
            {
                Content = content;
                TargetChannel = targetChannel;
                RequestId = requestId;
            }

            public IContent Content { get; }

            public IChannel TargetChannel { get; }

            public object State => null;

            public string RequestId { get; }
        }
    }
}
