using System;
using System.Collections.Generic;
using System.Linq;

using AVAIL.Infrastructure.Interfaces;

using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Add Comment view model.
    /// </summary>
    /// <seealso cref="Avail.UI.ViewModels.ViewModelBase" />
    class CommentsViewModel : ViewModelBase
    {

        #region Private Fields

        private bool _isVisible;
        private IContent _content;
        private string _commentBoxText;
        private IList<IFlagConfiguration> _flagConfigurations;
        private Image _image;
        private object _imageControl;
        private string _contentTitle;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the comments.
        /// </summary>
        /// <value>
        /// The comments.
        /// </value>
        public ObservableCollection<CommentViewModel> Comments { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get => _isVisible;
            set => Set(ref _isVisible, value);
        }

        /// <summary>
        /// Gets the comment box text.
        /// </summary>
        /// <value>
        /// The comment box text.
        /// </value>
        public string CommentBoxText
        {
            get => _commentBoxText;
            set => Set(ref _commentBoxText, value);
        }

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public virtual IContent Content => _content;

        /// <summary>
        /// Gets or sets the small preview.
        /// </summary>
        /// <value>
        /// The small preview.
        /// </value>
        public LazyProperty<object> SmallPreview { get; private set; }

        /// <summary>
        /// Gets the content title.
        /// </summary>
        /// <value>
        /// The content title.
        /// </value>
        public string ContentTitle
        {
            get => _contentTitle;
            set => Set(ref _contentTitle, value);
        }

        /// <summary>
        /// Gets the channel's flags, to set on the content or cancel.
        /// </summary>
        public IList<FlagViewModel> Flags { get; private set; } = new List<FlagViewModel>();

        /// <summary>
        /// Gets the delete visibility
        /// </summary>
        /// <value>
        /// The delete visibility.
        /// </value>
        public Visibility DeleteVisibility
        {
            get
            {
                // The delete button shows only when the user holds the "Content.DeleteComment"
                // credential.
                if (!ApplicationContext.LocalCredentials.GetObject<bool>("Content.DeleteComment"))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentsViewModel"/> class.
        /// </summary>
        public CommentsViewModel()
        {
            Comments = new ObservableCollection<CommentViewModel>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the comments.
        /// </summary>
        /// <param name="comments">The comments.</param>
        public void SetComments(IList<IComment> comments)
        {
            // Old comments are cleared and any pending preview load is cancelled before the new
            // list is built. SmallPreview stays null until SetContent first runs.
            Comments.Clear();
            SmallPreview?.CancelLoading();
            // Each comment is given the current content, so SetContent should run first.
            // SetFlagConfigurations must also run before any system comments arrive: without
            // configurations the colour lookup throws, the error is logged and that system comment
            // is not added.
            CreateComments(comments);
        }

        /// <summary>
        /// Sets the content.
        /// </summary>
        /// <param name="content">The content.</param>
        public void SetContent(IContent content)
        {
            _content = content;
            // These are set through the fields, so no notification is raised per property here;
            // NotifyChanges runs at the end.
            _commentBoxText = String.Empty;
            _contentTitle = content.DisplayTitle;


            // The delegate reads _content when it runs, not when it is created. A successful
            // thumbnail result yields its Bitmap, and any failure yields null.
            SmallPreview = new LazyProperty<object>(async token =>
            {
                var previewResult = await _content.GetSmallThumbnail();

                return previewResult.Match<object>(
                    success => success.Bitmap,
                    _ => null);
            });

            SetControl();
            NotifyChanges();
        }

        public void SetFlagConfigurations(IList<IFlagConfiguration> flags)
        {
            _flagConfigurations = flags;
            Flags = flags.Select(x => new FlagViewModel(x)).ToList();
            NotifyPropertyChanged(nameof(Flags));
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            CommentBoxText = String.Empty;
        }

        public void ResetContent(AVAIL.Infrastructure.PreviewResetSenderEnum sender = AVAIL.Infrastructure.PreviewResetSenderEnum.Default)
        {
            if (sender == AVAIL.Infrastructure.PreviewResetSenderEnum.Comments || sender == AVAIL.Infrastructure.PreviewResetSenderEnum.Both)
            {
                Comments.Clear();
                SmallPreview?.CancelLoading();
                _content = null;
                _commentBoxText = String.Empty;
                _contentTitle = String.Empty;
                NotifyChanges();
            }
        }

        #endregion

        #region Private Methods

        private void SetControl()
        {
            // A new Image is bound to "FastBitmap.Value" on whatever DataContext it gets later;
            // none is set here.
            _image = new Image();
            var binding = new Binding("FastBitmap.Value")
            {
                NotifyOnTargetUpdated = true
            };

            BindingOperations.SetBinding(_image, Image.SourceProperty, binding);

            _imageControl = _image;
        }

        /// <summary>
        /// Creates the comments.
        /// </summary>
        /// <param name="comments">The comments.</param>
        private void CreateComments(IList<IComment> comments)
        {
            var userComments = new List<CommentViewModel>();
            var systemComments = new List<CommentViewModel>();

            // Comments are split by IsSystem and keep their input order within each list.
            foreach (var c in comments)
            {
                c.Content = _content;
                if (c.IsSystem)
                    systemComments.Add(CommentViewModel.CreateCommentViewModel(c));
                else
                    userComments.Add(CommentViewModel.CreateCommentViewModel(c));
            }

            AddComments(systemComments, userComments);
        }

        /// <summary>
        /// Adds the comments.
        /// </summary>
        /// <param name="systemComments">The system comments.</param>
        /// <param name="userComments">The user comments.</param>
        private void AddComments(List<CommentViewModel> systemComments, List<CommentViewModel> userComments)
        {
            foreach (var comment in systemComments)
            {
                try
                {
                    // A system comment pairs with the first user comment that has exactly the same
                    // creation time. The matched user comment is removed, so it cannot pair again
                    // or also appear on its own.
                    var sysAssociatedComment = userComments.Find(x => x.DateCreated == comment.DateCreated);
                    if (sysAssociatedComment != null)
                    {
                        comment.AssociateUserComment(sysAssociatedComment.Comment);
                        userComments.Remove(sysAssociatedComment);
                    }
                    // The colour comes from the first flag configuration whose Value appears in
                    // the comment text, matched case-sensitively; with no match Color is null.
                    comment.Color = _flagConfigurations.FirstOrDefault(x => comment.Text.Contains(x.Value))?.Color;
                    Comments.Add(comment);
                }
                catch (Exception ex)
                {
                    LOG.Error(ex);
                }
            }

            // Final order is all system comments first, then the user comments that were not
            // paired.
            Comments.AddRange(userComments);
            NotifyChanges();
        }
        #endregion
    }

    /// <summary>
    /// Key value view model.
    /// </summary>
    /// <seealso cref="Avail.UI.ViewModels.ViewModelBase" />
    public class KeyValueViewModel : ViewModelBase
    {
        #region Private Fields

        private string _key;
        private string _value;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        public string Key
        {
            get => _key;
            set => Set(ref _key, value);
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value
        {
            get => _value;
            set => Set(ref _value, value);
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyValueViewModel"/> class.
        /// </summary>
        public KeyValueViewModel()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyValueViewModel"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public KeyValueViewModel(string key, string value) : this()
        {
            // Set through the fields, so no change notification is raised during construction.
            _key = key;
            _value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyValueViewModel"/> class.
        /// </summary>
        /// <param name="kvp">The KVP.</param>
        public KeyValueViewModel(KeyValuePair<string, string> kvp) : this(kvp.Key, kvp.Value)
        {

        }

        #endregion

    }
}
