/*
 * Records a synchronization sequence entry for a user and one object, identified by the object's
 * Id and type string, with a completion flag. The copy constructor lets the base copy its own
 * fields and then copies the five properties added here.
 */
using System;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
    public class SynchronizationSequence : DomainModel<Guid>, ISynchronizationSequence
    {
        #region Declarations

        private Guid mSequenceId;

        #endregion

        #region Properties

        public virtual Guid AvailUserId { get; set; }

        /// <summary>
        /// The explicit backing field behaves exactly like an auto-property.
        /// </summary>
        public virtual Guid SequenceId
        {
            get { return mSequenceId; }
            set { this.mSequenceId = value; }
        }

        public virtual Guid ObjectId { get; set; }

        public virtual string ObjectType { get; set; }

        public virtual bool IsCompleted { get; set; }

        #endregion

        #region Constructors

        public SynchronizationSequence() { }

        public SynchronizationSequence(SynchronizationSequence other) : base(other)
        {
            this.AvailUserId = other.AvailUserId;
            this.IsCompleted = other.IsCompleted;
            this.ObjectId = other.ObjectId;
            this.ObjectType = other.ObjectType;
            this.SequenceId = other.SequenceId;
        }

        #endregion
    }
}
