using System;


namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// A key/value pair attached to a content item and grouped under a namespace.
    /// </summary>
    public interface IParameter : IDomainModel<Guid>
    {   
        IContent Content { get; set; }

        string Value { get; set; }

        string Key { get; set; }

        bool IsGlobal { get; set; }

        IParameterNamespace Namespace { get; set; }

        int ContentCount { get; set; }

        /// <summary>
        /// Returns a new parameter with the same values and a copy of the namespace.
        /// </summary>
        IParameter Copy();
    }
}
