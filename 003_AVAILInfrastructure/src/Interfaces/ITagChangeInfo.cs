namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// A change record that also carries the tag key and value.
    /// </summary>
    public interface ITagChangeInfo : IChangeInfo
    {
        string Key { get; set; }
        string Value { get; set; }
    }
}
