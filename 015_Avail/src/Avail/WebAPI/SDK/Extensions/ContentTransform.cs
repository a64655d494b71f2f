/*
 * Converts v2 content, channel and tag models into the `Content`, `Channel` and `Parameter` types
 * used elsewhere. The single-content `Transform` copies scalar fields and builds one location. It
 * adds a thumbnail only when both previews are present, then delegates tags and channels to the
 * list overloads. List overloads return an empty list for a null source where they check for it.
 * Null single items map to null, and how that null is handled differs between the tag list and the
 * channel list.
 */
using System.Collections.Generic;
using Hydrogen.Net.Core.Models;
using AVAIL.Infrastructure.Models;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.WebAPI.SDK.Extensions
{
    public static class ContentTransform
    {
        /// <summary>
        /// A null source gives an empty list, not null. A null element becomes a null entry,
        /// because the single overload returns null for it.
        /// </summary>
        public static IEnumerable<Content> Transform(this IEnumerable<V2Content> source)
        {
            var retVal = new List<Content>();

            if (source == null) return retVal;

            foreach (var content in source)
                retVal.Add(Transform(content));

            return retVal;
        }

        /// <summary>
        /// Returns null for null input. Nullable source values fall back to their type's default
        /// through `GetValueOrDefault`.
        /// </summary>
        public static Content Transform(this V2Content source)
        {
            if (source is null) return null;

            var location = source.Location;

            var result = new Content
            {
                Id = source.Id,
                DateCreated = source.DateCreated.GetValueOrDefault(),
                DateModified = source.DateModified.GetValueOrDefault(),
                AccountId = source.AccountId,
                Avaid = source.Id.ToString(),
                SHA256Hash = source.Hash,
                Title = source.Name,
                DisplayTitle = source.DisplayName,
                IsFlagged = source.IsFlagged,
                HasRelatedContent = source.HasRelatedContent,
                SourceChannelId = source.SourceChannelId.GetValueOrDefault(),
                IndexPath = location.Value,
                IsDynamicPath = source.IsDynamicPath,

                Locations = new List<ILocation>
                {
                    new Hydrogen.Net.Core.Models.Location
                    {
                        Value = location.Value,
                    },
                },
            };

            // A thumbnail is set only when both the large and small preview values are non-empty.
            // If either is empty, `Thumbnail` keeps its default.
            if (source.Images != null)
                if (!string.IsNullOrEmpty(source.Images.LargePreview.Value) && !string.IsNullOrEmpty(source.Images.SmallPreview.Value))
                    result.Thumbnail = new Hydrogen.Net.Core.Models.Thumbnail
                    {
                        LargePreview = source.Images.LargePreview.Value,
                        SmallPreview = source.Images.SmallPreview.Value,
                    };

            result.Metadata = source.Metadata;

            // Tags become `Parameters` and channels become `Channels` through the list overloads
            // of this class.
            result.Parameters = Transform(source.Tags);
            result.Channels = Transform(source.Channels);

            return result;
        }

        /// <summary>
        /// Null channels in the sequence are dropped, so three inputs with one null give two
        /// channels. Unlike the tag list overload, this one does not check for a null sequence.
        /// </summary>
        public static IList<IChannel> Transform(this IEnumerable<AVAIL.Infrastructure.Models.V2Channel> sourceObjs)
        {
            IList<IChannel> toRetVal = new List<IChannel>();

            foreach (AVAIL.Infrastructure.Models.V2Channel sourceChannel in sourceObjs)
            {
                Hydrogen.Net.Core.Models.Channel newChannel = Transform(sourceChannel);

                if (newChannel != null)
                {
                    toRetVal.Add(newChannel);
                }
            }

            return toRetVal;
        }

        /// <summary>
        /// Copies only `Id`, `Name` and `ContentCount`, and returns null when the source is null.
        /// </summary>
        public static Hydrogen.Net.Core.Models.Channel Transform(this AVAIL.Infrastructure.Models.V2Channel sourceObj)
        {
            Hydrogen.Net.Core.Models.Channel toRetVal = null;

            if (sourceObj != null)
            {
                toRetVal = new Hydrogen.Net.Core.Models.Channel();

                toRetVal.Id = sourceObj.Id;
                toRetVal.Name = sourceObj.Name;
                toRetVal.ContentCount = sourceObj.ContentCount;
            }

            return toRetVal;
        }

        /// <summary>
        /// Maps the tag's key and value onto a parameter and keeps its content count.
        /// </summary>
        public static Hydrogen.Net.Core.Models.Parameter Transform(this AVAIL.Infrastructure.Models.V2Tag source)
        {
            if (source is null) return null;

            return new Hydrogen.Net.Core.Models.Parameter
            {
                Key = source.Key,
                Value = source.Value,
                ContentCount = source.ContentCount,
            };
        }

        /// <summary>
        /// Keeps null entries, unlike the channel overload. For example, tags `[t, null]` give a
        /// two-item list whose second item is null.
        /// </summary>
        public static IList<IParameter> Transform(this IEnumerable<AVAIL.Infrastructure.Models.V2Tag> source)
        {
            var retVal = new List<IParameter>();

            if (source == null) return retVal;

            foreach (var tag in source)
                retVal.Add(Transform(tag));

            return retVal;
        }
    }
}
