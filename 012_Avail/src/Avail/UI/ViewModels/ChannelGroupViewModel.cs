/*
 * Wraps a stored channel group for display: its id, name, description, colors, dates, sort order,
 * member channels and applications. Values come from a ChannelGroup record, either in the
 * constructor or in UpdateViewModel. A missing background color is picked from a fixed palette,
 * and a missing text color is derived from the background for contrast. Other and All build the
 * two predefined groups, both with an empty Guid id. Double click, select and deselect are passed
 * out through static events shared by every instance.
 */
using Avail.UI.Commands;
using Avail.UI.Extensions;
using AVAIL.Infrastructure;
using Hydrogen.Net.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;
using static Avail.UI.ViewModels.ChannelDetailsViewModel;
using static Avail.UI.ViewModels.ChannelGroupViewModel;

namespace Avail.UI.ViewModels
{
    public class ChannelGroupViewModel : ListableViewModelBase
    {
        /// <summary>
        /// Palette for groups that arrive without a color; RandomColor picks one of its nine
        /// entries with equal chance.
        /// </summary>
        private static readonly List<string> _colorList = new List<string>() {
                        "#00a1a3",
                        "#8ad3dd",
                        "#007070",
                        "#F37D51",
                        "#f8b94e",
                        "#5596e6",
                        "#3D70B2",
                        "#f35b5f",
                        "#D0494C"
                    };

        #region Private Members
        private Guid _id;
        private string _name;
        private string _color;
        /// <summary>
        /// Text color used until a constructor sets one; the setter runs ValidateHex on every
        /// assigned value.
        /// </summary>
        private string _textColor = "#ffffff";
        private DateTime _dateCreated;
        private DateTime _dateModified;
        private AsyncObservableCollection<ChannelViewModel> _channels;
        private AsyncObservableCollection<ApplicationViewModel> _applications;
        private string _description = string.Empty;
        private bool _isExpanded = false;
        private bool _isSearchResult;
        /// <summary>
        /// -1 is the value until a ChannelGroup supplies a sort order.
        /// </summary>
        private int _sortOrder = -1;
        private bool _inUse;

        private bool _isLastItem = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Both collections are created here, and every other constructor chains to this one, so
        /// Channels and Applications start non-null.
        /// </summary>
        public ChannelGroupViewModel()
        {
            _channels = new AsyncObservableCollection<ChannelViewModel>();
            _applications = new AsyncObservableCollection<ApplicationViewModel>();
        }

