using System;
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// Represents the response expected for the changes made on channels
    /// </summary>
    public class ChannelChangeItems
    {
        /// <summary>
        /// The total number of Changes made since the requested date
        /// </summary>
        /// <value>The total.</value>
        public int Total { get; set; }

        /// <summary>
        /// The list of actual changes made.
        /// </summary>
        /// <value>The changes.</value>
        public List<ChangeItem> Changes{get;set;}

        /// <summary>
        /// Empty 
        /// </summary>
        public ChannelChangeItems() 
        { 
            Changes = new List<ChangeItem>(); 
        }

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="total">Total.</param>
        /// <param name="changes">Changes.</param>
        public ChannelChangeItems(int total, List<ChangeItem> changes)
        {
            // A negative total is rejected, but the total is not checked against the number of
            // changes, so it may be larger than the list when results are paged.
            if (total < 0)
            {
                throw new ArgumentOutOfRangeException("total", "Total must be >= zero");
            }
            this.Total = total;
            // Null changes are rejected here, while the empty constructor supplies an empty list,
            // so Changes is never null after construction.
            this.Changes = changes ?? throw new ArgumentNullException("changes");
        }
    }
}
