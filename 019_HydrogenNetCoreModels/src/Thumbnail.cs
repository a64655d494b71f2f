/*
 * Holds the large and small preview strings for a content item, plus two per-type caches: one of
 * image objects and one of their URIs. CacheThumbnail writes both caches under the same key, and
 * GetCachedThumbnail relies on that. Copy moves the previews and cache entries onto a new instance
 * bound to other content. Merge overwrites them from another Thumbnail and ignores any other
 * IThumbnail type.
 */
using AVAIL.Infrastructure.Interfaces;
using Avail.Sync.Configuration.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
    [SyncObject("Thumbnail", "Id")]
    public class Thumbnail : DomainModel<Guid>, IThumbnail
    {
        #region Declarations

        /// <summary>
        /// Every write path adds the same keys to both dictionaries, so they stay aligned.
        /// </summary>
        private readonly Dictionary<ThumbnailType, object> _cachedThumbnails = new Dictionary<ThumbnailType, object>();
        private readonly Dictionary<ThumbnailType, string> _cachedUris = new Dictionary<ThumbnailType, string>(); 

        #endregion

        #region Properties

        /// <summary>
        /// Gets/sets the associated <see cref="Content" />.
        /// </summary>
        [SyncObject("Content", "Id")]
        [JsonIgnore]
        public virtual IContent Content { get; set; }

        public virtual string LargePreview { get; set; }

        public virtual string SmallPreview { get; set; }


        #endregion

        #region Constructors

        public Thumbnail() { }

        public Thumbnail(IContent content)
        {
            this.Content = content;
        }

        public Thumbnail(IContent content, string largePreview, string smallPreview) : this(content)
        {
            this.LargePreview = largePreview;
            this.SmallPreview = smallPreview;
        }

        #endregion

        #region Methods

        public IThumbnail Copy(IContent content)
        {
            var thumbnail = new Thumbnail(content, LargePreview, SmallPreview);

            // The new instance starts with empty caches, so Add cannot meet a duplicate key; the
            // same object references go into its dictionaries.
            foreach (var key in _cachedThumbnails)
            {
                thumbnail._cachedThumbnails.Add(key.Key, key.Value);
            }

            foreach (var key in _cachedUris)
            {
                thumbnail._cachedUris.Add(key.Key, key.Value);
            }

            return thumbnail;
        }

        /// <summary>
        /// Merges the <see cref="IThumbnail" /> to the existing instance.
        /// </summary>
        /// <param name="thumbnail">The <see cref="IThumbnail" /> to cache/merge.</param>
        public void Merge(IThumbnail thumbnail)
        {
            if (thumbnail == null)
            {
                return;
            }

            var thumb = thumbnail as Thumbnail;

            if (thumb == null)
            {
                return;
            }

            // The previews are overwritten even when the source's values are null.
            this.LargePreview = thumb.LargePreview;
            this.SmallPreview = thumb.SmallPreview;

            foreach (var key in thumb._cachedThumbnails)
            {
                // Indexer assignment replaces existing keys instead of throwing; keys found only
                // in this instance are kept.
                _cachedThumbnails[key.Key] = key.Value;
            }

            foreach (var key in thumb._cachedUris)
            {
                _cachedUris[key.Key] = key.Value;
            }
        }

        public void CacheThumbnail(ThumbnailType type, object thumbnail, string uri)
        {
            // Caching the same type twice keeps only the second image and URI in both
            // dictionaries.
            if (_cachedThumbnails.ContainsKey(type))
            {
                _cachedThumbnails[type] = thumbnail;
            }
            else
            {
                _cachedThumbnails.Add(type, thumbnail);
            }

            if (_cachedUris.ContainsKey(type))
            {
                _cachedUris[type] = uri;
            }
            else
            {
                _cachedUris.Add(type, uri);
            }
        }

        public bool GetCachedThumbnail(ThumbnailType type, out (object thumbnail, string uri) tup)
        {
            if (_cachedThumbnails.ContainsKey(type))
            {
                var image = _cachedThumbnails[type];
                // This lookup cannot miss, because every write adds the type to both dictionaries.
                var uri = _cachedUris[type];

                tup = (image, uri);
                return true;
            }

            // A cached null image also returns true with a null item, so callers should test the
            // return value.
            tup = (null, null);
            return false;
        }

        #endregion
    }
}
