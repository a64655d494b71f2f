namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the behavior of a template item used to describe parameter search criteria.
    /// </summary>
    public interface IParameterTemplateItem
    {
        /// <summary>
        /// Gets or sets the key associated with this `IParameterTemplateItem`.
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// Gets the sort order associated with this `IParameterTemplateItem`.
        /// </summary>
        int SortOrder { get; set; }

        /// <summary>
        /// Gets a value indicating whether this is a local or remote parameter.
        /// </summary>
        bool IsShared { get; set; }

        /// <summary>
        /// Returns a new item with the same values.
        /// </summary>
        IParameterTemplateItem Copy();
    }
}
