namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Simplified content location
    /// </summary>
    public interface IIndexLocation
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        string Value { get; set; }
    }
}
