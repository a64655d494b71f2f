/*
 * Names a channel by its id for indexing.
 */
using System;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
    public class IndexChannel : IIndexChannel
    {
        public virtual Guid Id { get; set; }
        public virtual string Name { get; set;}
    }
}
