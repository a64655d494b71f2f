using System;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Per-account definition of one kind of flag: Key matches the key of the underlying parameter,
    /// and Value is the label users see.
    /// </summary>
    public interface IFlagConfiguration : IDomainModel<Guid>
    {
        /// <summary>
        /// Owning account; when IsGlobal is false, the flag is personal to this account.
        /// </summary>
        Guid AccountId { get; set; }

        /// <summary>
        /// The underlying parameter key
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// The displayed value
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// true if a comment is required on creation of the flag
        /// </summary>
        bool RequiresComment { get; set; }

        /// <summary>
        /// Flags can act as counters or status keepers. Take this into account when performing operatons on a flag that is a counter
        /// </summary>
        [Obsolete("This is not used and should always return false.")]
        bool IsCounter { get; set; }

        /// <summary>
        /// The color label of this flag
        /// </summary>
        string Color { get; set; }

        /// <summary>
        /// Does this flag apply to a general system or is it personal to the account
        /// </summary>
        bool IsGlobal { get; set; }


    }
}
