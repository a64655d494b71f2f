namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Simplifies tags for getting data to index service
    /// </summary>
    public interface IIndexTag
    {
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        string Key { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        string Value { get; set; }
    }
}
