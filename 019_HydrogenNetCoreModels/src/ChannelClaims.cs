/*
 * Holds a channel's permission claims as a list of Permission/Value pairs.
 */
using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
    public class ChannelClaims : IChannelClaims
    {
        /// <summary>
        /// The converter deserializes each interface element as a ChannelClaimsItem, since JSON
        /// cannot construct the interface itself.
        /// </summary>
        [JsonConverter(typeof(AVAIL.Infrastructure.ConcreteListTypeConverter<IChannelClaimItem, ChannelClaimsItem>))]
        public IList<IChannelClaimItem> ChannelClaimItems { get; set; }
        public ChannelClaims() { ChannelClaimItems = new List<IChannelClaimItem>();}
    }

    public class ChannelClaimsItem : IChannelClaimItem
    {
        [System.ComponentModel.DefaultValue("Permission")]
        public string Permission { get; set; }
        public string Value { get; set; }
    }
}
