namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// The namespace a parameter is grouped under.
    /// </summary>
    public interface IParameterNamespace : IDomainModel<Guid>
    {
        /// <summary>
        /// Returns a new namespace object with the same values.
        /// </summary>
        IParameterNamespace Copy();
    }
}
