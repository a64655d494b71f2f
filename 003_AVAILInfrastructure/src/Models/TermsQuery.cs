/*
 * Terms clauses that match a named field against a list of string values. Each subclass fixes the
 * field name and converts Guid ids with Guid.ToString(), which gives the lowercase hyphenated
 * form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AVAIL.Infrastructure.Models
{
    public class TermsQuery : QueryBase
    {
        public string Field { get; set; }
        public List<string> Values { get; set; } = new List<string>();
    }
    
    public class ChannelTermsQuery : TermsQuery
    {
        public ChannelTermsQuery(IEnumerable<Guid> channelIds)
        {
            this.Field = "channels";
            // ToList runs the conversion at construction, so later changes to the source sequence
            // don't affect the query; a null sequence throws.
            Values = channelIds.Select(x => x.ToString()).ToList();
        }
        
        /// <summary>
        /// Single-id form used by AddChannel; it produces a one-value list.
        /// </summary>
        public ChannelTermsQuery(Guid channelId)
        {
            this.Field = "channels";
            Values = new List<string>{ channelId.ToString() };
        }
    }
    
    public class ChannelGroupTermsQuery : TermsQuery
    {
        public ChannelGroupTermsQuery(IEnumerable<Guid> channelGroupIds)
        {
            this.Field = "channelgroups";
            Values = channelGroupIds.Select(x => x.ToString()).ToList();
        }
    }
    
    public class AddinApplicationTermsQuery : TermsQuery
    {
        public AddinApplicationTermsQuery(IEnumerable<Guid> addinIds)
        {
            this.Field = "addins";
            Values = addinIds.Select(x => x.ToString()).ToList();
        }
    }
}
