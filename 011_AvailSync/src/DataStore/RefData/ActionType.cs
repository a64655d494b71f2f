/*
 * Fixed set of action kinds built once in the static constructor, each a RefData tagged with
 * ActionType and carrying a hard-coded database key. Items gives a read-only live view of the
 * list, and Parse maps a stored key back to its shared instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Avail.Sync.DataStore.RefData
{
    public sealed class ActionType
    {
        /// <summary>
        /// Wraps itemsPrivate, so readers see the four entries in insertion order but cannot add or
        /// remove any.
        /// </summary>
        public static ReadOnlyObservableCollection<RefData<ActionType>> Items;
        private static ObservableCollection<RefData<ActionType>> itemsPrivate;

        public static readonly RefData<ActionType> Create;
        public static readonly RefData<ActionType> Update;
        public static readonly RefData<ActionType> Delete;
        public static readonly RefData<ActionType> Unknown;

        static ActionType()
        {
            // The backing list must exist before Items wraps it, because the read-only wrapper
            // rejects a null list.
            itemsPrivate = new ObservableCollection<RefData<ActionType>>();
            Items = new ReadOnlyObservableCollection<RefData<ActionType>>(itemsPrivate);

            Create = new RefData<ActionType>(Guid.Parse("933EEA0A-820D-E611-B7D8-000C29EC5F0A"), nameof(Create));
            itemsPrivate.Add(Create);
            Update = new RefData<ActionType>(Guid.Parse("913EEA0A-820D-E611-B7D8-000C29EC5F0A"), nameof(Update));
            itemsPrivate.Add(Update);
            Delete = new RefData<ActionType>(Guid.Parse("923EEA0A-820D-E611-B7D8-000C29EC5F0A"), nameof(Delete));
            itemsPrivate.Add(Delete);
            Unknown = new RefData<ActionType>(Guid.Parse("943EEA0A-820D-E611-B7D8-000C29EC5F0A"), nameof(Unknown));
            itemsPrivate.Add(Unknown);
        }

        /// <summary>
        /// Linear search by DatabaseKey; an unknown id yields the default value rather than an
        /// exception, so callers must check.
        /// </summary>
        public static RefData<ActionType> Parse(Guid id)
        {
            return itemsPrivate.FirstOrDefault(item => item.DatabaseKey == id);
        }
    }
}
