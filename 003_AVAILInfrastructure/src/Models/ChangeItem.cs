using System;
using System.Runtime.CompilerServices;

namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// Representation of the changes made to content asset
    /// </summary>
    public class ChangeItem
    {
        /// <summary>
        /// Id associated with the Account on which the change was made.
        /// </summary>
        public string accountId { get; set; }

        /// <summary>
        /// Id associated with the Channel on which the change was made.
        /// </summary>
        public string channelId { get; set; }

        /// <summary>
        /// Id associated with the actual content changed.
        /// </summary>
        public string contentId { get; set; }

        /// <summary>
        /// Name of the associated content when the change was made. This value may
        /// no longer be the same as what may appear in the channel if it was renamed
        /// using digital signage system.
        /// </summary>
        public string contentName { get; set; }

        /// <summary>
        /// Date-Time stamp for when the change occured.
        /// </summary>
        public DateTime date { get; set; }

        /// <summary>
        /// The datasource user that performed the change. Could be null.
        /// </summary>
        public string user { get; set; }

        /// <summary>
        /// Operation that caused the change
        /// </summary>
        public string operation { get; set; }

        /// <summary>
        /// Flag indicating if the content was uploaded as r_upload
        /// </summary>
        public bool upload { get; set; }

        /// <summary>
        /// Empty constructor
        /// </summary>
        public ChangeItem() {}

        /// <summary>
        /// Shorthand for a removal record, with no name, no user and the upload flag false.
        /// </summary>
        public ChangeItem(string accountId, string channelId, string contentId)
            : this(accountId, channelId, contentId, null, null, Operation.Remove, false)
        { 
        }

        public ChangeItem(string accountId, string channelId, string contentId, string contentName, string user, Operation operation, bool upload)
            : this(accountId, channelId, contentId, contentName, user, operation.ToString(), upload)
        {

        }

        /// <summary>
        /// The date is always stamped at construction time, so every constructor records when the
        /// object was built rather than taking a time from the caller.
        /// </summary>
        public ChangeItem(string accountId, string channelId, string contentId, string contentName, string user, string operation, bool upload)
        {
            this.accountId = accountId;
            this.channelId = channelId;
            this.contentId = contentId;
            this.contentName = contentName;
            this.date = ChangeItem.GenerateDate();
            this.operation = operation;
            this.upload = upload;
            this.user = user;
        }

        /// <summary>
        /// Generates the date.
        /// </summary>
        /// <returns>The date.</returns>
        public static DateTime GenerateDate()
        { 
            // The current UTC time is written to text with six fractional digits and read back,
            // then converted to UTC. If parsing failed, the result would be DateTime.MinValue.
            DateTime dateTime;
            // Ensure that the date is in Zulu format and microseconds
            // are kept.
            DateTime.TryParse(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.ffffffZ"), out dateTime);
            return dateTime.ToUniversalTime();
        }

        /// <summary>
        /// Insert/Update Code
        /// </summary>
        /// <returns>The update.</returns>
          public FormattableString InsertOrUpdate()
        {
            // The values are passed as format arguments rather than joined into the text, which
            // lets a consumer of the FormattableString bind them as parameters. The order must
            // match the eight placeholders.
            return FormattableStringFactory.Create(
                "CALL InsertOrUpdate({0}, {1}, {2},{3}, {4}, {5}, {6}, {7})",
              
                accountId,
                channelId,
                contentId,
                contentName,
                date,
                user,
                operation,
                upload);
        }
    }
}
