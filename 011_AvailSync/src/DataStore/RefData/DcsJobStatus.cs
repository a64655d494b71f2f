/*
 * Fixed set of job states built once in the static constructor, each a RefData tagged with
 * DcsJobStatus. Items exposes them read-only in the order Error, Completed, InProgress, and Parse
 * turns a stored key back into the matching instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Avail.Sync.DataStore.RefData
{
    public sealed class DcsJobStatus
    {
        public static ReadOnlyObservableCollection<RefData<DcsJobStatus>> Items;
        private static ObservableCollection<RefData<DcsJobStatus>> itemsPrivate;

        public static readonly RefData<DcsJobStatus> Error;
        public static readonly RefData<DcsJobStatus> Completed;
        public static readonly RefData<DcsJobStatus> InProgress;

        static DcsJobStatus()
        {
            itemsPrivate = new ObservableCollection<RefData<DcsJobStatus>>();
            Items = new ReadOnlyObservableCollection<RefData<DcsJobStatus>>(itemsPrivate);

            // Guid.Parse ignores letter case, so these mixed-case literals still match keys read
            // back from the database.
            Error = new RefData<DcsJobStatus>(Guid.Parse("02e8351F-820d-e611-b7d8-000c29ec5f0a"), nameof(Error));
            itemsPrivate.Add(Error);
            Completed = new RefData<DcsJobStatus>(Guid.Parse("03e8351F-820d-e611-b7d8-000c29ec5f0a"), nameof(Completed));
            itemsPrivate.Add(Completed);
            InProgress = new RefData<DcsJobStatus>(Guid.Parse("04e8351f-820d-e611-b7d8-000c29ec5f0a"), nameof(InProgress));
            itemsPrivate.Add(InProgress);
        }

        /// <summary>
        /// Scans the three entries; an unmatched id returns the default value instead of throwing.
        /// </summary>
        public static RefData<DcsJobStatus> Parse(Guid id)
        {
            return itemsPrivate.FirstOrDefault(item => item.DatabaseKey == id);
        }
    }
}
