/*
 * Presents a saved search: its id, query text and the channel it was made in.
 */
using System;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using RecentSearch = Hydrogen.Net.Core.Models.RecentSearch;

namespace Avail.UI.ViewModels
{
    public class RecentSearchViewModel : ViewModelBase
    {
        public string Id
        {
            get => _id;
            set => Set(ref _id, value);
        }

        public string Text
        {
            get => _text;
            set => Set(ref _text, value);
        }

        /// <summary>
        /// Gets or sets the name of the <see cref="IChannel"/> that the <see cref="RecentSearch"/> was created within.
        /// </summary>
        public string ChannelName
        {
            get => _channelName;
            set => Set(ref _channelName, value);
        }

        /// <summary>
        /// Unlike the other properties it writes its field directly rather than through Set.
        /// </summary>
        public Guid ChannelId
        {
            get => _channelId;
            set => _channelId = value;
        }

        private string _id;
        private string _text;
        private string _channelName;
        private Guid _channelId;

        public RecentSearchViewModel() { }

        /// <summary>
        /// ChannelName may be left null when only the channel's id is known.
        /// </summary>
        public RecentSearchViewModel(string id, string text, Guid channelId, string channelName = null) : this()
        {
            Id = id;
            Text = text;
            ChannelName = channelName;
            ChannelId = channelId;
        }

        /// <summary>
        /// Maps the search's Query to Text and takes the id and name from the channel; both
        /// arguments must be non-null, since they are read before the body runs.
        /// </summary>
        public RecentSearchViewModel(IChannel channel, RecentSearch recentSearch) : this(recentSearch.Id, recentSearch.Query, channel.Id, channel.Name)
        {
        }
    }
}
