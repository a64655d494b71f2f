/*
 * Wraps one IContent item for a WPF view, copying its identity, dates, titles, flags and locations
 * into properties stored through the base class's Set helper. The constructor, SetLocations and
 * Update send locations through ExpandLocationVariables and then SetFirstAccessibleLocation. That
 * step asks the static IsPathGood event to vet each path, newest first. Thumbnails and previews
 * load through LazyProperty wrappers around OnGetImage and OnGetPreviewImage, and UpdateThumbnail
 * swaps those wrappers for local sources. Related content, channels, parameters and flags are
 * rebuilt from refreshed data, and _flagsCanAdd records which flag choices are already applied in
 * _flags.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Collections;
using AVAIL.Infrastructure.Constants;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using AVAIL.Infrastructure.Utility;
using Hydrogen.Net;
using Hydrogen.Net.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Shell;
using System.Windows.Media.Animation;
using System.IO;
using System.Windows.Media.Effects;
using System.Windows.Media.Converters;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Compression;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Encapsulates business logic to work with a specific Content within a view
    /// </summary>    
    public class ContentViewModel : ContentViewModelBase, IDownloadProvider
    {
        /// <summary>
        /// Cached result of the newest location that passes OnIsPathGood. The getter computes it on
        /// first read when it is null. When no location passes it stays null, so the search runs
        /// again on every read.
        /// </summary>
        private ILocation _firstAccessibleLocation;

        private string _searchMatch = string.Empty;
        private bool _isEnabled = true;
        private bool _isNavigable = true;
        private Visibility _showChannelListVisibility = Visibility.Collapsed;

        private Guid _id = default(Guid);
        private string _avaid;
        private string _title;
        private string _displayTitle;
        private DateTime _dateCreated;
        private DateTime _dateModified;
        private int _flagCommentCount;
        private bool _isFlagged;
        private bool _isDynamicPath;
        private string _newCommentText;
        private bool _isReSyncing;        
        private bool _isPopupOpen;

        /// <summary>
        /// Progress and result state for a download. Nothing in this class changes these values
        /// except IsDownloading's use in IsDownloadable, so whatever runs the download sets them.
        /// </summary>
        private int _currentProgress;
        private int _minimum;
        private int _maximum;
        private bool _isIndeterminate;
        private long _size;
        private bool _isDownloading;
        private bool _isDownloadComplete;
        private string _downloadLocation;
       
        private bool _disposed;
        private bool _isBusyLoadingPreview;
        private bool _menuIsChecked = false;
        private bool _isConnectorContent;

        /// <summary>
        /// Command permissions kept for binding. This class never computes them; they are assigned
        /// from outside through the setters.
        /// </summary>
        private bool _canDownload;
        private bool _canAddComment;
        private bool _canFlag;
        private bool _canOpenContent;
        private bool _canOpenLocation;
        private bool _hasRelatedContent;
        private bool _isOpenInFullView;

        /// <summary>
        /// Working list that SetContentRelationships reconciles against each new result.
        /// RelatedContent is the bound copy, filled from this list only by ApplyRelatedContent, so
        /// the two can differ while the item is open in full view.
        /// </summary>
        private List<RelatedContentViewModel> _relatedContent = new List<RelatedContentViewModel>();
        /// <summary>
        /// _flags holds the flags applied to this content. _flagsCanAdd holds one entry per
        /// configured flag, with InUse set on those already applied. AddFlag and RemoveFlag keep
        /// the two in step by matching on Value.
        /// </summary>
        private readonly ObservableCollection<ParameterViewModel> _parameters = new ObservableCollection<ParameterViewModel>();
        private readonly ObservableCollection<FlagViewModel> _flags = new ObservableCollection<FlagViewModel>();
        private readonly ObservableCollection<FlagViewModel> _flagsCanAdd = new ObservableCollection<FlagViewModel>();
        
        /// <summary>
        /// Channels are written only to this private collection. The read-only wrapper built over
        /// it in the constructor is what Channels exposes, so bound views see changes made by
        /// SetChannels but cannot edit the list themselves.
        /// </summary>
        private readonly ObservableCollection<IChannel> _otherChannelsInt;
        private readonly ReadOnlyObservableCollection<IChannel> _otherChannels;

        public RangeObservableCollection<RelatedContentViewModel> RelatedContent { get; set; } = new RangeObservableCollection<RelatedContentViewModel>();

        /// <summary>
        /// Commands are assigned from outside. Whatever AddFlagCommand and RemoveFlagCommand hold
        /// when AddAvailableFlags or SetFlag runs is what each new FlagViewModel receives.
        /// </summary>
        private ICommand _doubleClickCommand;
        private ICommand _downloadCommand;
        private ICommand _openLocationCommand;
        private ICommand _removeFlagCommand;
        private ICommand _addFlagCommand;
        private ICommand _getLinkCommand;
        private ICommand _editCommand;
        private ICommand _openFullViewCommand;        
        private ICommand _viewSidePanelCommand;
        private ICommand _showRelatedContentCommand;

        /// <summary>
        /// Kept in a field so the same delegate instance can later be unsubscribed from a bitmap's
        /// DownloadCompleted. Being readonly, it can only be set in a constructor. An instance made
        /// with the parameterless constructor leaves it null, and subscribing null adds no handler.
        /// </summary>
        private readonly EventHandler _thumbnailCompletedEventHandler;
        /// <summary>
        /// Last response passed to SetContentRelationships, exposed unchanged by
        /// RelatedContentResult even when its Results is null.
        /// </summary>
        private GetRelatedContentResponse _relatedContentResult;
       
        /// <summary>
        /// Initializes a new instance of the ContentViewModel class.
        /// </summary>
        public ContentViewModel()
        {
            // The parameterless constructor builds only these channel collections. Content,
            // Locations and the lazy image properties stay unset until they are assigned.
            _otherChannelsInt = new ObservableCollection<IChannel>();
            _otherChannels = new ReadOnlyObservableCollection<IChannel>(_otherChannelsInt);
        }

        /// <summary>
        /// Initializes a new instance of the ContentViewModel class.
        /// </summary>        
        public ContentViewModel(IContent content)
            : this()
        {
            // Properties are filled in dependency order. Locations must be set before
            // ExpandLocationVariables and SetFirstAccessibleLocation run, because both read it.
            Content = content;
            Id = content.Id;
            Avaid = content.Avaid;
            // Dates are converted to local time once, here. A later SetContent or Update does not
            // convert them again.
            DateCreated = Content.DateCreated.ToLocalTime();
            DateModified = Content.DateModified.ToLocalTime();
            Title = Content.Title;
            // An empty or null DisplayTitle falls back to Title. For example, DisplayTitle "" with
            // Title "Report.docx" gives "Report.docx".
            DisplayTitle = (string.IsNullOrEmpty(Content.DisplayTitle) ? Content.Title : Content.DisplayTitle);
            IsFlagged = Content.IsFlagged;
            IsDynamicPath = Content.IsDynamicPath;
            HasRelatedContent = Content.HasRelatedContent;
            // ToArray copies the list itself, but the ILocation objects are shared with the
            // content. Because of this, the in-place expansion below also changes the values the
            // content holds.
            Locations = content.Locations.ToArray();

            SetChannels(content.Channels);

            // Expansion runs before the accessibility check, so IsPathGood handlers receive real
            // paths instead of %VAR% forms.
            ExpandLocationVariables();

            SetFirstAccessibleLocation();

            // The readonly field is still null at this point, so this subscribes
            // ContentViewModel_DownloadCompleted exactly once for this instance.
            if (_thumbnailCompletedEventHandler == null)
            {
                _thumbnailCompletedEventHandler += ContentViewModel_DownloadCompleted;
            }

            FastBitmap = null;
            SmallPreview = null;
            LargePreview = null;

            // Each wrapper gets a delegate that receives a cancellation token. FastBitmap loads
            // the normal thumbnail through OnGetImage, and both previews go through
            // OnGetPreviewImage.
            FastBitmap = new LazyProperty<object>(token =>
            {
                return OnGetImage(ThumbnailType.Normal, token);
            });

            SmallPreview = new LazyProperty<object>(token =>
            {
                return OnGetPreviewImage(ThumbnailType.SmallPreview, token);
            });

            LargePreview = new LazyProperty<object>(token =>
            {
                return OnGetPreviewImage(ThumbnailType.LargePreview, token);
            });
        }

        public static ContentViewModel CreateContentViewModel(IContent content)
        {
            // The null check runs before the constructor, which would otherwise dereference
            // content on its first line.
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            return new ContentViewModel(content);
        }
        
        public ObservableCollection<ParameterViewModel> Parameters
        {
            get { return _parameters; }
        }

        public ObservableCollection<FlagViewModel> Flags
        {
            get { return _flags; }
        }

        public ObservableCollection<FlagViewModel> FlagsCanAdd
        {
            get { return _flagsCanAdd; }
        }

        public ReadOnlyObservableCollection<IChannel> Channels
        {
            get { return _otherChannels; }
        }

        public string ChannelList
        {
            get
            {
                // Joins channel names with " and " after the prefix "In ". Channels A, B and C
                // give "In A and B and C". With no channels the result is an empty string, not "In
                // ".
                var commaDelimited = string.Empty;
                if (Channels.Any())
                {
                    commaDelimited += "In ";
                    for (int i = 0; i < Channels.Count; i++)
                    {
                        if (i >= 1)
                        {
                            commaDelimited += " and ";
                        }
                        commaDelimited += Channels[i].Name;
                    }
                }

                return commaDelimited;
            }
        }

        public Visibility ShowChannelListVisibility
        {
            get
            {
                return _showChannelListVisibility;
            }
            set
            {
                Set(ref _showChannelListVisibility, value);
            }
        }

        public Guid Id
        {
            get
            {
                return _id;
            }
            set
            {
                Set(ref _id, value);
            }
        }

        public string Avaid
        {
            get
            {
                return _avaid;
            }
            set
            {
                Set(ref _avaid, value);
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                Set(ref _title, value);
            }
        }

        public string DisplayTitle
        {
            get
            {
                return _displayTitle;
            }
            set
            {
                Set(ref _displayTitle, value);
            }
        }

        public string SearchMatch
        {
            get
            {
                return _searchMatch;
            }
            set
            {
                Set(ref _searchMatch, value);
            }
        }
        
        public DateTime DateCreated
        {
            get
            {
                return _dateCreated;
            }
            set
            {
                Set(ref _dateCreated, value);
            }
        }

        public DateTime DateModified
        {
            get
            {
                return _dateModified;
            }
            set
            {
                Set(ref _dateModified, value);
            }
        }

        public bool IsFlagged
        {
            get
            {
                return _isFlagged;
            }
            set
            {
                Set(ref _isFlagged, value);
            }
        }

        public int FlagCommentCount
        {
            get
            {
                return _flagCommentCount;
            }
            set
            {
                Set(ref _flagCommentCount, value);
            }
        }

        public string NewCommentText
        {
            get { return _newCommentText; }
            set
            {
                Set(ref _newCommentText, value);
            }
        }
        
        public bool IsReSyncing
        {
            get { return _isReSyncing; }
            set
            {
                Set(ref _isReSyncing, value);
            }
        }

        public bool IsDynamicPath
        {
            get { return _isDynamicPath; }
            set
            {
                Set(ref _isDynamicPath, value);
            }
        }

        public bool HasRelatedContent
        {
            get { return _hasRelatedContent; }
            set
            {
                Set(ref _hasRelatedContent, value);
            }
        }
        
        public bool IsPopupOpen
        {
            get { return _isPopupOpen; }
            set
            {
                Set(ref _isPopupOpen, value);
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                Set(ref _isEnabled, value);
            }
        }

        /// <summary>
        /// When true, SetContentRelationships leaves RelatedContent empty unless it is called with
        /// isRefresh set.
        /// </summary>
        public bool IsOpenInFullView
        {
            get
            {
                return _isOpenInFullView;
            }
            set
            {
                Set(ref _isOpenInFullView, value);
            }
        }

        public bool IsNavigable
        {
            get
            {
                return _isNavigable;
            }
            set
            {
                Set(ref _isNavigable, value);
            }
        }

        public List<List<MetadataItem>> Metadata
        {
            get
            {
                // Builds new lists on every read. A null Content or Metadata makes the whole
                // result null. A null group, or a group whose Collection is null, becomes a null
                // entry at its position instead of being dropped.
                return Content?.Metadata?.Select(x =>
                {
                    if (x == null)
                    {
                        return null;
                    }

                    return x.Collection?.ToList();
                })?.ToList();
            }
        }

        public string DefaultTexture
        {
            get
            {
                // Pack URI of a placeholder image resource in the Avail.UI assembly.
                return "/Avail.UI;component/Resources/Images/ImagePlaceHolder.png";
            }
        }

        public bool IsBusyLoadingPreview
        {
            get
            {
                return _isBusyLoadingPreview;
            }
            set
            {
                Set(ref _isBusyLoadingPreview, value);
            }
        }

        public ILocation[] Locations { get; set; }

        public ILocation FirstAccessibleLocation
        {
            get
            {
                if(_firstAccessibleLocation == null)
                {
                    _firstAccessibleLocation = GetFirstAccessibleLocation();
                }

                return _firstAccessibleLocation;
            }
            set
            {
                // Assigning null here makes the next read run the location search again.
                Set(ref _firstAccessibleLocation, value);
            }
        }
        
        /// <summary>
        /// Determines the first accessible location based on the ordering of date created, newest first
        /// </summary>
        /// <returns>returns the first accessible location</returns>
        private ILocation GetFirstAccessibleLocation()
        {
            ILocation retval = null;
            
            // Newest location first. If two locations created on day 1 and day 5 both pass, the
            // day 5 one is returned. The result is null when Locations is empty or none pass. With
            // no IsPathGood subscriber every path passes, so the newest location is returned.
            foreach (var location in Locations.OrderByDescending(l => l.DateCreated))
            {
                if (OnIsPathGood(location.Value))
                {
                    retval = location;
                    break;
                }
            }

            return retval;
        }

        public void SetFirstAccessibleLocation()
        {
            // Runs a fresh search even if a location is already cached and stores it through the
            // setter. Call it whenever Locations changes, or when IsPathGood handlers would answer
            // differently.
            this.FirstAccessibleLocation = GetFirstAccessibleLocation();
        }

        public bool MenuIsChecked
        {
            get { return _menuIsChecked; }
            set
            {
                Set(ref _menuIsChecked, value);
            }
        }

        public bool IsConnectorContent
        {
            get { return _isConnectorContent; }
            set
            {
                Set(ref _isConnectorContent, value);
            }
        }
        #region Events
        public delegate void OnPathExistsHandler(object sender, IsPathGoodEventArgs args);

        /// <summary>
        /// Static, so one subscriber serves every ContentViewModel. A handler rejects a path by
        /// setting args.Result to false. A handler that leaves Result alone, or having no handler
        /// at all, accepts the path.
        /// </summary>
        public static event OnPathExistsHandler IsPathGood;
        #endregion Events
        #region Visibilities
        public Visibility AddCommentVisibility
        {
            // The visibilities below are recomputed from Content on every read, so Content must be
            // set. Of these, only DownloadVisibility is raised again, and only by Update.
            get { return Content.AddCommentVisibility(); }
        }

        public Visibility GetLinkVisibility
        {
            get
            {

                if (IsConnectorContent)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        
        public Visibility OpenLocationVisibility
        {
            get
            {
                // Collapsed when no location passed the path check, whatever Content would allow.
                // Reading this can trigger the location search through the FirstAccessibleLocation
                // getter.
                if (this.FirstAccessibleLocation == null)
                {
                    return Visibility.Collapsed;
                }
                return Content.OpenLocationVisibility();
            }
        }

        public Visibility FlagVisibility
        {
            get { return Content.FlagVisibility(); }
        }

        public Visibility DownloadVisibility
        {
            get { return Content.DownloadVisibility(); }
        }

        public Visibility DownloadableVisibility
        {
            get { return Content.DownloadableVisibility(); }
        }

        public Visibility ManageThumbnailVisibility
        {
            get { return Content.ManageThumbnailVisibility(); }
        }

        public Visibility AddToChannelVisibility
        {
            get { return Content.AddToChannelVisibility(); }
        }

        public Visibility LockedVisibility
        {
            get { return Content.LockedVisibility(); }
        }
        #endregion Visibilities

        public bool IsValidContentLocation
        {
            // Checks only the shape of Content through IsFilePathAccessible. It never raises
            // IsPathGood, unlike FirstAccessibleLocation.
            get { return IsFilePathAccessible(); }
        }

        public bool IsDownloadable
        {
            // False while IsDownloading is set, even when Content allows downloading.
            get { return (!this.IsDownloading && Content.IsDownloadable()); }
        }

        public bool IsVirtualContent
        {
            get { return Content.IsVirtualContent(); }
        }

        public bool IsMarketplaceContent
        {
            // Uses the same Content test as IsDownloadable, without the IsDownloading check.
            get { return Content.IsDownloadable(); }
        }

        public bool IsFilePath
        {
            get { return Content.IsLocalFile(); }
        }

        #region Command Permissions
        public bool CanDownload
        {
            get
            {
                return _canDownload;
            }
            set
            {
                Set(ref _canDownload, value);
            }
        }

        public bool CanAddComment
        {
            get
            {
                return _canAddComment;
            }
            set
            {
                Set(ref _canAddComment, value);
            }
        }

        public bool CanFlag
        {
            get
            {
                return _canFlag;
            }
            set
            {
                Set(ref _canFlag, value);
            }
        }

        public bool CanOpenContent
        {
            get
            {
                return _canOpenContent;
            }
            set
            {
                Set(ref _canOpenContent, value);
            }
        }

        public bool CanOpenLocation
        {
            get
            {
                return _canOpenLocation;
            }
            set
            {
                Set(ref _canOpenLocation, value);
            }
        }
        #endregion Command Permissions
        #region Commands

        public ICommand DoubleClickCommand
        {
            get
            {
                return _doubleClickCommand;
            }
            set
            {
                Set(ref _doubleClickCommand, value);
            }
        }

        public ICommand DownloadCommand
        {
            get
            {
                return _downloadCommand;
            }
            set
            {
                Set(ref _downloadCommand, value);
            }
        }

        public ICommand OpenLocationCommand
        {
            get
            {
                return _openLocationCommand;
            }
            set
            {
                Set(ref _openLocationCommand, value);
            }
        }

        public ICommand EditCommand
        {
            get
            {
                return _editCommand;
            }
            set
            {
                Set(ref _editCommand, value);
            }
        }

        public ICommand GetLinkCommand
        {
            get
            {
                return _getLinkCommand;
            }
            set
            {
                Set(ref _getLinkCommand, value);
            }
        }

        public ICommand RemoveFlagCommand
        {
            get
            {
                return _removeFlagCommand;
            }
            set
            {
                Set(ref _removeFlagCommand, value);
            }
        }

        public ICommand AddFlagCommand
        {
            get
            {
                return _addFlagCommand;
            }
            set
            {
                Set(ref _addFlagCommand, value);
            }
        }

        public ICommand OpenFullViewCommand
        {
            get
            {
                return _openFullViewCommand;
            }
            set
            {
                Set(ref _openFullViewCommand, value);
            }
        }

        public ICommand ViewSidePanelCommand
        {
            get
            {
                return _viewSidePanelCommand;
            }
            set
            {
                Set(ref _viewSidePanelCommand, value);
            }
        }

        public ICommand ShowRelatedContentCommand
        {
            get
            {
                return _showRelatedContentCommand;
            }
            set
            {
                Set(ref _showRelatedContentCommand, value);
            }
        }
        #endregion Commands       

        public GetRelatedContentResponse RelatedContentResult
        {
            get
            {
                return _relatedContentResult;
            }
        }
        #region Helper Methods
        /// <summary>
        /// Refreshes the existing content with a provided refreshed copy
        /// </summary>
        /// <param name="content"><see cref="IContent"/>Refrehsed version of the content view model not null</param>
        public void SetContent(IContent content, GetRelatedContentResponse contentRelationshipResult)
        {
            // On the first call the refreshed object is adopted. After that it is merged into the
            // existing Content, which keeps the same instance. Title and DisplayTitle are taken
            // straight from the refreshed copy.
            if (this.Content == null)
            {
                this.Content = content;
            }
            else
            {
                this.Content.Merge(content);
            }

            this.Title = content.Title;
            this.DisplayTitle = content.DisplayTitle;

            // Channels, then locations, then related content. contentRelationshipResult must not
            // be null, because SetContentRelationships reads its Results immediately.
            SetChannels(content.Channels);
            SetLocations(content.Locations);
            SetContentRelationships(contentRelationshipResult);
        }

        /// <summary>
        /// Refreshes the existing content with a provided refreshed copy
        /// </summary>
        /// <param name="content"><see cref="IContent"/>Refrehsed version of the content view model not null</param>
        public void SetContent(IContent content, ChannelViewModel channelViewModel, IList<IParameter> parameters, GetRelatedContentResponse contentRelationshipResult)
        {
            // channelViewModel must not be null, because its FlagConfigurations is read even when
            // parameters is null.
            if (this.Content == null)
            {
                this.Content = content;
            }
            else
            {
                this.Content.Merge(content);
            }

            this.Title = content.Title;
            this.DisplayTitle = content.DisplayTitle;

            // SetParameters must run before AddAvailableFlags. It clears and refills _flags, and
            // AddAvailableFlags marks a choice InUse only when a flag with the same Value is
            // already in _flags.
            SetParameters(parameters, channelViewModel);
            SetChannels(content.Channels);
            AddAvailableFlags(channelViewModel.FlagConfigurations);
            SetLocations(content.Locations);
            SetContentRelationships(contentRelationshipResult);
        }

        /// <summary>
        /// Adds the related content to the viewmodel on the ui thread
        /// </summary>
        /// <param name="isRefresh">Flag to indicate if we're refreshing after a sync comparison</param>
        public void SetContentRelationships(GetRelatedContentResponse contentRelationshipResult, bool isRefresh = false)
        {
            // Stored before the null check. RelatedContentResult therefore reflects this response
            // even when Results is null and both lists are left untouched.
            _relatedContentResult = contentRelationshipResult;
            if (contentRelationshipResult.Results == null)
            {
                return;
            }

            // A lazy projection. It is enumerated once in whichever branch below runs, and that
            // pass creates new RelatedContentViewModel instances.
            var translatedRelated = contentRelationshipResult.Results.Select(x => new RelatedContentViewModel(x));

            // remove and add new related content compared to contained related content
            if (_relatedContent != null && _relatedContent.Count > 0)
            {
                // Both sets use ContentRelationshipViewModelComparer, so matching follows that
                // comparer rather than reference identity. After SymmetricExceptWith, contained
                // holds items found on exactly one side. For old {A,B} and new {B,C}, it becomes
                // {A,C}.
                var contained = new HashSet<RelatedContentViewModel>(_relatedContent, new ContentRelationshipViewModelComparer());
                var others = new HashSet<RelatedContentViewModel>(translatedRelated, new ContentRelationshipViewModelComparer());
                contained.SymmetricExceptWith(others);

                // Items already in _relatedContent are ones no longer returned, so they are
                // removed. The rest are new and are added. In the {A,C} example, A is dropped, C
                // is added, and the old B instance stays.
                foreach (var each in contained)
                {
                    if (!_relatedContent.Contains(each))
                    {
                        _relatedContent.Add(each);
                    }
                    else
                    {
                        _relatedContent.Remove(each);
                    }
                }
            }
            else
            {
                // This branch handles an empty list as well as a null one. Either way every
                // translated item is appended.
                if (_relatedContent == null)
                {
                    _relatedContent = new List<RelatedContentViewModel>();
                }

                _relatedContent.AddRange(translatedRelated);
            }

            // The bound collection is emptied on every call and refilled only when the item is not
            // open in full view or isRefresh is true. Otherwise it stays empty until
            // ApplyRelatedContent is called.
            RelatedContent.ClearAll();

            HasRelatedContent = _relatedContent.Any();
            NotifyPropertyChanged(nameof(HasRelatedContent));

            if (!IsOpenInFullView || isRefresh)
            {
                ApplyRelatedContent();
            }
        }

        /// <summary>
        /// Clears related content
        /// </summary>
        public void ClearRelatedContentCache()
        {
            // Empties both the working list and the bound collection. HasRelatedContent and
            // RelatedContentResult keep their current values.
            if (_relatedContent == null)
            {
                _relatedContent = new List<RelatedContentViewModel>();
            }

            _relatedContent.Clear();
            RelatedContent.Clear();
        }

        /// <summary>
        /// Sets the parameters of the parameters collection
        /// </summary>
        /// <param name="parameters">list of parameters</param>
        public void SetParameters(IList<IParameter> parameters, ChannelViewModel channel)
        {
            // A null list is ignored, leaving the current parameters and flags in place. Otherwise
            // the private overload clears both before rebuilding them.
            if (parameters == null)
            {
                return;
            }

            this.SetParameters(parameters, channel, true);
        }

        /// <summary>
        /// Applies any available related content
        /// </summary>
        public void ApplyRelatedContent()
        {
            // Appends rather than replaces. Calling it twice without an intervening clear lists
            // every item twice.
            RelatedContent.AddRange(_relatedContent);
        }

        public void SetChannels(IList<IChannel> channels)
        {
            // Null keeps the current channels. Otherwise the observable collection is cleared and
            // refilled, raising a reset and then one add per channel.
            if (channels == null)
            {
                return;
            }

            _otherChannelsInt.Clear();
            foreach (IChannel channel in channels)
            {
                _otherChannelsInt.Add(channel);
            }
        }

        /// <summary>
        /// Sets the locations by name
        /// </summary>
        /// <param name="locations">collection of locations to add for this entity</param>
        public void SetLocations(IList<ILocation> locations)
        {
            // Null keeps the current locations. Environment variables are expanded in place, as in
            // the constructor.
            if (locations == null)
            {
                return;
            }

            this.Locations = locations.ToArray();
            ExpandLocationVariables();
            // Recomputes the accessible location even if one was cached, so it always matches the
            // new list.
            SetFirstAccessibleLocation();
        }

        private void ExpandLocationVariables()
        {
            for (int i = 0; i < this.Locations.Length; i++)
            {
                if (this.Locations[i].Value != null)
                {
                    // Rewrites each Value in place with %VAR% references expanded. For example,
                    // %USERPROFILE%\Docs becomes the profile folder path. Null values are skipped,
                    // and undefined variables stay as written.
                    this.Locations[i].Value = System.Environment.ExpandEnvironmentVariables(this.Locations[i].Value);
                }
            }
        }

        /// <summary>
        /// Updates the Content and sets the id of the viewmode once it has been persisted
        /// </summary>
        /// <param name="content">the <see cref="IContent"/> that has been persisted</param>
        public void Update(IContent content)
        {
            // Unlike SetContent, this replaces Content outright instead of merging into it.
            // Locations are refreshed before the notifications below, so bindings read the new
            // state.
            this.Content = content;

            SetLocations(content.Locations);

            Id = content.Id;
            NotifyPropertyChanged("IsUrl");
            NotifyPropertyChanged("IsValidContentLocation");
            NotifyPropertyChanged("DownloadVisibility");
        }

        public void AddAvailableFlags(IList<IFlagConfiguration> flagConfigurations)
        {
            _flagsCanAdd.Clear();

            // Rebuilds the choice list from the configurations. With configurations X and Y where
            // only X is already applied, X comes back with InUse set and Y stays free.
            foreach (var flagConfig in flagConfigurations)
            {
                var newFlag = new FlagViewModel(flagConfig, AddFlagCommand, RemoveFlagCommand);

                if (_flags.Any(f => f.Value == newFlag.Value))
                {
                    newFlag.InUse = true;
                }
                _flagsCanAdd.Add(newFlag);
            }
        }

        public void SetFlag(IParameter param, ChannelViewModel channel)
        {
            // Adds a flag only when the channel has a configuration with the same Value; other
            // values are skipped. InUse on _flagsCanAdd is not updated here, because SetContent
            // runs AddAvailableFlags afterwards.
            var flagConfig = channel.FlagConfigurations.FirstOrDefault(x => x.Value == param.Value);

            if (flagConfig != null)
            {
                _flags.Add(new FlagViewModel(flagConfig, AddFlagCommand, RemoveFlagCommand));
            }
        }

        public void AddFlag(FlagViewModel flag)
        {
            // Only flags that exist among the choices are applied. The matching choice is marked
            // InUse, and the passed flag object is the one added to _flags.
            var flagConfig = _flagsCanAdd.FirstOrDefault(x => x.Value == flag.Value);
            if (flagConfig != null)
            {
                flagConfig.InUse = true;

                _flags.Add(flag);
            }
        }

        public void RemoveFlag(FlagViewModel flag)
        {
            // The choice is found and freed by Value. The flag itself is removed from _flags by
            // the collection's equality on the passed object.
            var flagFound = _flagsCanAdd.FirstOrDefault(x => x.Value == flag.Value);
            if (flagFound != null)
            {
                flagFound.InUse = false;

                _flags.Remove(flag);
            }
        }

        public void CancelThumbnailLoading()
        {
            // All three lazy properties must exist, as they do after the IContent constructor.
            this.FastBitmap.CancelLoading();
            this.LargePreview.CancelLoading();
            this.SmallPreview.CancelLoading();
        }

        public void ThumbnailTargetUpdated(System.Windows.Controls.Image image)
        {
            // The source must be a BitmapSource, because the cast is unchecked. A frozen bitmap is
            // stored immediately. An unfrozen one gets the shared handler and is stored when its
            // DownloadCompleted fires.
            if ((image != null) && image.Source != null)
            {
                var bitmap = (BitmapSource)image.Source;
                if (bitmap.IsFrozen)
                {
                    this.FastBitmap.Value = bitmap;
                    return;
                }

                bitmap.DownloadCompleted += this._thumbnailCompletedEventHandler;
            }
        }

        private void ContentViewModel_DownloadCompleted(object sender, EventArgs e)
        {
            // A null sender casts to null and is ignored. Otherwise the same delegate instance
            // that was added is removed, so each bitmap reports only once.
            var result = (BitmapSource)sender;

            if (result != null)
            {
                result.DownloadCompleted -= _thumbnailCompletedEventHandler;
                this.FastBitmap.Value = result;
            }
        }
        #endregion Helper Methods
        #region Download Methods

        public int CurrentProgress
        {
            get
            {
                return _currentProgress;
            }
            set
            {
                Set(ref _currentProgress, value);
            }
        }

        public string DownloadLocation
        {
            get { return _downloadLocation; }
            set
            {
                Set(ref _downloadLocation, value);
            }
        }

        public int Minimum
        {
            get
            {
                return _minimum;
            }
            set
            {
                Set(ref _minimum, value);
            }
        }

        public int Maximum
        {
            get
            {
                return _maximum;
            }
            set
            {
                Set(ref _maximum, value);
            }
        }

        public bool IsIndeterminate
        {
            get
            {
                return _isIndeterminate;
            }
            set
            {
                Set(ref _isIndeterminate, value);
            }
        }

        public long Size
        {
            get
            {
                return _size;
            }
            set
            {
                Set(ref _size, value);
            }
        }

        public bool IsDownloading
        {
            get
            {
                return _isDownloading;
            }
            set
            {
                Set(ref _isDownloading, value);
            }
        }

        public bool IsDownloadComplete
        {
            get
            {
                return _isDownloadComplete;
            }
            set
            {
                Set(ref _isDownloadComplete, value);
            }
        }
        #endregion Download Methods

        protected override void Dispose(bool isDisposing)
        {
            if (_disposed)
            {
                return;
            }

            // Stops pending thumbnail loads and drops the working related-content list before the
            // base class disposes.
            FastBitmap.CancelLoading();
            LargePreview.CancelLoading();
            SmallPreview.CancelLoading();
            _relatedContent.Clear();

            base.Dispose(isDisposing);
        }

        private bool OnIsPathGood(string path)
        {
            // Result starts at true, so with no subscriber every path passes. With several
            // subscribers, each one runs in turn on the same args, and the last one to set Result
            // decides.
            var args = new IsPathGoodEventArgs { Path = path, Result = true };
            IsPathGood?.Invoke(this, args);

            return args.Result;
        }

        

        public bool IsFilePathAccessible()
        {
            // True for a local file that has a location, for a navigable URL, or for a dynamic
            // path. Only Content is inspected; IsPathGood is never raised here.
            if (this.Content.HasLocation() && this.IsFilePath)
                return true;

            if (this.Content.IsNavigableUrl())
                return true;

            if (this.Content.IsDynamicPath)
                return true;

            return false;
        }

        public void ValidateContent()
        {
            // There are three outcomes. Content that is not accessible, not virtual and not
            // downloadable gets SetError(true, FileNotFound), but only if its first location's
            // value is not a valid URL. Virtual content gets SetError(false, ConfigurationNeeded).
            // Everything else gets SetError(false, FileNotFound).
            if (!IsFilePathAccessible() && !IsVirtualContent && !Content.IsDownloadable())
            {
                // With no locations or a null value, the comparison is null == false, which is
                // false, so no error is set.
                if (Locations.FirstOrDefault()?.Value?.IsValidUrl() == false)
                {
                    this.SetError(true, ContentValidationType.FileNotFound);
                }
            }
            else if (IsVirtualContent)
            {
                this.SetError(false, ContentValidationType.ConfigurationNeeded);
            }
            else
            {
                this.SetError(false, ContentValidationType.FileNotFound);
            }
        }

        public Boolean IsRPC
        {
            // A case-insensitive suffix test, so "Plan.RPC" counts. Title must not be null.
            get { return this.Title.ToLowerInvariant().EndsWith(".rpc"); }
        }

        private async Task<object> OnGetImage(ThumbnailType thumbnailType, CancellationToken token)
        {
            // Returns null at once if cancellation was already requested. Any cancellation during
            // the await is left to GetThumbnail.
            if (token.IsCancellationRequested)
            {
                return null;
            }

            var result = await this.Content.GetThumbnail(thumbnailType, token);                        

            // On success, the URL goes to SmallPreviewUrl for every thumbnail type and the bitmap
            // is returned. On failure, FileNotFound is set and null is returned.
            return result.Match(success =>
            {
                SmallPreviewUrl = success.Url;
                return success.Bitmap;
            },
            error =>
            {
                this.SetError(true, ContentValidationType.FileNotFound);
                return null;
            });
        }

        public async Task<object> OnGetPreviewImage(ThumbnailType thumbnailType, CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return null;
            }

            // Unlike OnGetImage, no error is set here. Whatever the provider returns, an image
            // object or a string, is returned unchanged.
            var previewImage = await this.Content.ThumbnailProvider.HandleAsync(this.Content, thumbnailType, token);

            // Only LargePreview records the string in LargePreviewUrl; LargePreviewLocal does not.
            if (thumbnailType == ThumbnailType.LargePreview && previewImage is string)
            {
                this.LargePreviewUrl = previewImage as string;
            }

            return previewImage;
        }

        private void SetParameters(IList<IParameter> parameters, ChannelViewModel channel, bool clear)
        {
            if (clear)
            {
                _parameters.Clear();
                _flags.Clear();
            }

            // Content keeps the same parameter objects, so the in-place expansion below also
            // changes what Content holds.
            this.Content.Parameters = parameters;

            foreach (IParameter param in parameters)
            {
                // A Flag parameter adds to _flags only when IsFlagged is set. It still gets its
                // own ParameterViewModel below.
                if (param.Key == "Flag" && this.IsFlagged)
                {
                    this.SetFlag(param, channel);
                }

                if (param.Key == "Location")
                {
                    // Location parameters of cloud-hosted content are skipped entirely and get no
                    // view model.
                    if(this.Content.IsCloudHosted())
                    {
                        continue;
                    }
                    param.Value = System.Environment.ExpandEnvironmentVariables(param.Value);
                }

                var parameter = ParameterViewModel.CreateParameterViewModel(param);

                // An exact, case-sensitive string match. C:\Data\a.txt and c:\data\a.txt would not
                // be marked as the index location.
                if (this.FirstAccessibleLocation != null && param.Key == "Location" && param.Value == this.FirstAccessibleLocation.Value)
                {
                    parameter.IsIndexLocation = true;
                }

                _parameters.Add(parameter);
            }

            NotifyPropertyChanged("Parameters");
        }

        /// <summary>
        /// Set once a download of the content has finished on this machine.
        /// </summary>
        public bool CachedInMachine { get; set; }

        /// <summary>
        /// Shows the small preview the content's thumbnail now names (a local file after a
        /// download) instead of asking the web provider.
        /// </summary>
        public void SetThumbnail()
        {
            UpdateThumbnail(true, "small");
            NotifyPropertyChanged(nameof(FastBitmap));
        }

        /// <summary>
        /// As SetThumbnail, for the large preview.
        /// </summary>
        public void SetLargePreview()
        {
            UpdateThumbnail(true, "large");
            NotifyPropertyChanged(nameof(LargePreview));
        }

        public override void UpdateThumbnail(bool skipWebProvider = false, string previewType = "small")
        {
            // previewType is read only when skipWebProvider is true. Without it, the normal
            // thumbnail is reloaded whatever previewType says.
            if (!skipWebProvider)
            {
                FastBitmap = new LazyProperty<object>(token =>
                {
                    return OnGetImage(ThumbnailType.Normal, token);
                });
            }
            else
            {
                // "small" swaps FastBitmap to the local small preview and "large" swaps
                // LargePreview to the local large preview. Any other string changes nothing. No
                // notification is raised here; SetThumbnail and SetLargePreview raise it.
                if (previewType == "small")
                {
                    FastBitmap = new LazyProperty<object>(token =>
                    {
                        return OnGetImage(ThumbnailType.SmallPreviewLocal, token);
                    });
                }
                else if (previewType == "large")
                {
                    LargePreview = new LazyProperty<object>(token =>
                    {
                        return OnGetPreviewImage(ThumbnailType.LargePreviewLocal, token);
                    });
                }
            }
        }

        /// <summary>
        /// Carries one image load's content, thumbnail kind, cancellation token and loaded bitmap.
        /// </summary>
        public class ImageLoadEventArgs
        {
            public Object Bitmap { get; set; }
            public IContent Content { get; set; }
            public ThumbnailType ThumbnailType { get; set; }
            public CancellationToken Token { get; set; }
        }

        /// <summary>
        /// Path holds the location value after environment-variable expansion, because locations
        /// are expanded before any check runs.
        /// </summary>
        public class IsPathGoodEventArgs
        {
            public string Path { get; set; }
            public bool Result { get; set; }
        }

    }
}
