using System;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// A stored search query and the channel it ran in.
    /// </summary>
    public interface IRecentSearch
    {
        string Id { get; set; }
        DateTime Date { get; set; }
        string Query { get; set; }
        string ChannelName { get; set; }
        Guid ChannelId { get; set; }
    }
}
