/*
 * Bundles the inputs of one scan: the location, the destination channel, an Avaid, an index flag
 * and GoodPath.
 */
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
    public class ScanJob : IScanJob
    {
        public string Avaid { get; set; }

        public IChannel DestinationChannel { get; set; }

        public string LocationToScan { get; set; }

        public bool ProcessIndex { get; set; }

        public string GoodPath { get; set; }
    }
}
