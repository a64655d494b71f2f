/*
 * Two job directions, Transmit and Receive, built once in the static constructor with fixed keys
 * and listed read-only through Items.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Avail.Sync.DataStore.RefData
{
    public sealed class DcsType
    {
        public static ReadOnlyObservableCollection<RefData<DcsType>> Items;
        private static ObservableCollection<RefData<DcsType>> itemsPrivate;

        public static readonly RefData<DcsType> Transmit;
        public static readonly RefData<DcsType> Receive;

        static DcsType()
        {
            itemsPrivate = new ObservableCollection<RefData<DcsType>>();
            Items = new ReadOnlyObservableCollection<RefData<DcsType>>(itemsPrivate);

            Transmit = new RefData<DcsType>(Guid.Parse("C2AC243F-820D-E611-B7D8-000C29EC5F0A"), nameof(Transmit));
            itemsPrivate.Add(Transmit);
            Receive = new RefData<DcsType>(Guid.Parse("C3AC243F-820D-E611-B7D8-000C29EC5F0A"), nameof(Receive));
            itemsPrivate.Add(Receive);
        }

        /// <summary>
        /// Returns the very objects held in the static fields, so a parsed key can be compared by
        /// reference. An unknown key yields the default value.
        /// </summary>
        public static RefData<DcsType> Parse(Guid id)
        {
            return itemsPrivate.FirstOrDefault(item => item.DatabaseKey == id);
        }
    }
}
