/*
 * Holds the details shown for one channel: author, dates, description, name, download folder, a
 * preview image and the users it is shared with. SetChannel copies an IChannel into the backing
 * fields and Reset blanks them, each finishing with one NotifyChanges call rather than
 * per-property notifications. PopulateUsersList builds the full shared-user list without
 * duplicates, shows at most five entries in DisplayUsers, and counts the rest in ExtraUsers.
 */
using AVAIL.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Security.Claims;
using System.Windows;
using System.Windows.Media.Imaging;


namespace Avail.UI.ViewModels
{
    /// <seealso cref="Avail.UI.ViewModels.ViewModelBase" />
    internal class ChannelDetailsViewModel : ViewModelBase
    {
        #region Private Members 

        private string _author;
        private IEnumerable<Claim> _claimsIdentity;
        private DateTime _dateCreated;
        private DateTime _dateModified;
        private string _description;
        private string _name;
        private BitmapImage _previewImage;
        private string _previewImageUrl;
        private IChannel _channel;

        /// <summary>
        /// Filled by PopulateUsersList and cleared at its start; the setter can swap in a different
        /// collection.
        /// </summary>
        private ObservableCollection<ISharedUser> _displayUsers = new ObservableCollection<ISharedUser> { };
        private string _downloadLocation;
        #endregion

        #region Constructors

        /// <summary>
        /// Users is get-only, so this is its one assignment; the IChannel constructor chains here
        /// first so Users exists before SetChannel runs.
        /// </summary>
        public ChannelDetailsViewModel()
        {
            Users = new ObservableCollection<ISharedUser>();
        }

        public ChannelDetailsViewModel(IChannel channel) : this()
        {
            SetChannel(channel);
        }

        #endregion

        #region Public Properties

        public string Author
        {
            get => _author;
            set => this.Set(ref _author, value);
        }

        public IEnumerable<Claim> ClaimsIdentity
        {
            get => _claimsIdentity;
            set => this.Set(ref _claimsIdentity, value);
        }

        public DateTime DateCreated
        {
            get => _dateCreated;
            set => this.Set(ref _dateCreated, value);
        }

        public DateTime DateModified
        {
            get => _dateModified;
            set => this.Set(ref _dateModified, value);
        }

        public string Description
        {
            get => _description;
            set => this.Set(ref _description, value);
        }

        public string Name
        {
            get => _name;
            set => this.Set(ref _name, value);
        }

        public BitmapImage PreviewImage
        {
            get => _previewImage;
            set => this.Set(ref _previewImage, value);
        }

        public string PreviewImageUrl
        {
            get => _previewImageUrl;
            set => this.Set(ref _previewImageUrl, value);
        }

        /// <summary>
        /// The private setter bypasses Set, so assigning Channel raises no notification; SetChannel
        /// and Reset write the field directly.
        /// </summary>
        public virtual IChannel Channel
        {
            get
            {
                return _channel;
            }
            private set
            {
                _channel = value;
            }
        }

        public string DownloadLocation
        {
            get => _downloadLocation;
            set => this.Set(ref _downloadLocation, value);
        }

        public ObservableCollection<ISharedUser> Users { get; }

        public ObservableCollection<ISharedUser> DisplayUsers
        {
            get => _displayUsers;
            set => this.Set(ref _displayUsers, value);
        }

        /// <summary>
        /// A plain auto-property, so setting it raises no notification of its own for it or for
        /// ExtraUsersVisibility.
        /// </summary>
        public int ExtraUsers { get; set; }

        /// <summary>
        /// Visible only when more distinct users exist than are displayed.
        /// </summary>
        public Visibility ExtraUsersVisibility => this.ExtraUsers > 0 ? Visibility.Visible : Visibility.Collapsed;

        #endregion

        #region Public Methods

        public void SetChannel(IChannel channel)
        {
            this._channel = channel;
            this._author = channel.AuthorName;
            this._claimsIdentity = channel.Claims;
            this._dateCreated = channel.DateCreated.ToLocalTime();
            this._dateModified = channel.DateModified.ToLocalTime();
            this._description = channel.Description;
            this._name = channel.Name;            
            // An empty or whitespace download location falls back to the user's Downloads known
            // folder.
            this._downloadLocation = string.IsNullOrWhiteSpace(channel.DownloadLocation) ? KnownFolders.GetPath(KnownFolder.Downloads) : channel.DownloadLocation;
            // The preview image goes through its setters, unlike the other fields; new Uri throws
            // UriFormatException for a string that is not an absolute URI, and by then the earlier
            // fields have already been overwritten.
            if (!string.IsNullOrEmpty(channel.PreviewImage))
            {
                var uriImage = new Uri(channel.PreviewImage);
                this.PreviewImage = new BitmapImage(uriImage);
                this.PreviewImageUrl = channel.PreviewImage;
            }
            else
            {
                this.PreviewImage = null;
                this.PreviewImageUrl = string.Empty;
            }

            NotifyChanges();
        }

        public void Reset()
        {
            this._channel = null;
            this._author = string.Empty;
            this._claimsIdentity = null;
            // Both dates reset to the current local time rather than to DateTime.MinValue.
            this._dateCreated = DateTime.Now;
            this._dateModified = DateTime.Now;
            this._description = string.Empty;
            this._name = string.Empty;
            this._downloadLocation = string.Empty;
            this._previewImage = null;
            this._previewImageUrl = string.Empty;

            NotifyChanges();
        }

        public void PopulateUsersList(List<ISharedUser> sharedUsers)
        {
            Users.Clear();
            DisplayUsers.Clear();

            var addedCount = 0;

            // Duplicates are skipped before any counting, judged by the collection's Contains and
            // therefore by ISharedUser equality.
            foreach (var user in sharedUsers)
            {
                if (Users.Contains(user))
                {
                    continue;
                }

                Users.Add(user);

                // Once five users are displayed, later distinct users go only into Users; with 8
                // distinct users, DisplayUsers holds the first 5 and ExtraUsers becomes 8 - 5 = 3.
                if (addedCount >= 5)
                {
                    continue;
                }

                DisplayUsers.Add(user);
                addedCount++;
            }

            ExtraUsers = Users.Count - DisplayUsers.Count;

            NotifyChanges();
        }

        #endregion
    }
}
