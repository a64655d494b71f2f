/*
 * Search response shape: a page of V2Content, a total count, a scroll id for continuing, and
 * channel and tag aggregations.
 */
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Models
{
    public class SearchResult
    {
        /// <summary>
        /// Results and both aggregation lists default to empty, but Aggregations itself has no
        /// default and stays null unless set.
        /// </summary>
        public IEnumerable<V2Content> Results { get; set; } = new List<V2Content>();
        public uint Total { get; set; }
        public string ScrollId { get; set; }
        public SearchResultAggregations Aggregations { get; set; }
    }
    
    public class SearchResultAggregations
    {
        public IEnumerable<V2Channel> Channels { get; set; } = new List<V2Channel>();
        public IEnumerable<V2Tag> Tags { get; set; } = new List<V2Tag>();
    }
}
