using System;
using System.Collections.Generic;
using System.Linq;

namespace Avail.Stream.NTFS
{
    /// <summary>
    /// This is an encapsulating reperesentation of a file within NTFS
    /// </summary>
    internal class CacheEntry
    {
        public Guid ParentFileReferenceNumber { get; set; }
        public Guid FileReferenceNumber { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Number of streams that a particular file is being watched by
        /// </summary>
        private int mNumberOfStreamsWatching;
        /// <summary>
        /// Callers treat only values above zero as watched; the count changes only through the two
        /// Interlocked methods below.
        /// </summary>
        public int NumberOfStreamsWatching { get { return mNumberOfStreamsWatching; } private set { mNumberOfStreamsWatching = value; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ParentFID">Parent Reference ID of the file</param>
        /// <param name="SelfFID">File Reference ID of the file</param>
        /// <param name="Name">Name of the file</param>
        public CacheEntry(Guid ParentFID, Guid SelfFID, string Name)
        {
            // pass in relevant values
            ParentFileReferenceNumber = ParentFID;
            FileReferenceNumber = SelfFID;
            this.Name = Name;

            // default number of streams watching this file is zero
            NumberOfStreamsWatching = 0;
            mChildren = new HashSet<System.Guid>();
        }

        /// <summary>
        /// Increments a the number of streams watching a certain file
        /// </summary>
        public void AddStreamID()
        {
            // Interlocked keeps the count correct when several threads map the same folder at
            // once.
            System.Threading.Interlocked.Increment(ref mNumberOfStreamsWatching);
        }

        /// <summary>
        /// Decrements the number of streams watching a certain file
        /// </summary>
        public void RemoveStreamID()
        {
            System.Threading.Interlocked.Decrement(ref mNumberOfStreamsWatching);
        }
        /// <summary>
        /// A set, so adding the same child twice stores it once and removing an absent child does
        /// nothing.
        /// </summary>
        private System.Collections.Generic.HashSet<System.Guid> mChildren;
        public void AddChild(System.Guid child)
        {
            mChildren.Add(child);
        }
        public void RemoveChild(System.Guid child)
        {
            mChildren.Remove(child);
        }

        public System.Collections.Generic.IEnumerable<Guid> Children()
        {
            // Returns a copy so callers can walk the children while entries are added or removed.
            return mChildren.ToList();
        }
    }

}
