/*
 * Entity holding one location string for a content item. Content is left out of JSON, and Copy
 * makes a new Location with the same Value for another content item.
 */
using System;
using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;
using Avail.Sync.Configuration.Attributes;

namespace Hydrogen.Net.Core.Models
{
    [SyncObject("Location", "Id")]
    public class Location : DomainModel<Guid>, ILocation, IIndexLocation
    {
        public Location() : base()
        {
        }
        /// <summary>
        /// This constructor implicitly runs base(), so both dates are stamped now and Id stays
        /// Guid.Empty. A copy made this way therefore never shares the source's Id.
        /// </summary>
        public Location(IContent content, string location)
        {
            Content = content;
            Value = location;
        }

        public virtual string Value { get; set; }

        [SyncObject("Content", "Id")]
        [JsonIgnore]
        public virtual IContent Content { get; set; }

        public ILocation Copy(IContent content)
        {
            return new Location(content, Value);
        }
    }

}
