/*
 * Extends a content search result with the channels it spans.
 */
using AVAIL.Infrastructure.Interfaces;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
    public class CrossChannelSearchResult : ContentSearchResult, ICrossChannelSearchResult
    {
        /// <summary>
        /// Paging values and results are copied from the given result; a null argument throws
        /// before any field is set.
        /// </summary>
        public CrossChannelSearchResult(ContentSearchResult searchResults, IList<IChannel> channels) :
            base(searchResults.Page, searchResults.PageSize, searchResults.ResultSize, searchResults.Results, searchResults.PagingState)
        {
            this.Channels = channels;
        }
        public IList<IChannel> Channels { get; private set; }

    }
}
