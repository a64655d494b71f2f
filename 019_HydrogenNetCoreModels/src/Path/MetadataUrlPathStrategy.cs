/*
 * Derives a path from the content's owner metadata: the value of its WEB_URL entry, or, for one
 * fixed owner id, a large preview thumbnail from the content's thumbnail provider. CanHandle
 * computes and caches the path and succeeds when it is non-null, but always reports a null
 * location.
 */
using AVAIL.Infrastructure.Interfaces;
using System;
using System.Linq;
using System.Threading;

namespace Hydrogen.Net.Core.Models.Path
{
    internal class MetadataUrlPathStrategy : BrowsablePathStrategyBase
    {
        public MetadataUrlPathStrategy()
        {
        }
        public MetadataUrlPathStrategy(IContent content) : base(content)
        {
        }

        public override object Path
        {
            get
            {
                if (_path == null)
                {
                    _path = GetPath();
                }
                return _path;
            }
        }

        public override bool CanHandle(IContent content, out ILocation location)
        {
            location = null;

            //Lets cache the path now while it's fresh since next call is Path.
            _path = GetPath();

            return _path != null;
        }

        private object GetPath()
        {
            object ret = null;
            try
            {
                // Takes the first OwnersMetadata entry. With none, om is null and the result stays
                // null.
                OwnersMetadata om = _content.Metadata.FirstOrDefault<OwnersMetadata>();
                ret =
                    om?.Collection.FirstOrDefault(x => x.Key == "WEB_URL")?.Value;

                if (om?.Owner == "365311e3-32da-4d4a-9ff0-16a53cc7ddb3" && ret != null)
                {
                    // The asynchronous thumbnail call is waited on synchronously, and its result
                    // replaces the WEB_URL value.
                    System.Threading.Tasks.Task.Run(async () => {
                        ret = await _content.ThumbnailProvider
                            .HandleAsync(_content, ThumbnailType.LargePreview, CancellationToken.None); }).GetAwaiter().GetResult();
                }
            }
            catch
            {
            }

            // Any exception is swallowed, so the result is null, or the WEB_URL value when the
            // thumbnail call itself failed.
            return ret;
        }
    }
}
