/*
 * Converts content and its parts into index models. Content.Transform copies the scalar fields and
 * calls the thumbnail, channel, location and parameter transforms. The list overloads return an
 * empty list for null input and drop any item whose transform throws, while the single-item
 * overloads throw NullReferenceException on null. A failure anywhere inside one content, such as a
 * null Thumbnail, therefore drops that whole content from the list result instead of failing the
 * call.
 */
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Hydrogen.Net.Core.Extensions
{
    public static class IndexingExtension
    {
        public static IList<IIndexContent> Transform(this IList<IContent> @this)
        {
            // Created before the null check, so callers get an empty list rather than null.
            List<IIndexContent> list = new List<IIndexContent>();

            if (@this == null)
            {
                return list;
            }


            foreach (var item in @this)
            {
                // Any exception is swallowed and the item skipped. For example, three contents
                // where the second has no thumbnail yield a two-item list.
                try
                {
                    list.Add(item.Transform());
                }
                catch (Exception)
                {

                }
            }

            return list;
        }

        public static IIndexContent Transform(this IContent @this)
        {
            if (@this == null)
            {
                throw new NullReferenceException("Cannot transform Content to IndexContent");
            }

            // The thumbnail is required because its transform throws on null, whereas null
            // Channels, Locations or Parameters lists simply become empty lists.
            return new IndexContent
            {
                Id = @this.Id,
                AccountId = @this.AccountId,
                SHA256Hash = @this.SHA256Hash,

                DateCreated = @this.DateCreated,
                DateModified = @this.DateModified,

                Title = @this.Title,
                Metadata = @this.Metadata,
                Thumbnail = @this.Thumbnail.Transform(),

                ChannelsToAdd = @this.Channels.Transform(),
                Locations = @this.Locations.Transform(),
                TagsToAdd = @this.Parameters.Transform()
            };
        }

        public static IList<IIndexChannel> Transform(this IList<IChannel> @this)
        {
            var list = new List<IIndexChannel>();

            if (@this == null)
            {
                return list;
            }

            foreach (var item in @this)
            {
                try
                {
                    list.Add(item.Transform());
                }
                catch (Exception)
                {

                }
            }

            return list;
        }

        public static IIndexChannel Transform(this IChannel @this)
        {
            if (@this == null)
            {
                throw new NullReferenceException("Cannot transform Channel to IndexChannel");
            }

            // Only Id and Name are carried into the index channel.
            return new IndexChannel
            {
                Id = @this.Id,
                Name = @this.Name
            };
        }

        public static IList<IIndexLocation> Transform(this IList<ILocation> @this)
        {
            List<IIndexLocation> list = new List<IIndexLocation>();

            if (@this == null)
            {
                return list;
            }


            foreach (var item in @this)
            {
                try
                {
                    list.Add(item.Transform());
                }
                catch (Exception)
                {

                }
            }

            return list;
        }

        public static IIndexLocation Transform(this ILocation @this)
        {
            if (@this == null)
            {
                throw new NullReferenceException("Cannot transform Location to IndexLocation");
            }

            // Only the location's Value is kept.
            return new IndexLocation
            {
                Value = @this.Value
            };
        }

        public static IList<IIndexTag> Transform(this IList<IParameter> @this)
        {
            var list = new List<IIndexTag>();

            if(@this == null)
            {
                return list;
            }          

            // Parameters keyed exactly "Location", compared case-sensitively, are left out of the
            // tags. The filter reads Key before the try block, so a null entry throws out of this
            // method instead of being skipped.
            foreach (var item in @this.Where(x => x.Key != "Location"))
            {
                try
                {
                    list.Add(item.Transform());
                }
                catch (Exception)
                {

                }
            }

            return list;
        }

        public static IIndexTag Transform(this IParameter @this)
        {
            if (@this == null)
            {
                throw new NullReferenceException("Cannot transform Parameter to IndexTag");
            }

            return new IndexTag
            {
                Key = @this.Key,
                Value = @this.Value
            };
        }

        public static IIndexThumbnail Transform(this IThumbnail @this)
        {
            if (@this == null)
            {
                throw new NullReferenceException("Cannot transform Parameter to IndexTag");
            }

            return new IndexThumbnail
            {
                SmallPreview = @this.SmallPreview,
                LargePreview = @this.LargePreview
            };
        }
    }
}
