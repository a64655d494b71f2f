/*
 * Wraps one channel record for data binding: InvalidateViewModel copies the channel's fields into
 * notifying properties, and the Visibility properties turn the channel's claims and publish state
 * into show or hide values. Content arrives in batches through PopulateContentList, which builds
 * ContentViewModel items, skips ids already recorded in _contentIds and adds the rest as one
 * range; removal and cleanup keep that id set in step with the list. Tag filters need SetFlags,
 * then SetParameters, then ApplyFilters, because flag parameters are built from the stored flag
 * configurations and ApplyFilters pushes both lists once. Thumbnails load lazily through the
 * channel's thumbnail provider, or on demand through the static GetImage event. Equality and
 * hashing use Id alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Avail.UI.Commands;
using Avail.UI.Helpers;
using Avail.UI.Lenses;
using Avail.UI.UserSettings;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Collections;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models.Channels;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using IChannel = AVAIL.Infrastructure.Interfaces.IChannel;
using ParameterTemplate = Hydrogen.Net.Core.Models.ParameterTemplate;
using Uri = System.Uri;
using TaskFactory = Avail.UI.Helpers.TaskFactory;

namespace Avail.UI.ViewModels
{
    public class ChannelViewModel : ListableViewModelBase
    {
        /// <summary>
        /// Paging progress for loading content; Initialize resets the page count to 0 and the state
        /// marker to "START".
        /// </summary>
        private int _numPagesLoaded;
        private string _pagingState;
        private bool _disposed;
        private bool _isPublished;
        private bool _isInternalCloud;
        private int _contentCount;
        private int _publishChangesCount;
        private int _selectionCount;
        private bool _isLargeIconRatio;
        /// <summary>
        /// Items shown for this channel; _contentIds mirrors their ids so PopulateContentList can
        /// skip content that is already present.
        /// </summary>
        private RangeObservableCollection<ContentViewModel> _contentList;
        private ObservableCollection<FlagViewModel> _flags;
        private LensModel _selectedLens;
        private IChannel _channel;
        private PublishViewMode _publishViewMode;
        private SidePanelMode _sidePanelMode;
        private ContentViewModel _currentSelectedContent;
        private ShareUsersViewModel _shareUsers;
        private ParameterTemplate _parameterTemplate;
        private BitmapImage _previewImage;
        private bool _isSearch;
        private bool _isSelectAll;
        private bool _isGlobal;
        private bool _isAuthorized;
        private bool _isRecent;
        private bool _isFavorite;
        private bool _isSubscribed;
        private Guid _id;
        private DateTime _dateCreated;
        private DateTime _dateModified;
        private bool _isAuthor;
        private bool _isSyncing;
        private bool _isUploading;
        private bool _allPagesLoaded;
        private double _price;
        private bool _isWorking;
        private bool _hasPendingChanges;
        private bool _ignorePendingChanges;
        private string _image;
        private string _previewImageUri;
        /// <summary>
        /// Guards ApplyFilters so the parameter lists reach the filter models once; SetParameters
        /// clears it so a new parameter set is pushed again.
        /// </summary>
        private bool _hasAppliedFilters;
        private ChannelTypeEnum _channelType;
        private ChannelUIState _uiState;
        private ICommand _scrollToTopCommand;

        /// <summary>
        /// Carries a request through the GetImage event: handlers read Channel and Token and store
        /// the loaded image in Bitmap, which OnGetImage then returns.
        /// </summary>
        public class ImageLoadEventArgs
        {
            public object Bitmap { get; set; }
            public IChannel Channel { get; set; }
            public CancellationToken Token { get; set; }
        }

        public FilterByViewModel ContentFilters { get; set; } = new FilterByViewModel();
        
        public string GroupName
        {
            get => _groupName;
            set => Set(ref this._groupName, value);
        }

        public delegate void OnImageLoadHandler(object sender, ImageLoadEventArgs args);

        /// <summary>
        /// Static, so handlers attached here serve every ChannelViewModel, and OnGetImage passes
        /// the requesting instance as sender.
        /// </summary>
        public static event OnImageLoadHandler GetImage;

        public bool IsUploading
        {
            get => _isUploading;
            set => Set(ref this._isUploading, value);
        }

        public bool IsSyncing
        {
            get => _isSyncing;
            set => Set(ref _isSyncing, value);
        }

        public bool HasPendingChanges
        {
            get => _hasPendingChanges;
            set
            {
                Set(ref _hasPendingChanges, value);
            }
        }

        public bool IgnorePendingChanges
        {
            get => _ignorePendingChanges;
            set => Set(ref _ignorePendingChanges, value);
        }

        public bool IsWorking
        {
            get => _isWorking;
            set => Set(ref _isWorking, value);
        }

        public string WorkingMessage
        {
            get => _workingMessage;
            set => Set(ref _workingMessage, value);
        }

        public string Author
        {
            get => _author;
            set => Set(ref _author, value);
        }

        public string AuthorEmail
        {
            get => _authorEmail;
            set => Set(ref _authorEmail, value);
        }

        public bool IsAuthor
        {
            get => _isAuthor;
            set => Set(ref _isAuthor, value);
        }

        /// <summary>
        /// Writes the new count back to the channel as well, so the channel's own count follows
        /// removals; RemoveContent lowers it by one per removed item.
        /// </summary>
        public int ContentCount
        {
            get => _contentCount;
            set
            {
                Set(ref _contentCount, value);

                if (_channel != null)
                {
                    _channel.ContentCount = value;
                }
            }
        }

        public int SelectionCount
        {
            get => _selectionCount;
            set => Set(ref this._selectionCount, value);
        }

        public DateTime DateCreated
        {
            get => _dateCreated;
            set => Set(ref this._dateCreated, value);
        }

        public DateTime DateModified
        {
            get => _dateModified;
            set => Set(ref this._dateModified, value);
        }

        public double Price
        {
            get => _price;
            set => Set(ref this._price, value);
        }

        public bool IsFree
        {
            get => _isFree;
            set => Set(ref this._isFree, value);
        }

        public Guid Id
        {
            get => _id;
            set => Set(ref this._id, value);
        }

        /// <summary>
        /// Reads the backing field, so it follows ContentCount.
        /// </summary>
        public bool HasContent => _contentCount > 0;

        public string Name
        {
            get => _name;
            set => Set(ref this._name, value);
        }

        public string Description
        {
            get => _description;
            set => Set(ref this._description, value);
        }

        /// <summary>
        /// Clearing the field first means Set compares the incoming value with null rather than
        /// with the previous item.
        /// </summary>
        public ContentViewModel CurrentSelectedContent
        {
            get => _currentSelectedContent;
            set
            {
                if (_currentSelectedContent != null)
                {
                    _currentSelectedContent = null;
                }

                Set(ref _currentSelectedContent, value);
            }
        }

        public ShareUsersViewModel ShareUsers
        {
            get => _shareUsers;
            set => Set(ref this._shareUsers, value);
        }


        public bool IsPublished
        {
            get => this._isPublished;
            set => Set(ref this._isPublished, value);
        }

        public bool IsInternalCloud
        {
            get => _isInternalCloud;
            set => Set(ref this._isInternalCloud, value);
        }

        public int PublishChangesCount
        {
            get => _publishChangesCount;
            set => Set(ref this._publishChangesCount, value);
        }

        public ChannelTypeEnum ChannelType
        {
            get => _channelType;
            set => Set(ref this._channelType, value);
        }

        public bool IsAvailable
        {
            get => _isAvailable;
            set => Set(ref this._isAvailable, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => Set(ref this._isVisible, value);
        }

        public bool IsGlobal
        {
            get => _isGlobal;
            set => Set(ref this._isGlobal, value);
        }

        public bool IsAuthorized
        {
            get => _isAuthorized;
            set => Set(ref this._isAuthorized, value);
        }

        public bool IsRecent
        {
            get => _isRecent;
            set => Set(ref this._isRecent, value);
        }

        public bool IsFavorite
        {
            get => _isFavorite;
            set => Set(ref this._isFavorite, value);
        }

        public bool IsSubscribed
        {
            get => _isSubscribed;
            set => Set(ref this._isSubscribed, value);
        }

        public string SearchValue
        {
            get => _searchValue;
            set => Set(ref this._searchValue, value);
        }

        public bool IsSearch
        {
            get => _isSearch;
            set => Set(ref this._isSearch, value);
        }

        public bool IsSelectAll
        {
            get => _isSelectAll;
            set => Set(ref this._isSelectAll, value);
        }

        public string PurchaseUrl
        {
            get => _purchaseUrl;
            set => Set(ref this._purchaseUrl, value);
        }

        public string InfoUrl
        {
            get => _infoUrl;
            set => Set(ref this._infoUrl, value);
        }

        public string Image
        {
            get => _image;
            set => Set(ref this._image, value);
        }


        /// <summary>
        /// Builds a new list on each read from items whose IsSelected is set; changing the returned
        /// list does not change selection.
        /// </summary>
        public IList<ContentViewModel> SelectedItems => ContentList.Where(x => x.IsSelected).ToList();

        /// <summary>
        /// True when any loaded content item has its popup open; false for an empty list.
        /// </summary>
        public bool IsPopupOpen => ContentList.Any(x => x.IsPopupOpen);
        
        /// <summary>
        /// Backed by a static field, so all channel view models share one view mode; setting it on
        /// one instance changes what every instance returns, while the change is raised only from
        /// the instance that was set.
        /// </summary>
        public ViewMode ViewMode
        {
            get => _viewMode;
            set => Set(ref _viewMode, value);
        }

        public PublishViewMode PublishViewMode
        {
            get => _publishViewMode;
            set => Set(ref this._publishViewMode, value);
        }

        public SidePanelMode SidePanelMode
        {
            get => _sidePanelMode;
            set => Set(ref this._sidePanelMode, value);
        }

        /// <summary>
        /// Also static and shared by all instances, starting at 1.2.
        /// </summary>
        public double IconRatio
        {
            get => _iconRatio;
            set => Set(ref _iconRatio, value);
        }

        public bool IsLargeIconRatio
        {
            get => _isLargeIconRatio;
            set => Set(ref this._isLargeIconRatio, value);
        }

        public FiltersViewModel Filters { get; set; }

        public ObservableCollection<FlagViewModel> Flags => _flags;

        public RangeObservableCollection<ContentViewModel> ContentList
        {
            get => _contentList;
            set => Set(ref _contentList, value);
        }

        /// <summary>
        /// Plain setter that raises no change; SetParameters writes the field directly as well.
        /// </summary>
        public ParameterTemplate ParameterTemplate
        {
            get => _parameterTemplate;
            set => _parameterTemplate = value;
        }

        public Guid CreatorUserId
        {
            // Reads and writes through Channel, so it needs a channel to be set.
            get => Channel.CreatorUserId;
            set => Channel.CreatorUserId = value;
        }

        public virtual IChannel Channel { get => _channel; private set => _channel = value; }

        public IList<ContentViewModel> Contents { get; set; }
        /// <summary>
        /// Both need a non-null Channel. A published channel with an empty cloud channel id counts
        /// as a published cloud channel; one with an empty source channel id counts as a cloud
        /// source channel, which hides the palette action below.
        /// </summary>
        public bool IsPublishedCloudChannel => Channel.PublishStatus == PublishStatusEnum.Published && Channel.CloudChannelId == Guid.Empty;
        public bool IsCloudSourceChannel => Channel.PublishStatus == PublishStatusEnum.Published && Channel.SourceChannelId == Guid.Empty;

        /// <summary>
        /// Passing null as the property name, under the INotifyPropertyChanged convention, tells
        /// bindings that every property may have changed, which refreshes the visibilities that
        /// depend on publish status.
        /// </summary>
        public PublishStatusEnum PublishStatus
        {
            get => this.Channel.PublishStatus;
            set
            {
                this.Channel.PublishStatus = value;
                this.NotifyPropertyChanged(null);
            }
        }

        public List<IFlagConfiguration> FlagConfigurations
        {
            get => _flagConfigurations;
            set => Set(ref _flagConfigurations, value);
        }

        public int NumberOfPagesLoaded
        {
            get => _numPagesLoaded;
            set => Set(ref _numPagesLoaded, value);
        }

        public string PagingState
        {
            get => _pagingState;
            set => Set(ref _pagingState, value);
        }

        public bool AllPagesLoaded
        {
            get => this._allPagesLoaded;
            set => Set(ref _allPagesLoaded, value);
        }

        public string DownloadLocation
        {
            get => this._downloadLocation;
            set => Set<string>(ref this._downloadLocation, value);
        }

        public BitmapImage PreviewImage
        {
            get => _previewImage;
            set => this.Set<BitmapImage>(ref this._previewImage, value);
        }

        public string PreviewImageUri
        {
            get => _previewImageUri;
            set => this.Set<string>(ref this._previewImageUri, value);
        }

        /// <summary>
        /// Pack URI of a texture in the Avail.UI assembly's resources.
        /// </summary>
        public string DefaultTexture => "/Avail.UI;component/Resources/Images/channelDefaultTexture.png";

        /// <summary>
        /// Rebuilt by InvalidateViewModel around OnGetImageAsync; UpdateThumbnail overwrites its
        /// Value with the result of the GetImage event.
        /// </summary>
        public LazyProperty<object> FastBitmap { get; set; }

        public LensModel SelectedLens
        {
            get => _selectedLens;
            set
            {
                Set(ref _selectedLens, value); 
            }
        }

        /// <summary>
        /// Plain setter that raises no change.
        /// </summary>
        public ChannelUIState UIState
        {
            get => _uiState;
            set => _uiState = value;
        }

        /// <summary>
        /// With no channel the null-conditional call yields null, and the comparison with true
        /// makes the result false.
        /// </summary>
        public bool CanIndex => this.Channel?.ContainsFormattedClaim("Channel.{0}.IndexContent") == true;
        public bool ShowKeyCards { get; set; }
        public int NumKeyCardColumns { get; set; }
        public IEnumerable<KeyCardLayout> KeyCardLayouts { get; set; }

        public IList<ParameterViewModel> Parameters => _parameters;

        /// <summary>
        /// Checked in order, so a global channel reads "Marketplace" even when it is also
        /// published; IsGlobal false with IsInternalCloud true gives "Cloud", and none of the three
        /// flags gives an empty string.
        /// </summary>
        public string CloudIconToolTip
        {
            get
            {
                if (IsGlobal)
                {
                    return "Marketplace";
                }

                if (IsPublished || IsInternalCloud)
                {
                    return "Cloud";
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Shown for the same three flags that give the tooltip a non-empty text.
        /// </summary>
        public Visibility CloudIconVisibility
        {
            get
            {
                if (IsGlobal || IsPublished || IsInternalCloud)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Visible only when all hold: at least one pending change, either publish claim,
        /// published, and not uploading. For example a count of 2 with the Publish claim on a
        /// published channel that is uploading gives Collapsed. No change is raised here by itself;
        /// SetIsUploading and IncreaseChangeCount raise it.
        /// </summary>
        public Visibility ChannelNotificationVisibility
        {
            get
            {
                if (_publishChangesCount > 0 && (Channel.ContainsFormattedClaim("Channel.{0}.PublishInternal") ||
                                                 Channel.ContainsFormattedClaim("Channel.{0}.Publish")) && (IsPublished && !_isUploading))
                {
                    return Visibility.Visible;
                }
                 
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This and the following visibilities ask the channel whether it holds the claim built
        /// from the given template. They dereference Channel, so they need one, and they are
        /// computed on each read, so they refresh only when their names are raised.
        /// </summary>
        public Visibility AddToChannelVisibility => Channel.ContainsFormattedClaim("Channel.{0}.SeeCopyMoveContent") ? Visibility.Visible : Visibility.Collapsed;

        public Visibility AddRemoveTagsVisibility => Channel.ContainsFormattedClaim("Channel.{0}.SeeAddTag") ? Visibility.Visible : Visibility.Collapsed;

        public Visibility AddCommentVisibility => Channel.ContainsFormattedClaim("Channel.{0}.SeeAddComment") ? Visibility.Visible : Visibility.Collapsed;

        public Visibility AddFlagVisibility => Channel.ContainsFormattedClaim("Channel.{0}.SeeFlag") ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Needs the flag claim and also the "PublishMode" entry in the local credentials to be
        /// true.
        /// </summary>
        public Visibility FilterByFlagVisibility => Channel.ContainsFormattedClaim("Channel.{0}.SeeFlag") && ApplicationContext.LocalCredentials.GetObject<bool>("PublishMode") ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Offered only when the channel is not busy and no content is loaded, with the index claim
        /// present.
        /// </summary>
        public Visibility IndexContentVisibility => Channel.ContainsFormattedClaim("Channel.{0}.IndexContent") && IsBusy == false && _contentList.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

        public Visibility UploadThumbnailVisibility => Channel.ContainsFormattedClaim("Channel.{0}.SeeUploadThumbnails") ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Same condition as the notification badge minus the pending-change count, so it stays
        /// visible with zero changes.
        /// </summary>
        public Visibility PublishChangesVisibility =>
            (Channel.ContainsFormattedClaim("Channel.{0}.PublishInternal") ||
             Channel.ContainsFormattedClaim("Channel.{0}.Publish")) && (IsPublished && !_isUploading) ? Visibility.Visible : Visibility.Collapsed;

        public Visibility UploadContentToCloudVisibility =>
            (Channel.ContainsFormattedClaim("Channel.{0}.PublishInternal") ||
             Channel.ContainsFormattedClaim("Channel.{0}.Publish")) && (IsPublished && !_isUploading) ? Visibility.Visible : Visibility.Collapsed;

        public Visibility DeleteChannelVisibilty => Channel.ContainsFormattedClaim("Channel.{0}.SeeDelete") ? Visibility.Visible : Visibility.Collapsed;

        public Visibility DefineDownloadLocationVisibility => Channel.ContainsFormattedClaim("Channel.{0}.SeeDefineDownload") ? Visibility.Visible : Visibility.Collapsed;

        public Visibility EditChannelVisibilty => Channel.ContainsFormattedClaim("Channel.{0}.Edit") ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Needs the editor setting in local credentials, the edit claim, and a channel that is not
        /// global.
        /// </summary>
        public Visibility TagEditorVisibility => ApplicationContext.LocalCredentials.GetObject<bool>("Tags.SeeEditor") && Channel.ContainsFormattedClaim("Channel.{0}.Edit") && !Channel.IsGlobal ? Visibility.Visible : Visibility.Collapsed;

        public Visibility ShareChannelVisibilty => Channel.ContainsFormattedClaim("Channel.{0}.SeeShare") ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Offered only while the channel is not published; PublishToMarketplaceVisibility below is
        /// the same test with the Publish claim.
        /// </summary>
        public Visibility
            HostInCloudVisibility => Channel.ContainsFormattedClaim("Channel.{0}.PublishInternal") &&
                                     Channel.PublishStatus == PublishStatusEnum.NotPublished
                ? Visibility.Visible
                : Visibility.Collapsed;

        public Visibility
            PublishToMarketplaceVisibility => Channel.ContainsFormattedClaim("Channel.{0}.Publish") &&
                                              Channel.PublishStatus == PublishStatusEnum.NotPublished
                ? Visibility.Visible
                : Visibility.Collapsed;


        public Visibility SetChannelImageVisibility => Channel.ContainsFormattedClaim("Channel.{0}.SeeUploadThumbnails") ? Visibility.Visible : Visibility.Collapsed;

        public Visibility OpenLocationVisibility => Channel.ContainsFormattedClaim("Channel.{0}.SeeOpenLocation") ? Visibility.Visible : Visibility.Collapsed;

        public Visibility RemoveVisibility => Channel.ContainsFormattedClaim("Channel.{0}.SeeRemoveContent") ? Visibility.Visible : Visibility.Collapsed;

        public Visibility DownloadVisibility => Channel.ContainsFormattedClaim("Channel.{0}.SeeDownload") ? Visibility.Visible : Visibility.Collapsed;

        public Visibility AddToPaletteVisibility => Channel.ContainsFormattedClaim("Channel.{0}.SeePaletteTools") && !IsCloudSourceChannel ? Visibility.Visible : Visibility.Collapsed;
        
        public ICommand ScrollToTopCommand
        {
            get => _scrollToTopCommand;
            set => Set(ref _scrollToTopCommand, value);
        }

        /// <summary>
        /// Builds a new RelayCommand on each read.
        /// </summary>
        public ICommand IgnoreChangesCommand => new RelayCommand(OnIgnoreChanges);

        /// <summary>
        /// Chains with null, so only Initialize runs and the view model starts empty with no
        /// channel.
        /// </summary>
        public ChannelViewModel()
            : this(null)
        {
        }

        private string _description = string.Empty;
        private string _downloadLocation = string.Empty;
        private string _searchValue = string.Empty;
        private string _name = string.Empty;
        private bool _isAvailable = true;
        private bool _isVisible = true;
        private string _author = string.Empty;
        private string _authorEmail = string.Empty;
        /// <summary>
        /// Static, giving the shared defaults behind ViewMode and IconRatio.
        /// </summary>
        private static ViewMode _viewMode = ViewMode.LargeIcon;
        private static double _iconRatio = 1.2;
        private List<IFlagConfiguration> _flagConfigurations = new List<IFlagConfiguration>();
        private bool _isFree = true;
        private string _purchaseUrl = string.Empty;
        private string _infoUrl = string.Empty;
        private string _workingMessage = string.Empty;
        private string _groupName = "Other";
        /// <summary>
        /// Tag parameters from SetParameters and flag parameters built from FlagConfigurations;
        /// both lists keep their instances and are changed in place.
        /// </summary>
        readonly List<ParameterViewModel> _parameters = new List<ParameterViewModel>();
        readonly List<ParameterViewModel> _flagParameters = new List<ParameterViewModel>();
        readonly List<RecentSearchViewModel> _recentSearches = new List<RecentSearchViewModel>();
        /// <summary>
        /// Replaced with a new set by Initialize and by PopulateContentList when the content list
        /// is missing.
        /// </summary>
        HashSet<Guid> _contentIds = new HashSet<Guid>();

        /// <summary>
        /// Initialize runs before the channel is stored so the collections exist even when channel
        /// is null; in that case the defaults stay and nothing is copied.
        /// </summary>
        public ChannelViewModel(IChannel channel)
        {
            Initialize();

            _channel = channel;

            if (_channel == null)
            {
                return;
            }

            InvalidateViewModel();
        }

        /// <summary>
        /// Creates empty collections and resets paging, pending-change and filter state; the
        /// constructor is its only caller here.
        /// </summary>
        private void Initialize()
        {
            _contentList = new RangeObservableCollection<ContentViewModel>();
            _contentIds = new HashSet<Guid>();
            _flags = new ObservableCollection<FlagViewModel>();
            _shareUsers = new ShareUsersViewModel();
            Filters = new FiltersViewModel();
            _numPagesLoaded = 0;
            _pagingState = "START";
            _hasPendingChanges = false;
            _ignorePendingChanges = false;
            _hasAppliedFilters = false;
        }

        /// <summary>
        /// Runs from IgnoreChangesCommand: clears the pending flag and records that pending changes
        /// should be ignored.
        /// </summary>
        private void OnIgnoreChanges()
        {
            HasPendingChanges = false;
            IgnorePendingChanges = true;
        }

        /// <summary>
        /// Replaces the wrapped channel, copies its fields again and then raises NotifyChanges so
        /// bindings refresh.
        /// </summary>
        public void UpdateChannelEdits(IChannel channel)
        {
            _channel = channel;
            InvalidateViewModel();
            NotifyChanges();
        }

        /// <summary>
        /// Chainable setters that return this, so several can follow CreateChannelViewModel in one
        /// expression.
        /// </summary>
        public ChannelViewModel SetChangesCount(int count)
        {
            PublishChangesCount = count;
            return this;
        }

        public ChannelViewModel SetIsPublished(bool isPublished = true)
        {
            IsPublished = isPublished;
            return this;
        }

        public ChannelViewModel SetIsInternalCloud(bool isInternalCloud = true)
        {
            IsInternalCloud = isInternalCloud;
            return this;
        }

        /// <summary>
        /// Also raises the two visibilities that depend on the uploading flag, since they do not
        /// raise changes themselves.
        /// </summary>
        public ChannelViewModel SetIsUploading(bool isUploading = true)
        {
            IsUploading = isUploading;
            NotifyPropertyChanged(nameof(ChannelNotificationVisibility));
            NotifyPropertyChanged(nameof(PublishChangesVisibility));
            return this;
        }

        public ChannelViewModel SetCloudViewMode()
        {
            PublishViewMode = PublishViewMode.Cloud;
            return this;
        }

        public ChannelViewModel SetIsLocal()
        {
            PublishViewMode = PublishViewMode.Local;
            return this;
        }

        /// <summary>
        /// Compares against Id, so it must run after InvalidateViewModel has set the id; with
        /// Guid.Empty nothing pinned matches unless an empty id is pinned.
        /// </summary>
        public ChannelViewModel SetIsFavorite()
        {
            var pinnedChannels = UserSettingsHelper.GetPinnedChannels();
            IsFavorite = pinnedChannels.Any(x => x == Id);
            return this;
        }

        /// <summary>
        /// Goes through the property setter so the count change is raised, then raises the badge
        /// visibility that depends on it.
        /// </summary>
        public void IncreaseChangeCount()
        {
            ++PublishChangesCount;
            NotifyPropertyChanged(nameof(ChannelNotificationVisibility));
        }

        /// <summary>
        /// ViewMode and IconRatio are static, so applying one channel's state changes them for
        /// every channel; the key card fields are set without raising changes.
        /// </summary>
        public void UpdateViewModelBasedOnState(ChannelState state)
        {
            ViewMode = state.ViewMode;
            IconRatio = state.IconRatio;
            NumKeyCardColumns = state.KeyCardColumns;
            ShowKeyCards = state.ShowKeyCards;
        }

        /// <summary>
        /// The hash comes from the Id alone, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// Copies the channel's fields into the bound properties, replacing null strings with empty
        /// ones; with no channel it returns and leaves everything as it was.
        /// </summary>
        public void InvalidateViewModel()
        {
            if (_channel == null)
            {
                return;
            }

            ContentCount = _channel.ContentCount;
            Id = _channel.Id;
            Name = _channel.Name ?? string.Empty;
            Description = _channel.Description ?? string.Empty;
            AuthorEmail = _channel.UserEmail ?? string.Empty;
            Author = _channel.AuthorName ?? string.Empty;
            Price = _channel.Price;
            IsFree = _channel.IsFree;
            
            // Any status other than NotPublished counts as published.
            IsPublished = _channel.PublishStatus != PublishStatusEnum.NotPublished;
            // A blank download location falls back to the Downloads folder path from KnownFolders.
            DownloadLocation = string.IsNullOrWhiteSpace(_channel.DownloadLocation) ? KnownFolders.GetPath(KnownFolder.Downloads) : _channel.DownloadLocation;
            PurchaseUrl = _channel.PurchaseUrl ?? string.Empty;
            InfoUrl = _channel.InfoUrl ?? string.Empty;
            IsGlobal = _channel.IsGlobal;
            IsSubscribed = _channel.IsSubscribed;
            ParameterTemplate = Channel.ParameterTemplate as ParameterTemplate ?? new ParameterTemplate();
            UIState = _channel.UIState;
            
            // The Uri constructor throws on a relative path or malformed text; the error is logged
            // and the previous preview image and URI are kept.
            if (!string.IsNullOrWhiteSpace(_channel.PreviewImage))
            {
                try
                {
                    var uri = new Uri(_channel.PreviewImage);
                    PreviewImage = new BitmapImage(uri);
                    PreviewImageUri = _channel.PreviewImage;
                }
                catch (Exception ex)
                {
                    LOG.Error($"Unable to extract channel preview image for {Id}. ERROR - ", ex);
                }
            }

            // The lambda reads the _channel field when the value is first requested, not when this
            // line runs.
            FastBitmap = new LazyProperty<object>((token) => OnGetImageAsync(_channel, token));
            // Internal cloud means a channel that is not global but has a source channel id.
            IsInternalCloud = _channel.IsGlobal == false && _channel.SourceChannelId != Guid.Empty;

            // The channel's dates are converted to local time for display.
            DateCreated = _channel.DateCreated.ToLocalTime();
            DateModified = _channel.DateModified.ToLocalTime();
            // Raised explicitly because Channel has no notifying setter, and IsPublished is raised
            // again after all fields are set.
            NotifyPropertyChanged(nameof(Channel));
            NotifyPropertyChanged(nameof(IsPublished));
        }

        /// <summary>
        /// The selected item must not be null, since SetFirstAccessibleLocation is called on it
        /// right after the assignment.
        /// </summary>
        public void SetCurrentSelectedItem(ContentViewModel vm)
        {
            CurrentSelectedContent = vm;
            _currentSelectedContent.SetFirstAccessibleLocation();
        }

        public void SetKeyCardLayouts(IEnumerable<KeyCardLayout> keycardLayouts)
        {
            KeyCardLayouts = keycardLayouts;
        }

        /// <summary>
        /// Clears both lists and rebuilds them in step, so Flags and FlagConfigurations keep the
        /// same order and count; SetParameters reads FlagConfigurations to build flag parameters.
        /// </summary>
        public void SetFlags(IEnumerable<IFlagConfiguration> flagConfigurations)
        {
            FlagConfigurations.Clear();
            Flags.Clear();

            foreach (var flagConfiguration in flagConfigurations)
            {
                FlagConfigurations.Add(flagConfiguration);
                FlagViewModel tag = new FlagViewModel(flagConfiguration);
                _flags.Add(tag);
            }
        }

        /// <summary>
        /// Does nothing on a second call until SetParameters resets the guard, so repeated calls do
        /// not push the same lists twice.
        /// </summary>
        public void ApplyFilters()
        {
            if (_hasAppliedFilters)
            {
                return;
            }

            Filters.SetParameters(_parameters, _flagParameters);
            ContentFilters.SetFlags(_flagParameters);

            _hasAppliedFilters = true;
        }

        /// <summary>
        /// Needs an exact match on both key and value; returns null when no loaded parameter
        /// matches.
        /// </summary>
        public ParameterViewModel FindMatchingTag(KeyCardViewModel keyCard)
        {
            return _parameters.FirstOrDefault(x => x.Key == keyCard.TagKey && x.Parameter.Value == keyCard.TagValue);
        }

        /// <summary>
        /// Merges a new parameter set into the existing list instead of replacing it, so instances
        /// already held by bindings stay in place. It also resets the filter guard and rebuilds the
        /// flag parameters from the stored configurations.
        /// </summary>
        public void SetParameters(IEnumerable<IChannelParameter> channelParameters)
        {
            _hasAppliedFilters = false;
            _parameterTemplate = Channel.ParameterTemplate as ParameterTemplate ?? new ParameterTemplate();
            List<ParameterViewModel> parameterViewModels = new List<ParameterViewModel>();

            foreach (var channelParameter in channelParameters)
            {
                parameterViewModels.Add(ParameterViewModel.CreateParameterViewModel(channelParameter));
                var param = parameterViewModels.LastOrDefault();
                // Keys match case-insensitively, so a parameter "Color" takes the SortOrder of a
                // template item "color"; parameters with no template item keep the order
                // CreateParameterViewModel gave them.
                var templateParameter = _parameterTemplate.ParameterTemplateItems.FirstOrDefault(x => x.Key.ToLowerInvariant() == param.Key.ToLowerInvariant());

                if (templateParameter != null)
                {
                    param.SortOrder = templateParameter.SortOrder;
                }
            }

            // The symmetric difference under ParameterViewModelSortComparer holds old entries
            // missing from the new set and new entries missing from the old set; entries equal
            // under the comparer are kept as the existing instances.
            if (_parameters != null && _parameters.Count > 0)
            {
                HashSet<ParameterViewModel> setA = new HashSet<ParameterViewModel>(_parameters, new ParameterViewModelSortComparer());
                HashSet<ParameterViewModel> setB = new HashSet<ParameterViewModel>(parameterViewModels, new ParameterViewModelSortComparer());
                setA.SymmetricExceptWith(setB);

                // An old entry is found in _parameters and removed, while a new entry is not found
                // there and is added.
                foreach (var param in setA)
                {
                    if (_parameters.Contains(param) == false)
                    {
                        _parameters.Add(param);
                    }
                    else
                    {
                        _parameters.Remove(param);
                    }
                }

            }
            else
            {
                // With no existing parameters the new list is taken as it is.
                _parameters.Clear();
                _parameters.AddRange(parameterViewModels);
            }

            _flagParameters.Clear();
            foreach (var flagConfiguration in FlagConfigurations)
            {
                _flagParameters.Add(ParameterViewModel.CreateParameterViewModel(flagConfiguration));
            }
        }

        /// <summary>
        /// Appends to the recent searches without clearing earlier ones, so repeated calls
        /// accumulate entries.
        /// </summary>
        public void SetRecentSearches(IEnumerable<RecentSearch> recentSearches)
        {
            foreach (var recentSearch in recentSearches)
            {
                _recentSearches.Add(new RecentSearchViewModel(Channel, recentSearch));
            }
        }

        /// <summary>
        /// Skips any parameter whose Value is already among the filter parameters, then raises
        /// Filters once after the loop.
        /// </summary>
        public void AddParameters(IList<IParameter> parameters)
        {
            foreach (var param in parameters)
            {
                if (Filters.Parameters.Any(x => x.Value == param.Value))
                {
                    continue;
                }

                Filters.Parameters.Add(ParameterViewModel.CreateParameterViewModel(param));
            }

            NotifyPropertyChanged(nameof(Filters));
        }

        /// <summary>
        /// Writes the field directly and raises NotifyChanges instead of a single property change.
        /// </summary>
        public void SetSelectedLens(LensModel lens)
        {
            _selectedLens = lens;
            NotifyChanges();
        }

        /// <summary>
        /// Disposes and removes loaded content, then clears filters; Dispose and Reset both go
        /// through here.
        /// </summary>
        public void Clear()
        {
            CleanupContentList();
            ClearFilters();
        }

        /// <summary>
        /// Clears content and filters and returns every copied field to an empty or default value;
        /// the wrapped channel is kept.
        /// </summary>
        public void Reset()
        {
            Clear();

            IsInternalCloud = false;
            Name = string.Empty;
            ContentCount = 0;
            Id = Guid.Empty;
            Description = string.Empty;
            AuthorEmail = string.Empty;
            Author = string.Empty;
            Price = 0;
            IsFree = true;
            IsPublished = false;
            DownloadLocation = string.Empty;
            PurchaseUrl = string.Empty;
            InfoUrl = string.Empty;
            IsGlobal = false;
            IsSubscribed = false;
            ParameterTemplate = new ParameterTemplate();
            PreviewImage = null;
            PreviewImageUri = string.Empty;
            IsInternalCloud = false;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
        }

        /// <summary>
        /// Walks from the last index while disposing each item, then empties the list and the id
        /// set so later batches can add the same ids again.
        /// </summary>
        public void CleanupContentList()
        {
            if (_contentList != null)
            {
                for (int i = _contentList.Count - 1; i > -1; --i)
                {
                    _contentList[i].Dispose();
                }

                _contentList.ClearAll();
                _contentIds.Clear();
            }

        }

        public void ClearFilters()
        {
            Filters?.Clear();
        }

        public void CleanupParameterList()
        {
            Filters?.Dispose();
        }

        /// <summary>
        /// Unselects every parameter, restores each count to its original value, then clears the
        /// filter selection.
        /// </summary>
        public void ClearSelectedTags()
        {
            foreach (var param in _parameters)
            {
                param.IsSelected = false;
                param.IsAutoSelected = false;
                param.Count = param.OriginalCount;
            }

            Filters.ClearSelected();
        }

        /// <summary>
        /// Sets the fields directly and raises one NotifyChanges, so the syncing and working flags
        /// and the status message reach bindings together.
        /// </summary>
        public void SetIsSyncing(bool isSyncing = true)
        {
            _isSyncing = isSyncing;
            _isWorking = isSyncing;
            _workingMessage = Properties.Resources.StatusBar_Label_Sync;
            NotifyChanges();
        }

        /// <summary>
        /// Walking from the last index keeps the remaining indices valid if items is a view that
        /// shrinks as entries leave the content list. ContentCount is not changed here.
        /// </summary>
        public void RemoveContent(IList items)
        {
            for (int i = items.Count - 1; i >= 0; --i)
            {
                var vm = items[i] as ContentViewModel;
                _contentList.Remove(vm);
                _contentIds.Remove(vm.Id);
            }
        }

        /// <summary>
        /// Matches loaded items by content id; ids with no loaded item are skipped.
        /// </summary>
        public void RemoveContent(List<IContent> items)
        {
            for (int i = items.Count - 1; i >= 0; --i)
            {
                var vm = _contentList.FirstOrDefault(q => q.Content.Id == items[i].Id);

                if (vm != null)
                {
                    _contentList.Remove(vm);
                    _contentIds.Remove(vm.Id);

                    // Each removal lowers ContentCount by one, and the setter writes it back to
                    // the channel.
                    --ContentCount;
                }
            }

            // Runs once per call whatever the number removed: removing 3 of 10 items moves
            // ContentCount from 10 to 7 and PublishChangesCount up by 1.
            IncreaseChangeCount();
        }

        /// <summary>
        /// Adds one batch of content, typically a page; contentToDisable marks entries to show as
        /// disabled.
        /// </summary>
        public void PopulateContentList(IList<IContent> contentList, IList<IContent> contentToDisable)
        {
            if (_contentList == null)
            {
                _contentList = new RangeObservableCollection<ContentViewModel>();
                _contentIds = new HashSet<Guid>();
            }

            var contents = new List<ContentViewModel>();

            foreach (var content in contentList)
            {
                // Ids already recorded are skipped, so a repeated batch adds nothing.
                if (_contentIds.Contains(content.Id) == false)
                {
                    var vm = ContentViewModel.CreateContentViewModel(content);
                    vm.SearchMatch = SearchValue;
                    vm.IsConnectorContent = Channel.Type == ChannelTypeEnum.Connector;

                    // Uses the list's Contains on the content object, not a match by id.
                    if (contentToDisable.Contains(content))
                    {
                        vm.IsEnabled = false;
                    }

                    contents.Add(vm);
                    _contentIds.Add(vm.Id);
                }
            }

            // Adding the whole batch as one range, then one NotifyChanges, keeps updates to a
            // single pass.
            _contentList.AddRange(contents);
            NotifyChanges();
        }

        /// <summary>
        /// Adds items without the id check PopulateContentList performs and without recording their
        /// ids.
        /// </summary>
        public void AddContent(IEnumerable<ContentViewModel> content)
        {
            if (_contentList == null)
            {
                _contentList = new RangeObservableCollection<ContentViewModel>();
            }

            _contentList.AddRange(content);
        }

        public void AddContent(ContentViewModel content)
        {
            _contentList.Add(content);
        }

        /// <summary>
        /// A second call returns at once; only a disposing call clears and disposes the content
        /// items before the base class runs.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (_disposed)
            {
                return;
            }

            if (isDisposing)
            {
                Clear();
            }

            _disposed = true;

            base.Dispose(isDisposing);
        }

        /// <summary>
        /// Same as calling the constructor with the channel.
        /// </summary>
        public static ChannelViewModel CreateChannelViewModel(IChannel channel)
        {
            return new ChannelViewModel(channel);
        }

        /// <summary>
        /// Null on both sides compares equal through ReferenceEquals; null on one side is unequal;
        /// otherwise the Id comparison decides.
        /// </summary>
        public static bool operator ==(ChannelViewModel obj1, ChannelViewModel obj2)
        {
            if (ReferenceEquals(obj1, obj2))
                return true;
            if (obj1 is null)
                return false;
            if (obj2 is null)
                return false;
            return obj1.Equals(obj2);
        }

        public static bool operator !=(ChannelViewModel obj1, ChannelViewModel obj2)
        {
            if (ReferenceEquals(obj1, obj2))
                return false;
            if (obj1 is null)
                return true;
            if (obj2 is null)
                return true;
            return !obj1.Equals(obj2);
        }

        /// <summary>
        /// Only another ChannelViewModel can be equal, and then only by Id, so two instances
        /// wrapping the same channel id are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (!(obj is ChannelViewModel))
                return false;
            return Equals(obj as ChannelViewModel);
        }

        private bool Equals(ChannelViewModel other)
        {
            if (other is null)
                return false;
            return Id.Equals(other.Id);
        }

        /// <summary>
        /// Raises GetImage synchronously and returns whatever the handlers stored in Bitmap; with
        /// no handler it returns null, and with several the last one to write Bitmap wins.
        /// </summary>
        private object OnGetImage(IChannel channel, CancellationToken token = default)
        {
            var args = new ImageLoadEventArgs
            {
                Channel = channel,
                Bitmap = null,
                Token = token
            };

            GetImage?.Invoke(this, args);
            return args.Bitmap;
        }

        /// <summary>
        /// Returns null at once if cancellation was already requested. The provider may return an
        /// image object or a string; a string is taken as an absolute URI and loaded through
        /// ThumbnailHelper, while any other result is returned as it is.
        /// </summary>
        private async Task<object> OnGetImageAsync(IChannel channel, CancellationToken token = default)
        {
            if (token.IsCancellationRequested)
            {
                return null;
            }

            object result = await channel.ThumbnailProvider.HandleAsync(channel, token);

            if(result is string s)
            {
                result = await ThumbnailHelper.GetImageAsync(new Uri(s), cancellationToken: token);
            }

            return result;
        }

        /// <summary>
        /// Queues the load through StartNewUIQueued, checking the token first, and raises
        /// FastBitmap only after that work has finished.
        /// </summary>
        public async Task UpdateThumbnail()
        {
            await TaskFactory.Instance.StartNewUIQueued((context, token) =>
            {
                token.ThrowIfCancellationRequested();
                this.FastBitmap.Value = OnGetImage(_channel, token);
            });

            NotifyPropertyChanged(nameof(FastBitmap));
        }
    }
}