        /// <summary>
        /// isSearchResult defaults to true, so callers pass false for groups that are not search
        /// results, as Other does.
        /// </summary>
        public ChannelGroupViewModel(ChannelGroup channelGroup, bool isSearchResult = true) : this()
        {
            this.ChannelGroup = channelGroup;
            Id = channelGroup.Id;
            GroupName = channelGroup.Name;
            Description = channelGroup.Description ?? string.Empty;
            // A group with no stored color gets a palette entry, so the same group can show a
            // different color each time it is loaded.
            Color = !string.IsNullOrEmpty(channelGroup.Color) ? channelGroup.Color : RandomColor();
            DateCreated = channelGroup.DateCreated;
            DateModified = channelGroup.DateModified;
            // Reads GroupColor, which converts the Color assigned just before, so Color must be
            // set first; that brush's color then decides the contrasting text color.
            TextColor = !string.IsNullOrEmpty(channelGroup.TextColor) ? channelGroup.TextColor : GroupColor.Color.ContrastTextColor();
            SortOrder = channelGroup.SortOrder;
            this.IsSearchResult = isSearchResult;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelGroupViewModel"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <remarks>
        /// This is a copy constructor and will clone the other instance.
        /// </remarks>
        public ChannelGroupViewModel(ChannelGroupViewModel other) : this()
        {
            // Only the ChannelGroup reference is shared; Channels and Applications start fresh and
            // empty rather than copied, and IsExpanded, InUse and IsLastItem keep their defaults.
            this.ChannelGroup = other.ChannelGroup;
            Id = other.Id;
            GroupName = other.GroupName;
            Description = other.Description;
            Color = other.Color;
            DateCreated = other.DateCreated;
            DateModified = other.DateModified;
            TextColor = other.TextColor;
            SortOrder = other.SortOrder;
            IsSearchResult = other.IsSearchResult;
        }

        #endregion

        #region Delegates

        public delegate void ChannelGroupDoubleClickHandler(object sender, ChannelGroupViewModel args);

        /// <summary>
        /// Static, so a handler added here hears double clicks from every group instance and stays
        /// registered until it is removed.
        /// </summary>
        public static event ChannelGroupDoubleClickHandler ChannelGroupDoubleClick;

        public delegate void OnChannelGroupDeselectedHandler(object sender, ChannelGroupViewModel args);

        public static event OnChannelGroupDeselectedHandler ChannelGroupDeselected;

        public delegate void OnChannelGroupSelectedHandler(object sender, ChannelGroupViewModel args);

        public static event OnChannelGroupSelectedHandler ChannelGroupSelected;

        #endregion

        #region Public Properties

        /// <summary>
        /// The data of the Channel Group prior to being copied into the VM for Binding
        /// </summary>
        public ChannelGroup ChannelGroup { get; set; }

        public Guid Id
        {
            get => _id;
            set => this.Set(ref _id, value);
        }

        public string GroupName
        {
            get => _name;
            set => this.Set(ref _name, value);
        }

        public string Description
        {
            get => _description;
            set => this.Set(ref _description, value);
        }

        public string Color
        {
            get => _color;
            set => this.Set(ref _color, value);
        }

        public string TextColor
        {
            get => _textColor;
            set
            {
                // ValidateHex takes the value by ref and can rewrite it before it is stored.
                ColorExtensions.ValidateHex(ref value);
                this.Set(ref _textColor, value);
            }
        }

        /// <summary>
        /// A new brush is built from the hex string on every read.
        /// </summary>
        public SolidColorBrush GroupTextColor => this.TextColor.ToSolidColorBrush();

        public SolidColorBrush GroupColor => this.Color.ToSolidColorBrush();

        public DateTime DateCreated
        {
            get => _dateCreated;
            set => this.Set(ref _dateCreated, value);
        }

        public DateTime DateModified
        {
            get => _dateModified;
            set => this.Set(ref _dateModified, value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => this.Set(ref _isExpanded, value);
        }

        public bool IsSearchResult
        {
            get => _isSearchResult;
            set => this.Set(ref _isSearchResult, value);
        }

        public int SortOrder
        {
            get => _sortOrder;
            set => this.Set(ref _sortOrder, value);
        }

        public bool InUse
        {
            get => _inUse;
            set => this.Set(ref _inUse, value);
        }

        /// <summary>
        /// Counts the Channels view models, not the stored ChannelGroup.Channels list that
        /// IsChannelInGroup checks.
        /// </summary>
        public int ChannelCount => this.Channels.Count;

        public AsyncObservableCollection<ChannelViewModel> Channels
        {
            get => _channels;
            set => this.Set(ref _channels, value);
        }

        public AsyncObservableCollection<ApplicationViewModel> Applications
        {
            get => _applications;
            set => this.Set(ref _applications, value);
        }

        public bool IsLastItem
        {
            get
            {
                return this._isLastItem;
            }
            set
            {
                this.Set(ref _isLastItem, value);
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Gets the double click command.
        /// </summary>
        public ICommand DoubleClickCommand => new RelayCommand<ChannelGroupViewModel>(OnDoubleClick);

        #endregion

        #region Public Methods

        /// <summary>
        /// Unlike the constructor, this keeps Id, SortOrder and IsSearchResult unchanged and copies
        /// Description as given; a missing color draws a new random palette entry again.
        /// </summary>
        public void UpdateViewModel(ChannelGroup group)
        {
            this.ChannelGroup = group;            
            GroupName = group.Name;
            Description = group.Description;
            Color = !string.IsNullOrEmpty(group.Color) ? group.Color : RandomColor();            
            DateCreated = group.DateCreated;
            DateModified = group.DateModified;
            TextColor = !string.IsNullOrEmpty(group.TextColor) ? group.TextColor : GroupColor.Color.ContrastTextColor();            
            NotifyChanges();
        }

        public bool IsChannelInGroup(ChannelViewModel channel)
        {

            // Requires ChannelGroup to be set; a channel matches when any channel in the stored
            // group has its id, its source channel id or its cloud channel id.
            return this.ChannelGroup.Channels.Any(x => x.Id == channel.Id || x.Id == channel.Channel.SourceChannelId || x.Id == channel.Channel.CloudChannelId);
        }

        /// <summary>
        /// Create a static reference to predefined channel groups
        /// </summary>
        /// <returns></returns>
        public static ChannelGroupViewModel Other()
        {
            // Built with isSearchResult false and no SortOrder, so it takes the record's default,
            // while All sets 0.
            return new ChannelGroupViewModel(new ChannelGroup()
            {
                Id = Guid.Empty,
                Name = "Other",
                Description = string.Empty,
                Color = "#262626",
                TextColor = "#ffffff",
                DateCreated = DateTime.Now,
                DateModified = DateTime.Now
            }, false);
        }

        /// <summary>
        /// Create a static reference to predefined channel groups
        /// </summary>
        /// <returns></returns>
        public static ChannelGroupViewModel All()
        {
            // Uses the default isSearchResult of true.
            return new ChannelGroupViewModel(new ChannelGroup()
            {
                Id = Guid.Empty,
                Name = "All",
                Description = string.Empty,
                Color = "#ffffff",
                TextColor = "#262626",
                DateCreated = DateTime.Now,
                DateModified = DateTime.Now,
                SortOrder = 0
            });
        }

        /// <summary>
        /// Decided by name alone, so any group whose GroupName is "All" counts, whatever its Id.
        /// </summary>
        public bool IsAll => GroupName == "All";

        /// <summary>
        /// Creates a random color for the represenatation of this channel group.
        /// </summary>
        /// <returns></returns>
        private string RandomColor()
        {
            // The seed is the clock's millisecond (0 to 999), and Next(Count) returns an index
            // from 0 to Count - 1, here 0 to 8.
            var instance = new Random(DateTime.Now.Millisecond);
            var randomNumber = instance.Next(_colorList.Count);
            return _colorList.ElementAt(randomNumber);
        }
        #endregion

        #region Command Methods
        private void OnDoubleClick(ChannelGroupViewModel channelGroupViewModel)
        {
            // Raises the static event with this instance as sender and the command's argument as
            // the group.
            ChannelGroupDoubleClick.Invoke(this, channelGroupViewModel);
        }

        public void OnSelect(ChannelGroupViewModel channelGroupViewModel)
        {
            // Public so views can call it directly; each call reaches every handler of the static
            // ChannelGroupSelected event.
            ChannelGroupSelected.Invoke(this, channelGroupViewModel);
        }

        public void OnDeselect(ChannelGroupViewModel channelGroupViewModel)
        {
            // Each call reaches every handler of the static ChannelGroupDeselected event, with
            // this instance as sender.
            ChannelGroupDeselected.Invoke(this, channelGroupViewModel);
        }
        #endregion
    }
}
