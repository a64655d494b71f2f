using System;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IDomainModel<TId>
    {
        /// <summary>
        /// Id is used to Identify the object within the database context.
        /// It is *NOT* to be used anywhere else
        /// </summary>
        TId Id { get; set; }

        /// <summary>
        /// These are plain DateTime values, so this contract does not fix whether they are UTC or
        /// local.
        /// </summary>
        DateTime DateCreated { get; set; }

        DateTime DateModified { get; set; }
    }
}
