using System;

using Newtonsoft.Json;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IThumbnail : IDomainModel<Guid>
    {
        /// <summary>
        /// Ignored in JSON because IContent.Thumbnail is serialized, and this back-reference would
        /// otherwise loop.
        /// </summary>
        [JsonIgnore]
        IContent Content { get; set; }

        string LargePreview { get; set; }

        string SmallPreview { get; set; }

        /// <summary>
        /// Returns a new thumbnail with the same previews under the given content.
        /// </summary>
        IThumbnail Copy(IContent content);

        /// <summary>
        /// Takes over the previews of the given thumbnail.
        /// </summary>
        void Merge(IThumbnail thumbnail);
    }
}
