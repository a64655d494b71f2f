namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// One location string of indexed content.
    /// </summary>
    public class IndexLocation : AVAIL.Infrastructure.Interfaces.IIndexLocation
    {
        public string Value { get; set; }
    }
}
