namespace Avail.UI.ViewModels
{
    using AVAIL.Infrastructure.Interfaces;
    using System.Windows.Input;

    /// <summary>
    /// Encapsulates underlying bag (a flag configuration is a bag as it implements IProperties) so that it can be bound in the UI
    /// </summary>
    /// <seealso cref="Avail.UI.ViewModels.ViewModelBase" />
    public class FlagViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FlagViewModel" /> class.
        /// </summary>
        /// <param name="flag">The flag.</param>
        /// <param name="addFlagCommand">The add flag command.</param>
        /// <param name="removeFlagCommand">The remove flag command.</param>
        public FlagViewModel(IFlagConfiguration flag, ICommand addFlagCommand = null, ICommand removeFlagCommand = null)
        {
            _key = flag.Key;
            _value = flag.Value;
            _color = flag.Color;
            _requiresComment = flag.RequiresComment;
            _removeFlagCommand = removeFlagCommand;
            _addFlagCommand = addFlagCommand;
        }

        #region Fields

        private string _color = string.Empty;
        private IComment _comment;
        private string _commentText = string.Empty;
        private bool _requiresComment;
        private string _key = string.Empty;
        private string _value = string.Empty;
        private bool _inUse;

        #endregion

        #region Properties

        public string Color
        {
            get
            {
                return _color;
            }
            set
            {
                Set(ref _color, value, nameof(Color));
            }
        }

        public string CommentText
        {
            get
            {
                return _commentText;
            }
            set
            {
                Set(ref _commentText, value, nameof(CommentText));
            }
        }

        public IComment Comment
        {
            get { return _comment; }
            set { Set(ref _comment, value, nameof(Comment)); }
        }

        public string Key
        {
            get { return _key; }
            set { Set(ref _key, value, nameof(Key)); }
        }

        public string Value
        {
            get { return _value; }
            set { Set(ref _value, value, nameof(Value)); }
        }

        public bool InUse
        {
            get
            {
                return _inUse;
            }
            set
            {
                Set(ref _inUse, value, nameof(InUse));
            }
        }

        public bool RequiresComment
        {
            get
            {
                return _requiresComment;
            }
            set
            {
                Set(ref _requiresComment, value, nameof(RequiresComment));
            }
        }

        private ICommand _addFlagCommand;
        /// <summary>
        /// Gets or sets the add flag command.
        /// </summary>
        /// <value>
        /// The add flag command.
        /// </value>
        public ICommand AddFlagCommand
        {
            get
            {
                return _addFlagCommand;
            }
            set
            {
                Set(ref _addFlagCommand, value, nameof(AddFlagCommand));
            }
        }

        private ICommand _removeFlagCommand;
        /// <summary>
        /// Gets or sets the remove flag command.
        /// </summary>
        /// <value>
        /// The remove flag command.
        /// </value>
        public ICommand RemoveFlagCommand
        {
            get
            {
                return _removeFlagCommand;
            }
            set
            {
                Set(ref _removeFlagCommand, value, nameof(RemoveFlagCommand));
            }
        }

        #endregion

        /// <summary>
        /// Adds the comment to flag.
        /// </summary>
        /// <param name="comment">The comment.</param>
        public void AddCommentToFlag(IComment comment)
        {
            _comment = comment;
        }
    }
}
