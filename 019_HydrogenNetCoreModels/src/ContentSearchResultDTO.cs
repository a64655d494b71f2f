/*
 * Holds one page of content search results along with related tags and channels. The constructor
 * starts all three lists empty, so callers can add to them without null checks.
 */
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
    public class ContentSearchResultDTO
    {
        public ContentSearchResultDTO() {
            Results = new List<Content>();
            Tags = new List<Parameter>();
            Channels = new List<Channel>();
      }
        public int Page { get; set; }
        public int PageSize { get; set; }
        
        public int ResultSize { get; set; }
        
        public List<Content> Results { get; set; }
        
        public string PagingState { get; set; }
        public List<Parameter> Tags { get; set; }
        public List<Channel> Channels { get; set; }
    }
}
