/*
 * Describes one search scope shown as a removable tag: a channel, a channel group, an application
 * or plain text. Each constructor fills the text, colors and icon for its kind and records the
 * kind in SearchScopeType. The constructors write fields directly, so the hex check in the Color
 * and TextColor setters applies only to later assignments. ScopeColor and ScopeTextColor turn the
 * stored hex strings into brushes on each read.
 */
using System.Windows;
using System.Windows.Media;
using Avail.UI.Extensions;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Models;

namespace Avail.UI.ViewModels
{
    public class SearchScopeViewModel : ViewModelBase
    {
        private string _scopeText = string.Empty;
        /// <summary>
        /// Default background and text colors for scopes that do not bring their own, such as
        /// channel, application and text scopes.
        /// </summary>
        private string _color = "#eaeaea";
        private string _textColor = "#515151";
        private string _icon;
        private ChannelViewModel _channel;
        private ChannelGroupViewModel _channelGroup;
        private ApplicationViewModel _application;
        /// <summary>
        /// Left at the enum default, which is Visibility.Visible, except in the text constructor,
        /// which sets it from canRemove.
        /// </summary>
        private Visibility _canRemove;
        private SearchScopeType _searchScopeType;
        private bool _isHighlighted;

        public SearchScopeViewModel()
        {
        }

        /// <summary>
        /// _color must be assigned before _textColor, since the fallback text color is computed
        /// from ScopeColor, which reads the color just stored.
        /// </summary>
        public SearchScopeViewModel(ChannelGroupViewModel channelGroup)
        {
            _channelGroup = channelGroup;
            _scopeText = "in " + channelGroup.ChannelGroup.Name;
            _color = channelGroup.Color;
            // An empty or null group text color is replaced by a color chosen to contrast with the
            // group's background.
            _textColor = !string.IsNullOrEmpty(channelGroup.ChannelGroup.TextColor) ? channelGroup.ChannelGroup.TextColor : ScopeColor.Color.ContrastTextColor();
            _searchScopeType = SearchScopeType.ChannelGroup;
        }

        public SearchScopeViewModel(ApplicationViewModel application)
        {
            _application = application;
            _scopeText = "from " + application.Title;
            _icon = application.Icon;
            _searchScopeType = SearchScopeType.Application;
        }

        public SearchScopeViewModel(ChannelViewModel channel)
        {
            _channel = channel;
            _scopeText = "in " + channel.Name;
            _searchScopeType = SearchScopeType.Channel;
        }

        public SearchScopeViewModel(string text, bool canRemove, SearchScopeType searchScopeType)
        {
            _scopeText = text ?? "";
            _canRemove = canRemove ? Visibility.Visible : Visibility.Collapsed;
            _searchScopeType = searchScopeType;
        }

        /// <summary>
        /// Only channel and channel-group items change the defaults. Any other item type leaves the
        /// default colors, no scope text and the default scope type. The group branch here takes
        /// its text color from the group view model rather than from its ChannelGroup model.
        /// </summary>
        public SearchScopeViewModel(SearchItem item)
        {
            if (item.ItemType == SearchItemType.Channel)
            {
                _channel = item.Channel;
                _scopeText = "in " + item.Channel.Name;
                _searchScopeType = SearchScopeType.Channel;
            }

            if (item.ItemType == SearchItemType.ChannelGroup)
            {
                _channelGroup = item.ChannelGroup;
                _scopeText = "in " + item.ChannelGroup.ChannelGroup.Name;
                _color = item.ChannelGroup.Color;
                _textColor = !string.IsNullOrEmpty(item.ChannelGroup.TextColor) ? item.ChannelGroup.TextColor : ScopeColor.Color.ContrastTextColor();
                _searchScopeType = SearchScopeType.ChannelGroup;
            }
        }

        public string ScopeText
        {
            get { return _scopeText; }
            set { Set(ref _scopeText, value); }
        }

        /// <summary>
        /// ValidateHex receives the value by reference before Set, so whatever value it leaves is
        /// the one stored.
        /// </summary>
        public string Color
        {
            get { return _color; }
            set
            {
                ColorExtensions.ValidateHex(ref value);
                Set(ref _color, value);
            }
        }

        public string TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                ColorExtensions.ValidateHex(ref value);
                Set(ref _textColor, value);
            }
        }

        /// <summary>
        /// Builds a new brush from the stored hex string on each read.
        /// </summary>
        public SolidColorBrush ScopeTextColor
        {
            get { return TextColor.ToSolidColorBrush(); }
        }

        public SolidColorBrush ScopeColor
        {
            get { return Color.ToSolidColorBrush(); }
        }

        public string Icon
        {
            get { return _icon; }
            set { Set(ref _icon, value); }
        }

        public ChannelGroupViewModel ChannelGroup
        {
            get { return _channelGroup; }
            set { Set(ref _channelGroup, value); }
        }

        public ApplicationViewModel Application
        {
            get { return _application; }
            set { Set(ref _application, value); }
        }

        public ChannelViewModel Channel
        {
            get { return _channel; }
            set { Set(ref _channel, value); }
        }

        public Visibility CanRemove
        {
            get { return _canRemove; }
            set { Set(ref _canRemove, value); }
        }

        public SearchScopeType SearchScopeType
        {
            get { return _searchScopeType; }
            set { Set(ref _searchScopeType, value); }
        }

        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set { Set(ref _isHighlighted, value); }
        }
    }
}
