using System.ComponentModel;
using Avail.UI.Models;
using AVAIL.Infrastructure.Models;

namespace Avail.UI.Helpers
{
    /// <summary>
    /// The sort options the lists offer. Each read builds new instances, so a list can keep its
    /// own selection.
    /// </summary>
    public static class SortOptions
    {
        private static SortDirection[] Alphabetical => new[]
        {
            new SortDirection("A to Z", ListSortDirection.Ascending),
            new SortDirection("Z to A", ListSortDirection.Descending)
        };

        private static SortDirection[] Chronological => new[]
        {
            new SortDirection("Newest first", ListSortDirection.Descending),
            new SortDirection("Oldest first", ListSortDirection.Ascending)
        };

        public static SortOption NameSort => new SortOption("Name", "Name", new[] { SortDescriptor.DISPLAYNAME }, Alphabetical);

        public static SortOption AuthorSort => new SortOption("Author", "Author", new string[0], Alphabetical);

        public static SortOption DateCreatedSort => new SortOption("Date created", "DateCreated", new string[0], Chronological);

        public static SortOption DateCreatedContentSort => new SortOption("Date created", "DateCreated", new[] { SortDescriptor.DATECREATED }, Chronological);

        public static SortOption DateModifiedSort => new SortOption("Date modified", "DateModified", new[] { SortDescriptor.DATEMODIFIED }, Chronological);

        public static SortOption RelevanceSort => new SortOption("Relevance", "Relevance", new[] { SortDescriptor.RELEVANCE }, new[] { new SortDirection("Most relevant first", ListSortDirection.Ascending) });

        public static SortOption TargetChannelSort => new SortOption("Target channel", "TargetChannel.Name", new string[0], Alphabetical);
    }
}
