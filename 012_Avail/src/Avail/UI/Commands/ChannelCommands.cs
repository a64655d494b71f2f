using System.Windows;
using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
	///Singletons for Commands used throughout the application
	public static class ChannelCommands
	{
		#region Commands

		///In channel Commands

		/// Scrolls the content browser to a given point defined by the
		///command parameter
		public static CompositeCommand ScrollCommand = new CompositeCommand();

		/// Event raised when a user clicks on a certain item, we have to proceed and prepare the
		/// data for the page to display the content view or and interactive view
		public static CompositeCommand OpenFullContentViewCommand = new CompositeCommand();

		/// Event raised when a user adds tags to a piece of content
		public static CompositeCommandCancellable AddTagsCommand =
			new CompositeCommandCancellable();

		/// Event raised when we flag an item. The viewmodel should handle this and set the icon as
		/// appropriate, also the UI
		public static CompositeCommandCancellable FlagSelectedCommand =
			new CompositeCommandCancellable();

		///Event raised when a user filters items in the content box
		public static CompositeCommandCancellable FilterSelectedCommand =
			new CompositeCommandCancellable();

		///Event raised when a 'pull' to refresh gesture is made, or similar
		public static CompositeCommandCancellable RefreshChannelCommand =
			new CompositeCommandCancellable();

		///Event raised when content is removed from the channel.
		public static CompositeCommandCancellable RemoveContentFromChannelCommand =
			new CompositeCommandCancellable();

		///New Channel Commands

		/// Event raised when the add new channel button is clicked.
		public static CompositeCommandCancellable CreateChannelCommand =
			new CompositeCommandCancellable();

		///The command handler for Clearing the TextSearch
		public static CompositeCommandCancellable ClearTextSearchCommand =
			new CompositeCommandCancellable();

		///Command handler for Unlocking the current channel
		public static CompositeCommandCancellable UnlockChannelCommand =
			new CompositeCommandCancellable();

		///Command for uploading content to the cloud
		public static CompositeCommand UploadContentToCloud = new CompositeCommand();

		///Command to VirtualizeThumbnails
		public static CompositeCommand VirtualizeThumbnailsCommand = new CompositeCommand();

		///Command to delete selected virtualized thumbnails
		public static CompositeCommand DeleteSelectedVirtualizedThumbnailsCommand =
			new CompositeCommand();

		///Command to delete any virtualized thumbnails
		public static CompositeCommand DeleteVirtualizedThumbnailsCommand = new CompositeCommand();

		///Command to HostInCloud
		public static CompositeCommand HostInCloudCommand = new CompositeCommand();

		///Command to PublishToMarketplace
		public static CompositeCommand PublishToMarketplaceCommand = new CompositeCommand();

		///Command to Publish
		public static CompositeCommand PublishCommand = new CompositeCommand();

		/// Event raised when a search action occurs
		public static CompositeCommand SearchCommand = new CompositeCommand();

		/// Event raised when to clear the search.
		public static CompositeCommand ClearSearchCommand = new CompositeCommand();

		/// Event raised when to add content.
		public static CompositeCommand AddContentCommand = new CompositeCommand();

		/// Event raised when to edit content.
		public static CompositeCommand EditContentCommand = new CompositeCommand();

		/// Event raised when to add or remove tags
		public static CompositeCommand AddRemoveTagsCommand = new CompositeCommand();

		/// Event raised when to add a flag
		public static CompositeCommand AddFlagCommand = new CompositeCommand();

		/// Event raised when to cancel
		public static CompositeCommand CancelCommand = new CompositeCommand();

		/// Event raised when the edit channel view should be shown.
		public static CompositeCommand ShowEditChannelCommand = new CompositeCommand();

		/// Event raised when the clear downloads button is clicked.
		public static CompositeCommand ClearDownloadsCommand = new CompositeCommand();

		/// Event raised when the selection moves in the content command is clicked.
		public static CompositeCommand ContentSelectionChangedCommand = new CompositeCommand();

		/// Event raised when a user wants to copy the channel to the clipboard
		/// presumably from the top bar menu widget
		public static CompositeCommand CopytoClipBoardCommand = new CompositeCommand();

		/// Event raised when a user wants to copy or move content
		public static CompositeCommand CopyOrMoveContentCommand = new CompositeCommand();

		/// Event raised when the delete channel button is clicked.
		public static CompositeCommand DeleteChannelCommand = new CompositeCommand();

		/// Event raised when a user double clicks an item within the content box.
		/// We need the ViewModel to deal with this as it contains additional
		/// functionality such as views and previews
		public static CompositeCommand DoubleClickCommand = new CompositeCommand();

		/// Event raised when a user double clicks the icon in the breadcrumb
		public static CompositeCommand DoubleClickPropertiesCommand = new CompositeCommand();

		///Event raised when download context menu option is clicked
		public static CompositeCommand DownloadCommand = new CompositeCommand();

		///Event raised when we wish to open the download history folder location
		public static CompositeCommand OpenDownloadFolderCommand = new CompositeCommand();

		/// Event raised when the drag command is executed.
		public static CompositeCommand DragCommand = new CompositeCommand();

		/// Event raised when the Icon Slider value changes.
		public static CompositeCommand IconSliderChangedCommand = new CompositeCommand();

		/// Event raised when the Icon Ratio Changed.
		public static CompositeCommand IconRatioChangedCommand = new CompositeCommand();

		/// Event raised when a Modify Channel button is clicked.
		public static CompositeCommand ModifyChannelCommand = new CompositeCommand();

		/// Event raised when a upload thumbnails button is clicked.
		public static CompositeCommand UploadThumbnailsCommand = new CompositeCommand();

		/// Event raised when а user requests to open containing folder
		public static CompositeCommand OpenBrowseFolderCommand = new CompositeCommand();

		///Event raised when we wish to open the location of content on disk or navigate to URL
		///depending on type of content selected
		public static CompositeCommand OpenLocationCommand = new CompositeCommand();

		/// Event raised when we pin a channel to the list. We also have a secondary event for
		/// right click context menu both raise the same event
		public static CompositeCommand PinChannelCommand = new CompositeCommand();

		/// Event raised when we wish to pin a channel via the menu. Or remove the channel pinning
		/// if it's already pinned
		public static CompositeCommand PinChannelMenuCommand = new CompositeCommand();

		/// Event raised when we select the Avail home button for Registration of Avail
		public static CompositeCommand RegisterAvailCommand = new CompositeCommand();

		/// Event raised when we want to remove a flag from a piece of content
		public static CompositeCommand RemoveFlagCommand = new CompositeCommand();

		/// Event raised when the save edit channel details button is clicked.
		public static CompositeCommand SaveEditChannelDetailsCommand = new CompositeCommand();

		/// Event raised when Select All Context menu Item is clicked
		public static CompositeCommand SelectAllCommand = new CompositeCommand();

		/// Event raised when we wish to upgrade Avail locally
		public static CompositeCommand UpgradeAvailCommand = new CompositeCommand();

		/// Event raised when the view mode changes
		public static CompositeCommand ViewModeChangedCommand = new CompositeCommand();

		/// Event raised when a user clicks on a website link
		public static CompositeCommand WebsiteNavigateCommand = new CompositeCommand();

		/// Event raised when a user clicks subscribe with a valid URL
		public static CompositeCommand SubscribeChannelCommand = new CompositeCommand();

		/// Event raised when a user wishes to change filter style
		public static CompositeCommand FilterWrapToggleCommand = new CompositeCommand();

		/// Event raised when we wish to set the current image as the selected channel icon
		public static CompositeCommand SetAsChannelImageCommand = new CompositeCommand();

		/// Event raised when a user wishes to change view to Cloud Content
		public static CompositeCommand ActivateCloudViewCommand = new CompositeCommand();

		/// Event raised when a user wishes to change view back to Local Local Content
		public static CompositeCommand ActivateLocalViewCommand = new CompositeCommand();

		/// Event raised when a user wishes to handle an Image failing to load
		public static CompositeCommand HandleImageFailedCommand = new CompositeCommand();

		/// Event raised when a user wishes to virtualize the selected thumbnail
		public static CompositeCommand VirtualizeSelectedThumbnailCommand = new CompositeCommand();

		/// Event raised when a user wishes to launch the tag editor widget
		public static CompositeCommand ViewTagEditorCommand = new CompositeCommand();

		///Events raised when a user wishes to change the cloud view back to data held within the cloud that is private
		public static CompositeCommand ActivateCloudLiveViewCommand = new CompositeCommand();

		///Event raised when the user clicks a blank space in the the item display area, while a
		/// selection is active. Clears the selected channel contents effectively deselecting them
		public static CompositeCommand DeselectContentCommand = new CompositeCommand();

		///Event raised when we check or un-check the channel filter checkbox. based purely on
		///channel contents or not
		public static CompositeCommand ChannelLensSelectedCommand = new CompositeCommand();

		///Event raised when we ask for a shareable link via the context menu, clipboard is always
		///updated with the last requested link
		public static CompositeCommand GetLinkCommand = new CompositeCommand();

		///Event raised when keycard is double clicked
		public static CompositeCommand DoubleClickKeyCardCommand = new CompositeCommand();

		///Event raised when key card is selected
		public static CompositeCommand KeyCardSelectCommand = new CompositeCommand();

		///Event raised when key card is deselected
		public static CompositeCommand KeyCardDeSelectCommand = new CompositeCommand();

		///Event raised when a breadcrumb is clicked
		public static CompositeCommand BreadCrumbClickCommand = new CompositeCommand();

		///Event used to clear the Breadcrumb
		public static CompositeCommand ClearBreadCrumbCommand = new CompositeCommand();

		/// Event raised when channel keycards should be hidden or shown
		public static CompositeCommand ToogleKeyCardVisibiltyCommand = new CompositeCommand();

		/// Event raised when we navigate back
		public static CompositeCommand NavigateBackCommand = new CompositeCommand();

		///Event raised when we should run audit utility
		public static CompositeCommand RunAuditUtilityCommand = new CompositeCommand();

		///Event raised when we wish to add content to the palette view
		public static CompositeCommand AddContentToPaletteCommand = new CompositeCommand();

		///Event raised when we close and open the side panel
		public static CompositeCommand ViewSidePanelCommand = new CompositeCommand();

		///Event raised when we want to navigate to the related content by ContentIndex
		public static CompositeCommand ShowRelatedContentCommand = new CompositeCommand();

		///Event raised when content is dropped as related content (an AddRelatedContentRequest)
		public static CompositeCommand AddRelatedContentCommand = new CompositeCommand();

		///Event raised when we want to create, rename, hide or delete related content categories
		public static CompositeCommand ManageRelatedContentCategoriesCommand = new CompositeCommand();
		#endregion Commands
	}
}
