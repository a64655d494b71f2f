namespace Avail.Sync.DataStore.RefData
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// The segment type refdata static object.
    /// </summary>
    public sealed class SegmentType
    {
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public static ReadOnlyObservableCollection<RefData<SegmentType>> Items;

        /// <summary>
        /// The refdata items
        /// </summary>
        private static ObservableCollection<RefData<SegmentType>> itemsPrivate = new ObservableCollection<RefData<SegmentType>>();

        /// <summary>
        /// The change.
        /// </summary>
        public static readonly RefData<SegmentType> Change;

        /// <summary>
        /// The inventory.
        /// </summary>
        public static readonly RefData<SegmentType> Inventory;

        /// <summary>
        /// The register.
        /// </summary>
        public static readonly RefData<SegmentType> Register;

        /// <summary>
        /// The Un register.
        /// </summary>
        public static readonly RefData<SegmentType> UnRegister;

        /// <summary>
        /// The End of sequence.
        /// </summary>
        public static readonly RefData<SegmentType> EndOfSequence;

        /// <summary>
        /// The beginning of file.
        /// </summary>
        public static readonly RefData<SegmentType> BeginningOfFile;

        /// <summary>
        /// The end of file.
        /// </summary>
        public static readonly RefData<SegmentType> EndOfFile;

        /// <summary>
        /// The identity.
        /// </summary>
        public static readonly RefData<SegmentType> Identity;

        /// <summary>
        /// Initializes static members of the <see cref="SegmentType"/> class.
        /// </summary>
        static SegmentType()
        {
            // Items wraps itemsPrivate rather than copying it. Entries added afterwards in this
            // constructor appear in it, and callers cannot change it through Items.
            Items = new ReadOnlyObservableCollection<RefData<SegmentType>>(itemsPrivate);

            // Each key must equal the stored row key in the database. Parse matches only on this
            // key, so these values must stay fixed once rows refer to them.
            Change = new RefData<SegmentType>(Guid.Parse("9E5B23B5-840D-E611-B7D8-000C29EC5F0A"), "Change");
            // Adding an entry to itemsPrivate is what makes it visible through Items and findable
            // by Parse. The order of the adds is the order Parse searches in.
            itemsPrivate.Add(Change);

            Inventory = new RefData<SegmentType>(Guid.Parse("A05B23B5-840D-E611-B7D8-000C29EC5F0A"), "Inventory");
            itemsPrivate.Add(Inventory);

            Register = new RefData<SegmentType>(Guid.Parse("9D5B23B5-840D-E611-B7D8-000C29EC5F0A"), "Register");
            itemsPrivate.Add(Register);

            UnRegister = new RefData<SegmentType>(Guid.Parse("9F5B23B5-840D-E611-B7D8-000C29EC5F0A"), "UnRegister");
            itemsPrivate.Add(UnRegister);

            EndOfSequence = new RefData<SegmentType>(Guid.Parse("A15B23B5-840D-E611-B7D8-000C29EC5F0A"), "EndOfSequence");
            itemsPrivate.Add(EndOfSequence);

            // These last three keys follow a different pattern from the ones above. Any value
            // works as long as it equals the key stored for the row.
            BeginningOfFile = new RefData<SegmentType>(Guid.Parse("6A229062-DFB2-4544-BC54-89843D7A2F17"), "BeginningOfFile");
            itemsPrivate.Add(BeginningOfFile);

            EndOfFile = new RefData<SegmentType>(Guid.Parse("3D7B98D3-1C89-4A0B-B97C-7F85A9D1C220"), "EndOfFile");
            itemsPrivate.Add(EndOfFile);

            Identity = new RefData<SegmentType>(Guid.Parse("C175BB9B-D1FF-4CA0-9FC3-6A314B7882E2"), "Identity");
            itemsPrivate.Add(Identity);
        }

        /// <summary>
        /// Parses the specified id into a segment type.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>The value</returns>
        public static RefData<SegmentType> Parse(Guid id)
        {
            // Returns the first entry, in the order added, whose key equals id, or null when none
            // does. Callers must handle the null.
            return itemsPrivate.FirstOrDefault(item => item.DatabaseKey == id);
        }
    }
}
