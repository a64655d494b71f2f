using AVAIL.Infrastructure.Interfaces;
using System;
using System.Net.Mail;
using Avail.UI.Interfaces;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// View model for a comment.
    /// </summary>
    /// <seealso cref="Avail.UI.ViewModels.ViewModelBase" />
    public class CommentViewModel : ViewModelBase
    {
        #region Private Fields

        private IComment _comment;
        private IComment _userComment;
        private string _username;
        private bool _isSystem;
        private string _text;
        private bool _isNew;
        private DateTime _dateCreated;
        private DateTime _dateModified;
        private string _timeFromNow;
        private string _subText;
        private Status _status = Status.NotBusy;
        private string _color = String.Empty;

        #endregion
        #region Public Properties
        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <value>
        /// The color.
        /// </value>
        public string Color
        {
            get => _color;
            set => Set(ref _color,value);
        }

        /// <summary>
        /// Gets the comment.
        /// </summary>
        /// <value>
        /// The comment.
        /// </value>
        public IComment Comment
        {
            get => _comment;
            protected set => Set(ref _comment, value);
        }

        /// <summary>
        /// Gets the associated user comment.
        /// </summary>
        /// <value>
        /// The associated user comment.
        /// </value>
        public IComment AssociatedUserComment
        {
            get => _userComment;
            protected set => Set(ref _userComment, value);
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public Status Status
        {
            get => _status;
            set => Set(ref _status, value);
        }

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public IContent Content { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is system.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is system; otherwise, <c>false</c>.
        /// </value>
        public bool IsSystem
        {
            get => _isSystem;
            set => Set(ref _isSystem, value);
        }

        /// <summary>
        /// Gets the sub text.
        /// </summary>
        /// <value>
        /// The sub text.
        /// </value>
        public string SubText
        {
            get => _subText;
            set => Set(ref _subText, value);
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get => _text;
            set => Set(ref _text, value);
        }

        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        public string Username
        {
            get => _username;
            set => Set(ref _username, value);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is new.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is new; otherwise, <c>false</c>.
        /// </value>
        public bool IsNew
        {
            get => _isNew;
            set => Set(ref _isNew, value);
        }

        public DateTime DateCreated
        {
            get => _dateCreated;
            set => Set(ref _dateCreated, value);
        }

        public DateTime DateModified
        {
            get => _dateModified;
            set => Set(ref _dateModified, value);
        }

        public string TimeFromNow
        {
            get => _timeFromNow;
            set => Set(ref _timeFromNow, value);
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentViewModel"/> class.
        /// </summary>
        /// <param name="comment">The comment.</param>
        /// <param name="isNew">if set to <c>true</c> [is new].</param>
        public CommentViewModel(IComment comment, bool isNew = false)
        {
            // The comment is dereferenced right away, so it must not be null.
            Comment = comment;
            Content = comment.Content;
            IsSystem = comment.IsSystem;
            Text = comment.Text;
            // Both dates become local time so that TimeAgo, which compares against DateTime.Now,
            // works on local time. ToLocalTime treats a date of unspecified kind as UTC.
            DateCreated = comment.DateCreated.ToLocalTime();
            DateModified = comment.DateModified.ToLocalTime();
            IsNew = isNew;

            // Computed once at construction; nothing in this class refreshes it as time passes.
            TimeFromNow = TimeAgo(DateCreated);

            try
            {
                // Username is the part of the address before the "@". A missing or malformed
                // address throws, which is logged, and Username stays null.
                Username = new MailAddress(comment.Email).User;
            }
            catch (System.Exception ex)
            {
                LOG.Error("CommentViewModel ERROR", ex);
            }
        }

        /// <summary>
        /// Creates the comment view model.
        /// </summary>
        /// <param name="comment">The comment.</param>
        /// <param name="isNew">if set to <c>true</c> [is new].</param>
        /// <returns></returns>
        public static CommentViewModel CreateCommentViewModel(IComment comment, bool isNew = false)
        {
            return new CommentViewModel(comment, isNew);
        }

        /// <summary>
        /// Constructs a string of time ago.
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <returns></returns>
        public static string TimeAgo(DateTime dt)
        {
            // A date in the future gives a negative span; every check below then fails until the
            // last one, so the result is "just now".
            TimeSpan span = DateTime.Now - dt;

            // Years are 365 days and any remainder rounds up: 400 days gives 1 year plus 35 days,
            // so "2 years ago". Exactly 365 days falls through to months: 365 / 30 = 12 with
            // remainder 5, so "13 months ago".
            if (span.Days > 365)
            {
                int years = span.Days / 365;

                if (span.Days % 365 != 0)

                    years += 1;

                return String.Format("{0} {1} ago",

                years, years == 1 ? "year" : "years");
            }

            // Months are 30 days and round up: 31 days gives "2 months ago", and 60 days gives "2
            // months ago".
            if (span.Days > 30)
            {
                int months = span.Days / 30;

                if (span.Days % 30 != 0)

                    months += 1;

                return String.Format("{0} {1} ago",

                months, months == 1 ? "month" : "months");
            }

            // Days, hours and minutes use the truncated TimeSpan component, not the total: 1 day
            // 23 hours gives "1 day ago".
            if (span.Days > 0)

                return String.Format("{0} {1} ago",

                span.Days, span.Days == 1 ? "day" : "days");

            if (span.Hours > 0)

                return String.Format("{0} {1} ago",

                span.Hours, span.Hours == 1 ? "hour" : "hours");

            if (span.Minutes > 0)

                return String.Format("{0} {1} ago",

                span.Minutes, span.Minutes == 1 ? "minute" : "minutes");

            // 6 to 59 seconds reads as "about N seconds ago"; 0 to 5 seconds reads as "just now".
            if (span.Seconds > 5)

                return String.Format("about {0} seconds ago", span.Seconds);

            if (span.Seconds <= 5)

                return "just now";

            return string.Empty;
        }

        /// <summary>
        /// Associates the user comment.
        /// </summary>
        /// <param name="comment">The comment.</param>
        public void AssociateUserComment(IComment comment)
        {
            // The sub text shows the text of the paired user comment.
            AssociatedUserComment = comment;
            SubText = comment.Text;
        }

        /// <summary>
        /// Sets the color.
        /// </summary>
        /// <param name="color">The color.</param>
        public void SetColor(string color)
        {
            Color = color;
        }
        #endregion
    }
}
