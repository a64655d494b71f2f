namespace Avail.Sync.DataStore.RefData
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// The segment status refdata static object.
    /// </summary>
    public sealed class SegmentStatus
    {
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public static ReadOnlyObservableCollection<RefData<SegmentStatus>> Items;

        /// <summary>
        /// The itemsPrivate.
        /// </summary>
        private static ObservableCollection<RefData<SegmentStatus>> itemsPrivate = new ObservableCollection<RefData<SegmentStatus>>();

        /// <summary>
        /// The new.
        /// </summary>
        public static readonly RefData<SegmentStatus> New;

        /// <summary>
        /// The rejected.
        /// </summary>
        public static readonly RefData<SegmentStatus> Rejected;

        /// <summary>
        /// The pending.
        /// </summary>
        public static readonly RefData<SegmentStatus> Pending;

        /// <summary>
        /// The failed.
        /// </summary>
        public static readonly RefData<SegmentStatus> Failed;

        /// <summary>
        /// The conflict.
        /// </summary>
        public static readonly RefData<SegmentStatus> Conflict;

        /// <summary>
        /// The processing.
        /// </summary>
        public static readonly RefData<SegmentStatus> Processing;

        /// <summary>
        /// The building transmit.
        /// </summary>
        public static readonly RefData<SegmentStatus> BuildingTransmit;

        /// <summary>
        /// Initializes static members of the <see cref="SegmentStatus"/> class.
        /// </summary>
        static SegmentStatus()
        {
            // Items wraps itemsPrivate rather than copying it. It is created first and still shows
            // every entry added below. Callers can read and observe it but cannot add or remove
            // entries.
            Items = new ReadOnlyObservableCollection<RefData<SegmentStatus>>(itemsPrivate);

            // Each key must equal the stored row key in the database. Parse matches only on this
            // key, so changing a value here breaks lookups of existing rows.
            New = new RefData<SegmentStatus>(Guid.Parse("130E5242-830D-E611-B7D8-000C29EC5F0A"), "New");
            // Adding an entry to itemsPrivate is what makes it visible through Items and findable
            // by Parse. A field that is not added here is missed by both.
            itemsPrivate.Add(New);

            Rejected = new RefData<SegmentStatus>(Guid.Parse("0D0E5242-830D-E611-B7D8-000C29EC5F0A"), "Rejected");
            itemsPrivate.Add(Rejected);

            Pending = new RefData<SegmentStatus>(Guid.Parse("0F0E5242-830D-E611-B7D8-000C29EC5F0A"), "Pending");
            itemsPrivate.Add(Pending);

            Failed = new RefData<SegmentStatus>(Guid.Parse("0E0E5242-830D-E611-B7D8-000C29EC5F0A"), "Failed");
            itemsPrivate.Add(Failed);

            Conflict = new RefData<SegmentStatus>(Guid.Parse("110E5242-830D-E611-B7D8-000C29EC5F0A"), "Conflict");
            itemsPrivate.Add(Conflict);

            Processing = new RefData<SegmentStatus>(Guid.Parse("120E5242-830D-E611-B7D8-000C29EC5F0A"), "Processing");
            itemsPrivate.Add(Processing);

            BuildingTransmit = new RefData<SegmentStatus>(Guid.Parse("100E5242-830D-E611-B7D8-000C29EC5F0A"), "BuildingTransmit");
            itemsPrivate.Add(BuildingTransmit);
        }

        /// <summary>
        /// Parses the specified id into a segment status.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>The value</returns>
        public static RefData<SegmentStatus> Parse(Guid id)
        {
            // Returns null when no entry has the given key, Guid.Empty included, so callers must
            // check the result. The search is linear, in the order the entries were added above.
            return itemsPrivate.FirstOrDefault(item => item.DatabaseKey == id);
        }
    }
}
