/*
 * One channel change-log entry: which channel, when it changed, who made the change, the change
 * data and its type.
 */
using System;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IChangeLogItem
    {
        Guid ChannelId { get; set; }

        DateTimeOffset ChangeDate { get; set; }

        Guid AuthorId { get; set; }

        string AuthorName { get; set; }

        IChangeInfo Change { get; set; }

        ChangeLogType Type { get; set; }
    }
}
