namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// A tag rename: the old key and value next to the new ones.
    /// </summary>
    public interface ITagRenameChangeInfo : ITagChangeInfo
    {
        string OldKey { get; set; }
        string OldValue { get; set; }
    }
}
