namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// Key and value tag pair.
    /// </summary>
    public class IndexTag : AVAIL.Infrastructure.Interfaces.IIndexTag 
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
