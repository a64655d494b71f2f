/*
 * Search parameters: paging, an optional scroll continuation, a free-text query, a sort,
 * aggregation names and the accumulated Must clauses, filled in through SearchBodyExtensions.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace AVAIL.Infrastructure.Models
{
    public class SearchRequest
    {
        /// <summary>
        /// These Range attributes act only when a validator checks them; the constructor stores
        /// from and size exactly as given.
        /// </summary>
        [Range(1, 10000)]
        public int From { get; set; }
        
        [Range(1,200)]
        public int Size { get; set; }
        
        public string ScrollId { get; set; }
        
        public string Query { get; set; }
        
        public bool IsChannelSearch { get; set; }
        
        public SortDescriptor Sort { get; set; }
        
        public List<string> Aggregations { get; set; } = new List<string>();
        
        public List<QueryBase> Must { get; set; } = new List<QueryBase>();

        public SearchRequest(int from, int size, string scrollId = null)
        {
            From = from;
            Size = size;
            // Null, empty and the literal "START" all mean no scroll id: "START" becomes null,
            // while "abc" is kept.
            ScrollId = string.IsNullOrEmpty(scrollId) || scrollId.Equals("START") ? null : scrollId;
        }
    }
}
