using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using System;

namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// Change log entry behind IChangeLogItem.
    /// </summary>
    public class ChangeLogItem : IChangeLogItem
    {
        public ChangeLogItem() { }

        /// <summary>
        /// This is when a new content changelog is created.
        /// Content logs are created once any changes happen.
        /// </summary>
        public ChangeLogItem(ChangeLogItemDTO item)
        {
            ChannelId = item.ChannelId;
            ChangeDate = item.ChangeDate;
            // AuthorId is Guid.Empty when the DTO came from a ChangeItem, which carries no author
            // id.
            AuthorId = item.AuthorId;
            Type = item.Type;
            Change = item.Change;
            AuthorName = item.AuthorName;
        }

        public Guid ChannelId { get; set; }

        public DateTimeOffset ChangeDate { get; set; }

        public Guid AuthorId { get; set; }

        public string AuthorName { get; set; }

        public IChangeInfo Change { get; set; }

        public ChangeLogType Type { get; set; }

        public string Operation { get; set; }
    }
}
