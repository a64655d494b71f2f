/*
 * Channel summary with its id, name and content count.
 */
using System;

namespace AVAIL.Infrastructure.Models
{
    public class V2Channel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int ContentCount { get; set; }
    }
}
