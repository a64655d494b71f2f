using System;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// One stored location of a content item; an item can hold several through IContent.Locations.
    /// </summary>
    public interface ILocation : IDomainModel<Guid>
    {
        IContent Content { get; set; }

        string Value { get; set; }

        /// <summary>
        /// Returns a new location with the same Value under the given content.
        /// </summary>
        ILocation Copy(IContent content);
    }
}
