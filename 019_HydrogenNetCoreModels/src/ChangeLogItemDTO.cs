/*
 * Carries a change-log entry in a JSON form handled by ChangeLogItemConverter. It is built either
 * from an IChangeLogItem or from a raw ChangeItem record, whose string fields are parsed into
 * GUIDs, a date and a ChangeLogType.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Hydrogen.Net.Core.Converters;
using Newtonsoft.Json;
using System;

namespace Hydrogen.Net.Core.Models
{
    [JsonConverter(typeof(ChangeLogItemConverter))]
    public class ChangeLogItemDTO
    {
        public ChangeLogItemDTO()
        { }

        public ChangeLogItemDTO(IChangeLogItem item)
        {
            ChannelId = item.ChannelId;
            ChangeDate = item.ChangeDate;
            AuthorId = item.AuthorId;
            Type = item.Type;
            // The cast throws InvalidCastException if the item's Change is some other IChangeInfo
            // implementation.
            Change = (ChangeInfo)item.Change;
            AuthorName = item.AuthorName;
        }

        public ChangeLogItemDTO(ChangeItem item)
        {
            // new Guid throws FormatException when channelId or contentId is not a valid GUID
            // string; AuthorId stays Guid.Empty on this path.
            ChannelId = new Guid(item.channelId);
            ChangeDate = (DateTimeOffset)item.date;
            Type = GetType(item.operation);
            Change = new ChangeInfo();
            // The new ChangeInfo holds exactly one content entry, keyed by the content id and
            // holding its name.
            Change.Content.Add(new Guid(item.contentId), item.contentName);
            AuthorName = item.user;
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "modify" or any unknown operation falls to the
        /// default and is recorded as Add.
        /// </summary>
        private ChangeLogType GetType(string operation)
        {
            switch (operation)
            {
                case "Modify":
                    return ChangeLogType.Modify;
                case "Remove":
                    return ChangeLogType.Remove;
                case "Add":
                    return ChangeLogType.Add;
                default:
                    return ChangeLogType.Add;
            }
        }

        public Guid ChannelId { get; set; }

        public DateTimeOffset ChangeDate { get; set; }

        public Guid AuthorId { get; set; }

        public string AuthorName { get; set; }

        public ChangeInfo Change { get; set; }

        public ChangeLogType Type { get; set; }
    }
}
