/*
 * Record of a cached content file: its Id, its SHA-256 hash string and its path.
 */
using AVAIL.Infrastructure.Interfaces;
using System;

namespace Hydrogen.Net.Core.Models.Download
{
    public class ContentCacheItem : IContentCacheItem
    {
        public Guid Id { get; set; }

        public string SHA256Hash { get; set; }

        public string Path { get; set; }

    }
}
