/*
 * Base for entities with a typed Id and creation and modification times. The parameterless
 * constructor stamps both dates with the current UTC time. The copying constructor takes Id and
 * both dates from another model, or, given null, stamps fresh dates and leaves Id at its default.
 */
using System;
using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;
using Avail.Sync.Configuration.Attributes;

namespace Hydrogen.Net.Core.Models
{
    public abstract class DomainModel<TId> : IDomainModel<TId>
    {
        [SyncIgnore]
        public virtual TId Id
        {
            get { return mId; }
            set { mId = value; }
        }
        public virtual DateTime DateCreated { get; set; }
        public virtual DateTime DateModified { get; set; }

        public DomainModel()
        {
            Init();
        }

        public DomainModel(IDomainModel<TId> other)
        {
            if (other != null)
            {
                Id = other.Id;
                DateCreated = other.DateCreated;
                DateModified = other.DateModified;
            }
            else
            {
                Init();
            }
        }

        private void Init()
        {
            // The two UtcNow reads are separate calls, so the two dates can differ slightly.
            DateCreated = DateTime.UtcNow;
            DateModified = DateTime.UtcNow;
        }

        private TId mId;
    }
}
