using System.Collections.Generic;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.Models
{
    /// <summary>
    /// One loaded page of a content or channel search: the items, the total result size, the
    /// paging state for the next request and the tag values of the results.
    /// </summary>
    public class PageInformation
    {
        public IAdvancedContentSearchResult Result { get; set; }

        public IList<IContent> PageOfContent { get; set; }

        public IList<IChannel> PageOfChannels { get; set; }

        public int ResultSize { get; set; }

        public string PagingState { get; set; }

        public IList<IParameter> TagValues { get; set; }
    }
}
