/*
 * A bindable view model for one row of search results, built from a channel, channel group,
 * application, stored recent search or a plain query. Each specialised constructor chains through
 * SearchItem(string) to set Text, then writes the backing fields directly to choose an icon, a
 * SearchItemType and the command run on selection. Some constructors also attach an add-as-scope
 * or delete command and make its button visible. Public setters go through the inherited Set,
 * while the constructors mostly bypass it. The copy constructor copies every field.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using AVAIL.Infrastructure;

using Avail.Plugin;
using Avail.UI.Extensions;
using Avail.UI.Commands;

using System.Windows.Media.TextFormatting;

namespace Avail.UI.ViewModels
{
    public class SearchItem : ViewModelBase
    {
        /// <summary>
        /// True when Icon holds an image source, such as a preview URI or texture, rather than a
        /// symbolic name such as "Search", "Recent" or "Square".
        /// </summary>
        private bool _isImageIcon = false;

        /// <summary>
        /// Grey used for IconColor unless the channel-group constructor replaces it with the
        /// group's own colour.
        /// </summary>
        private static readonly string DEFAULT_ICON_BRUSH = "#a8a8a8";

        private ChannelViewModel _channel;
        private ChannelGroupViewModel _channelGroup;
        private ApplicationViewModel _application;

        private string _text = string.Empty;
        private string _icon = string.Empty;

        private System.Windows.Input.ICommand _searchCommand;
        private System.Windows.Input.ICommand _addAsScopeCommand;
        private System.Windows.Input.ICommand _deleteCommand;

        /// <summary>
        /// Parsed through the ToSolidColorBrush extension in each instance's field initializer, so
        /// every item gets its own brush value before any constructor body runs.
        /// </summary>
        private SolidColorBrush _iconColor = DEFAULT_ICON_BRUSH.ToSolidColorBrush();

        /// <summary>
        /// Collapsed by default. Only the channel and channel-group constructors make the
        /// add-as-scope action visible, and only the recent-search constructor shows delete.
        /// </summary>
        private Visibility _canSeeAddAsAscope = Visibility.Collapsed;
        private Visibility _canSeeDelete = Visibility.Collapsed;
        private Hydrogen.Net.Core.Models.RecentSearch _recentSearch;
        /// <summary>
        /// Defaults to the item's creation time in UTC. Only the recent-search constructor
        /// overwrites it with the stored search date.
        /// </summary>
        private DateTime _date = DateTime.UtcNow;
        private SearchItemType _itemType;
        private string _hoverText = string.Empty;

        public string Text
        {
            get => _text;
            set => Set(ref _text, value);
        }

        public string HoverText
        {
            get => _hoverText;
            set => Set(ref _hoverText, value);
        }

        public string Icon
        {
            get => _icon;
            set => Set(ref _icon, value);
        }

        public SolidColorBrush IconColor
        {
            get => _iconColor;
            set => Set(ref _iconColor, value);
        }

        public ICommand SearchCommand
        {
            get => _searchCommand;
            set => Set(ref _searchCommand, value);
        }

        public ICommand AddAsScopeCommand
        {
            get => _addAsScopeCommand;
            set => Set(ref _addAsScopeCommand, value);
        }

        public ICommand DeleteCommand
        {
            get => _deleteCommand;
            set => Set(ref _deleteCommand, value);
        }

        /// <summary>
        /// Has no backing field, so it always reflects the current ItemType. Ordering by it follows
        /// the enum's underlying integer values.
        /// </summary>
        public int ItemTypeSort
        {
            get => (int)ItemType;
        }

        public SearchItemType ItemType
        {
            get => _itemType;
            set => Set(ref _itemType, value);
        }

        public ChannelViewModel Channel
        {
            get => _channel;
            set => Set(ref _channel, value);
        }

        public ChannelGroupViewModel ChannelGroup
        {
            get => _channelGroup;
            set => Set(ref _channelGroup, value);
        }

        public ApplicationViewModel Application
        {
            get => _application;
            set => Set(ref _application, value);
        }

        public Hydrogen.Net.Core.Models.RecentSearch RecentSearch
        {
            get => _recentSearch;
            set => Set(ref _recentSearch, value);
        }

        public Visibility CanSeeDelete
        {
            get => _canSeeDelete;
            set => Set(ref _canSeeDelete, value);
        }

        public Visibility CanSeeAddAsScope
        {
            get => _canSeeAddAsAscope;
            set => Set(ref _canSeeAddAsAscope, value);
        }

        public bool IsImageIcon
        {
            get => _isImageIcon;
            set => Set(ref _isImageIcon, value);
        }

        public DateTime Date
        {
            get => _date;
            set => Set(ref _date, value);
        }

        public SearchItem() : base()
        {
        }

        /// <summary>
        /// Writes the field rather than Text, so setting the query goes through no Set call.
        /// </summary>
        public SearchItem(string query) : this()
        {
            _text = query;
        }

        /// <summary>
        /// The parameter string becomes Text. Channel is assigned last through its property setter,
        /// unlike the other fields.
        /// </summary>
        public SearchItem(ChannelViewModel channel, string parameter) : this(parameter)
        {
            _icon = "Search";
            _isImageIcon = false;
            _itemType = SearchItemType.ChannelParameter;

            _searchCommand = SearchCommands.SearchCommand;

            Channel = channel;
        }

        /// <summary>
        /// A null item throws as soon as item.Query is read in the chained call. The stored query
        /// becomes Text, and the item gets both search and delete commands.
        /// </summary>
        public SearchItem(Hydrogen.Net.Core.Models.RecentSearch item) : this(item.Query)
        {
            _recentSearch = item;

            _icon = "Recent";
            _isImageIcon = false;
            _itemType = SearchItemType.RecentSearch;

            _searchCommand = SearchCommands.SearchCommand;
            _deleteCommand = SearchCommands.DeleteRecentSearchCommand;
            _canSeeDelete = Visibility.Visible;

            _date = item.Date;

            // Guid.Empty means the search had no channel. Otherwise a minimal ChannelViewModel
            // carrying only Id and Name is created from the stored values.
            if (item.ChannelId != Guid.Empty)
            {
                Channel = new ChannelViewModel()
                {
                    Id = item.ChannelId,
                    Name = item.ChannelName
                };
            }
        }

        public SearchItem(ChannelViewModel channel) : this(channel.Name)
        {
            _channel = channel;
            _itemType = SearchItemType.Channel;

            _searchCommand = SearchCommands.NavigateToChannelCommand;
            _addAsScopeCommand = SearchCommands.AddAsScopeCommand;

            _canSeeAddAsAscope = Visibility.Visible;
            _isImageIcon = true;
            // Falls back to DefaultTexture when PreviewImageUri is null or empty. IsImageIcon
            // stays true either way, e.g. an empty preview URI still yields an image icon from the
            // texture.
            _icon = !string.IsNullOrEmpty(channel.PreviewImageUri) ? channel.PreviewImageUri : channel.DefaultTexture;
            _hoverText = "select to navigate to Channel or";
        }

        /// <summary>
        /// Uses the group's own GroupColor for the square glyph instead of the default grey.
        /// </summary>
        public SearchItem(ChannelGroupViewModel channelGroup) : this(channelGroup.GroupName)
        {
            _icon = "Square";
            _isImageIcon = false;
            _iconColor = channelGroup.GroupColor;
            _itemType = SearchItemType.ChannelGroup;
            _channelGroup = channelGroup;

            _searchCommand = SearchCommands.NavigateToChannelGroupCommand;
            _addAsScopeCommand = SearchCommands.AddAsScopeCommand;

            _canSeeAddAsAscope = Visibility.Visible;
            _hoverText = "select to navigate to Channel Group or";
        }

        public SearchItem(ApplicationViewModel application) : this(application.Title)
        {
            // Both lines apply the same emptiness test to application.Icon. A missing icon gives
            // the symbolic "Application" name with IsImageIcon false, while a present one gives
            // that value as an image.
            _icon = !string.IsNullOrEmpty(application.Icon) ? application.Icon : "Application";
            _isImageIcon = !string.IsNullOrEmpty(application.Icon);
            _itemType = SearchItemType.Application;
            _application = application;

            _searchCommand = SearchCommands.SearchCommand;
            _hoverText = "select to add as a scope";
        }

        /// <summary>
        /// Does not chain to the other constructors, so no defaults from them apply. Every field is
        /// copied from other, and reference-type members such as view models, brushes and commands
        /// end up shared between both items rather than duplicated.
        /// </summary>
        public SearchItem(SearchItem other)
        {
            _text = other.Text;
            _icon = other.Icon;

            _iconColor = other.IconColor;
            _itemType = other.ItemType;

            _hoverText = other.HoverText;

            _channelGroup = other.ChannelGroup;
            _channel = other.Channel;
            _application = other.Application;

            _recentSearch = other.RecentSearch;

            _date = other.Date;
            _isImageIcon = other.IsImageIcon;

            _searchCommand = other.SearchCommand;
            _addAsScopeCommand = other.AddAsScopeCommand;
            _deleteCommand = other.DeleteCommand;

            _canSeeAddAsAscope = other.CanSeeAddAsScope;
            _canSeeDelete = other.CanSeeDelete;
        }
    }
}
