/*
 * Creates one command object per channel action, keeps each in a presenter field and hands that
 * same instance to the matching static ChannelCommands entry through Register, so the On… handlers
 * of this partial class are reached through those shared commands. Only RegisterCommands appears
 * here; it overrides the base presenter's method and takes no input. Each command is built and
 * assigned to its field inside the Register argument, so the field already holds the instance when
 * Register runs. Several commands share one predicate method, so changing such a method changes
 * all of them at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Avail.UI.Interfaces;
using Avail.UI.Views;
using Avail.UI.ViewModels;
using Avail.UI.Commands;
using Microsoft.Win32;
using Hydrogen.Net.Core;
using static Hydrogen.Net.Core.Events.ContentEvents;
using Avail.Plugin;
using Avail.Stream.NTFS;


namespace Avail.UI.Presenters
{
	public partial class ChannelPresenter : PresenterBase<ChannelView, ChannelSelectedViewModel>,
		IStatusMessageProvider, IStatusProvider
	{
		#region Methods

		/// <summary>
		///		Registers this presenter's handlers with the channel commands.
		/// </summary>
		public override void RegisterCommands()
		{
			// Every statement follows the same shape: build the command from an On… handler, store
			// it in its field, then register that instance. Calling this method again would build
			// new instances and overwrite every field.
			ChannelCommands.ActivateCloudViewCommand.Register(
				_activateCloudViewCommand = new CancellableCommandEx<CancellationToken>(OnActivateCloudView));

			ChannelCommands.ActivateLocalViewCommand.Register(
				_activateLocalViewCommand = new CancellableCommandEx<CancellationToken>(OnActivateLocalView));

			ChannelCommands.AddFlagCommand.Register(
				_addFlagCommand = new CancellableCommandGeneric<FlagViewModel>(OnAddFlag));

			// CancellableCommandEx takes CancellationToken as its first type argument. A second
			// type argument, here IList, is the type the handler works on, so a multi-item
			// selection arrives as an untyped list. Where a second delegate follows, as
			// CanAddRemoveTags does here, it is passed alongside the handler.
			ChannelCommands.AddRemoveTagsCommand.Register(
				_addRemoveTagsCommand = new CancellableCommandEx<CancellationToken, IList>(OnAddRemoveTagsAsync, CanAddRemoveTags));

			ChannelCommands.AddTagsCommand.Register(
				_addTagsCommand = new CancellableCommandEx<CancellationToken, IList>(OnAddTags, CanAddTags));

			ChannelCommands.ContentSelectionChangedCommand.Register(
				_contentSelectionChangedCommand = new CancellableCommandEx<CancellationToken, IList>(OnContentSelectionChange, CanContentSelectionChange));

			ChannelCommands.CopyOrMoveContentCommand.Register(
				_copyOrMoveContentCommand = new CancellableCommandEx<CancellationToken, IList>(OnCopyOrMoveContentAsync));

			// DeleteChannelCommand is the only one built as a plain CancellableCommand, with no
			// type arguments.
			ChannelCommands.DeleteChannelCommand.Register(
				_deleteChannelCommand = new CancellableCommand(OnDeleteChannel, CanDeleteChannel));

			ChannelCommands.DownloadCommand.Register(
				_downloadCommand = new CancellableCommandEx<CancellationToken, ContentViewModel>(OnDownload));

			ChannelCommands.FilterSelectedCommand.Register(
				_filterSelectedCommand = new CancellableCommandEx<CancellationToken, ParameterViewModel>(OnFilterSelected, CanFilterSelect));

			ChannelCommands.ModifyChannelCommand.Register(
				_modifyChannelCommand = new CancellableCommandEx<CancellationToken, ChannelViewModel>(OnModifyChannel, CanModifyChannel));

			ChannelCommands.RefreshChannelCommand.Register(
				_refreshChannelCommand = new CancellableCommandEx<CancellationToken, ChannelViewModel>(OnRefreshChannel, CanRefreshChannel));

			ChannelCommands.RemoveContentFromChannelCommand.Register(
				_removeContentFromChannelCommand = new CancellableCommandEx<CancellationToken, IList>(OnRemoveContentFromChannel, CanRemoveContentFromChannel));

			ChannelCommands.RemoveFlagCommand.Register(
				_removeFlagCommand = new CancellableCommandEx<CancellationToken, FlagViewModel>(OnRemoveFlag, CanRemoveFlag));

			// ScrollCommand is built as a RelayCommand rather than one of the cancellable types,
			// paired with CanScroll.
			ChannelCommands.ScrollCommand.Register(
				_scrollCommand = new RelayCommand(OnScroll, CanScroll));

			ChannelCommands.SearchCommand.Register(
				_searchCommand = new CancellableCommandEx<CancellationToken, String>(OnSearch));

			ChannelCommands.UnlockChannelCommand.Register(
				_unlockChannelCommand = new CancellableCommandEx<CancellationToken, ChannelViewModel>(OnUnlockChannelAsync));

			// Both key-card banner commands declare List<KeyCardViewModel>, not IList, as their
			// parameter type, unlike the content-selection commands above.
			ChannelCommands.KeyCardSelectCommand.Register(
				 _keyCardSelectCommand = new CancellableCommandEx<CancellationToken, List<KeyCardViewModel>>(OnKeyCardBannerSelect));

			ChannelCommands.KeyCardDeSelectCommand.Register(
				 _keyCardDeSelectCommand = new CancellableCommandEx<CancellationToken, List<KeyCardViewModel>>(OnKeyCardBannerDeSelect, CanFilterSelect));

			// The double-click and breadcrumb key-card commands take a single KeyCardViewModel
			// instead of a list.
			ChannelCommands.DoubleClickKeyCardCommand.Register(
				 _doubleClickKeyCardCommand = new CancellableCommandEx<CancellationToken, KeyCardViewModel>(OnKeyCardSelection));

			ChannelCommands.BreadCrumbClickCommand.Register(
				 _breadCrumbClickCommand = new CancellableCommandEx<CancellationToken, KeyCardViewModel>(OnBreadCrumbClick));

			ChannelCommands.ClearBreadCrumbCommand.Register(
				 _clearBreadCrumbCommand = new CancellableCommandEx<CancellationToken>(OnClearBreadcrumb));

			ChannelCommands.AddContentToPaletteCommand.Register(
				 _addContentToPaletteCommand = new CancellableCommandEx<CancellationToken, IList>(OnAddContentToPaletteAsync));

			ChannelCommands.RunAuditUtilityCommand.Register(
				 _runAuditUtilityCommand = new CancellableCommandEx<CancellationToken>(OnRunAuditUtilityAsync));

			// AddContentCommand is typed on the WPF DragEventArgs itself, so OnAddContent and
			// CanAddContent work on the raw drop event.
			ChannelCommands.AddContentCommand.Register(
				 _addContentCommand = new CommandBase<DragEventArgs>(OnAddContent, CanAddContent));

			ChannelCommands.EditContentCommand.Register(
				 _editContentCommand = new CommandBase<ContentViewModel>(OnEditContent, CanEditContent));

			ChannelCommands.CancelCommand.Register(
				 _cancelCommand = new RelayCommand(OnCancel, CanCancel));

			ChannelCommands.ClearSearchCommand.Register(
				 _clearSearchCommand = new CancellableCommandEx<CancellationToken>(OnClearSearch));

			ChannelCommands.DeleteSelectedVirtualizedThumbnailsCommand.Register(
				_deleteSelectedVirtualizedThumbnailsCommand = new CancellableCommandEx<CancellationToken, IList>(OnDeleteSelectedVirutalizedThumbnails));

			ChannelCommands.DeleteVirtualizedThumbnailsCommand.Register(
				_deleteVirtualizedThumbnailsCommand = new RelayCommand(OnDeleteVirtualizedThumbnails));

			// DeselectContentCommand and DragCommand below use the generic RelayCommand<IList>
			// with a predicate, whereas DeleteVirtualizedThumbnailsCommand just above is a
			// parameterless RelayCommand.
			ChannelCommands.DeselectContentCommand.Register(
				_deselectContentCommand = new RelayCommand<IList>(OnDeselectContent, CanDeselectContent));

			ChannelCommands.DoubleClickCommand.Register(
				 _doubleClickCommand = new CommandBase<ContentViewModel>(OnDoubleClick, CanDoubleClick));

			ChannelCommands.DragCommand.Register(
				 _dragCommand = new RelayCommand<IList>(OnDrag, CanDrag));

			ChannelCommands.FilterWrapToggleCommand.Register(
				 _filterWrapToggleCommand = new RelayCommand(OnFilterWrapToggle));

			// HandleImageFailedCommand is typed on ImageFailedEventArgs, so its handler receives
			// the failed image event directly.
			ChannelCommands.HandleImageFailedCommand.Register(
				 _handleImageFailedCommand = new CommandBase<ImageFailedEventArgs>(OnHandleImageFailed));

			ChannelCommands.HostInCloudCommand.Register(
				 _hostInCloudCommand = new RelayCommand(OnHostInCloud));

			// The field is named _sliderChangedCommand, not after IconSliderChangedCommand.
			// IsChannelViewModelValid is also passed for ViewModeChangedCommand and
			// ToogleKeyCardVisibiltyCommand, so an edit to it touches all three.
			ChannelCommands.IconSliderChangedCommand.Register(
				 _sliderChangedCommand = new RelayCommand(OnIconRatioChange, IsChannelViewModelValid));

			ChannelCommands.OpenDownloadFolderCommand.Register(
				 _openDownloadFolderCommand = new CommandBase<String>(OnOpenDownloadFolderClicked));

			ChannelCommands.OpenLocationCommand.Register(
				 _openLocationCommand = new CommandBase<ContentViewModel>(OnOpenLocation));

			// PublishCommand and PublishToMarketplaceCommand both pass CanPublishCloudChannel as
			// their second delegate, so that one method serves both commands.
			ChannelCommands.PublishCommand.Register(
				 _publishCommand = new RelayCommand(OnPublishChannel, CanPublishCloudChannel));

			ChannelCommands.PublishToMarketplaceCommand.Register(
				 _publishToMarketplaceCommand = new RelayCommand(OnPublishToMarketplace, CanPublishCloudChannel));

			// RegisterAvailCommand is stored in _registerUserCommand, and UpgradeAvailCommand
			// below in _upgradeCommand, so searching by command name won't find these fields.
			ChannelCommands.RegisterAvailCommand.Register(
				 _registerUserCommand = new RelayCommand(OnRegisterUser, CanRegisterUser));
			
			ChannelCommands.SetAsChannelImageCommand.Register(
				 _setAsChannelImageCommand = new CommandBase<ContentViewModel>(OnSetAsChannelImage));

			ChannelCommands.ShowEditChannelCommand.Register(
				 _showEditChannelCommand = new RelayCommand(OnShowEditChannel, CanShowEditChannel));

			ChannelCommands.SubscribeChannelCommand.Register(
				 _subscribeChannelCommand = new CommandBase<ChannelViewModel>(OnSubscribeChannel));

			ChannelCommands.UpgradeAvailCommand.Register(
				 _upgradeCommand = new RelayCommand(OnUpgrade));

			ChannelCommands.ViewTagEditorCommand.Register(
				 _viewTagEditorCommand = new RelayCommand(OnViewTagEditor));

			// ViewSidePanelCommand is typed on SidePanelMode, so callers pass a mode value rather
			// than a view model.
			ChannelCommands.ViewSidePanelCommand.Register(
				 _viewSidePanelCommand = new RelayCommand<SidePanelMode>(OnViewSidePanel));

			ChannelCommands.ViewModeChangedCommand.Register(
				 _viewModeChangedCommand = new RelayCommand(OnViewModeChange, IsChannelViewModelValid));

			ChannelCommands.VirtualizeSelectedThumbnailCommand.Register(
				 _virtualizeSelectedThumbnailCommand = new CancellableCommandEx<CancellationToken, IList>(OnVirtualizeSelectedThumbnails));

			ChannelCommands.VirtualizeThumbnailsCommand.Register(
				 _virtualizeThumbnailsCommand = new RelayCommand(OnVirtualizeThumbnails));

			ChannelCommands.WebsiteNavigateCommand.Register(
				 _websiteNavigateCommand = new RelayCommand(OnWebsiteNavigate));

			// The static entry here is UploadContentToCloud, without the Command suffix the others
			// carry; its CommandBase<IList> takes the selected items.
			ChannelCommands.UploadContentToCloud.Register(
				 _uploadContentToCloudCommand = new CommandBase<IList>(OnUploadContentToCloud));

			ChannelCommands.ToogleKeyCardVisibiltyCommand.Register(
				 _toogleKeyCardVisibiltyCommand = new RelayCommand(OnToggleKeyCardOnOff, IsChannelViewModelValid));

			ChannelCommands.GetLinkCommand.Register(
				 _getLinkCommand = new CommandBase<ContentViewModel>(OnGetLink));

			ChannelCommands.NavigateBackCommand.Register(
				 _navigateBackCommand = new RelayCommand(OnNavigateBack, CanNavigate));

			// Unlike DownloadCommand, this other cancellable command typed on ContentViewModel
			// also passes a predicate, CanOpenContent.
			ChannelCommands.OpenFullContentViewCommand.Register(
				 _openFullContentViewCommand = new CancellableCommandEx<CancellationToken, ContentViewModel>(OnOpenContentFullView, CanOpenContent));

			// ShowRelatedContentCommand uses CommandBase<ContentViewModel> with only a handler,
			// like GetLinkCommand and OpenLocationCommand.
			ChannelCommands.ShowRelatedContentCommand.Register(
				 _showRelatedContentCommand = new CommandBase<ContentViewModel>(OnShowRelatedContent));
		}

		#endregion

	}
}
