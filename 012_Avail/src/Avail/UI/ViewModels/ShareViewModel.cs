/*
 * Backs the sharing view for one channel: who it is shared with, user search results, pending
 * invitations, and the choices offered for permission and member type. SetChannel stores the
 * channel and its name, then PopulateSharedUsersList fills UsersList and relabels invited users as
 * pending. PopulateSearchResultsList turns search hits that are not already in UsersList into new
 * SharedUser entries that have no permission. Writing SearchValue drives the searching and busy
 * flags and clears old results, SetNotBusy clears the busy flags once work finishes, and Reset
 * returns the search state to its starting values.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using AVAIL.Infrastructure.Interfaces;
using System.ComponentModel;
using Avail.UI.Converters;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;

namespace Avail.UI.ViewModels
{
    public class ShareViewModel : ViewModelBase
    {
        /// <summary>
        /// Text that replaces the display name of invited users; it is also exposed through
        /// PendingInvitation for binding.
        /// </summary>
        private const string PENDING_INVITATION = "pending invitation";

        private string _searchValue = string.Empty;
        private string _alertMsg = string.Empty;
        private bool _isSearching;
        private bool _isBusyLoading;
        private bool _isSearchGroupsOnly;
        public string PendingInvitation => PENDING_INVITATION;
        private EditSharedUsersViewModel _invitation;
        private bool _isError;
        private bool _isSaveChanges;
        private bool _filterGroups;
        private bool _isTeam;
        private bool _arePermissionsEnabled;
        private IChannel _channel;
        private string _channelName;

        /// <summary>
        /// The setter is private and SetChannel writes the field directly, so the channel only
        /// changes through SetChannel.
        /// </summary>
        public virtual IChannel Channel
        {
            get { return _channel; }
            private set
            {
                _channel = value;
            }
        }

        public string SearchValue
        {
            get { return _searchValue; }

            set
            {
                _searchValue = value;
                NotifyPropertyChanged(null);
                // Empty text ends searching unless groups-only search is on; for example, clearing
                // the box with groups-only off sets IsSearching false and keeps the old results,
                // while with groups-only on it starts a search with an empty list.
                if (string.IsNullOrEmpty(_searchValue) && !IsSearchGroupsOnly)
                {
                    IsSearching = false;
                    return;
                }

                // Any other value marks a search as running and busy and clears stale results, so
                // they do not show while new ones load; SetNotBusy must be called afterwards.
                IsSearching = true;
                IsBusy = true;
                SearchResultsList.Clear();
            }
        }

        public string ChannelName
        {
            get { return _channelName; }
            set
            {
                Set(ref _channelName, value);
            }
        }

        public string AlertMsg
        {
            get { return _alertMsg; }
            set
            {
                Set(ref _alertMsg, value);
            }
        }

        public bool IsError
        {
            get { return _isError; }
            set
            {
                Set(ref _isError, value);
            }
        }

        public bool IsTeam
        {
            get { return _isTeam; }
            set
            {
                Set(ref _isTeam, value);
            }
        }

        public bool ArePermissionsEnabled
        {
            get { return _arePermissionsEnabled; }
            set
            {
                Set(ref _arePermissionsEnabled, value);
            }
        }

        public bool IsSaveChanges
        {
            get { return _isSaveChanges; }
            set
            {
                Set(ref _isSaveChanges, value);
            }
        }

        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                Set(ref _isSearching, value);
            }
        }

        public bool IsSearchGroupsOnly
        {
            get { return _isSearchGroupsOnly; }
            set
            {
                Set(ref _isSearchGroupsOnly, value);
            }
        }

        public bool IsBusyLoading
        {
            get { return _isBusyLoading; }
            set
            {
                Set(ref _isBusyLoading, value);
            }
        }

        public bool FilterGroups
        {
            get { return _filterGroups; }
            set
            {
                Set(ref _filterGroups, value);
            }
        }

        public EditSharedUsersViewModel Invitation
        {
            get { return _invitation; }
            set
            {
                Set(ref _invitation, value);
            }
        }

        public ObservableCollection<EditSharedUsersViewModel> UsersList { get; set; }

        public ObservableCollection<ISharedUser> SearchResultsList { get; set; }

        public ObservableCollection<PermissionViewModel> Permissions { get; set; }

        public ObservableCollection<MemberTypeViewModel> MemberTypes { get; set; }

        public ObservableCollection<EditSharedUsersViewModel> Invitations { get; set; }

        /// <summary>
        /// Read from the stored credentials on every get, with no change notice, so the value is
        /// only refreshed when a binding reads it again.
        /// </summary>
        public Visibility AccountInviteVisibility 
        {
            get
            {
                var hasInvite = ApplicationContext.LocalCredentials.GetObject<bool>("Invitation.See");
                return !hasInvite ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public ShareViewModel()
        {
            // Initialize is public, and calling it again swaps in new empty collections without a
            // change notice, because these are plain auto-properties.
            Initialize();
        }

        public void Initialize()
        {
            Permissions = new ObservableCollection<PermissionViewModel>();
            UsersList = new ObservableCollection<EditSharedUsersViewModel>();
            SearchResultsList = new ObservableCollection<ISharedUser>();
            Invitations = new ObservableCollection<EditSharedUsersViewModel>();
            MemberTypes = new ObservableCollection<MemberTypeViewModel>();
            SetComboxSelections();
        }

        public void SetChannel(IChannel channel)
        {
            // Both fields are written directly, bypassing Set, and NotifyChanges follows; a null
            // channel throws when its Name is read.
            _channel = channel;
            _channelName = channel.Name;
            NotifyChanges();
        }

        public void PopulateSharedUsersList(ObservableCollection<ISharedUser> sharedUsers)
        {
            PopulateUsersList(sharedUsers);
        }

        public void PopulateSearchResultsList(List<IUser> results)
        {
            PopulateSearchResults(results);
        }

        public void Reset()
        {
            // The flags are cleared before SearchValue, so the setter sees groups-only off, takes
            // the empty-text path and does not set IsBusy.
            FilterGroups = false;
            IsSearchGroupsOnly = false;
            IsSearching = false;
            SearchValue = string.Empty;
        }

        public void SetNotBusy()
        {
            IsBusy = false;
            IsBusyLoading = false;
        }

        private void PopulateUsersList(ObservableCollection<ISharedUser> sharedUsers)
        {
            UsersList.Clear();
            foreach (var sharedUser in sharedUsers)
            {
                if (sharedUser.Status == ShareStatus.Invited)
                {
                    // This changes the DisplayName on the caller's user object itself, not on a
                    // copy made here.
                    sharedUser.DisplayName = PENDING_INVITATION;
                }

                UsersList.Add(new EditSharedUsersViewModel(sharedUser, true));
            }
        }

        private void PopulateSearchResults(List<IUser> results)
        {
            SearchResultsList.Clear();
            
            foreach (var rUser in results)
            {
                // Matching is by email against UsersList, so shared users must be populated first
                // or already-shared users reappear as results.
                if (!UsersList.Any(i => i.User.Email == rUser.Email))
                {
                    // A hit becomes a new SharedUser with status Added and permission None,
                    // carrying over only the email and display name.
                    var newUser = new SharedUser(rUser.Email, ShareStatus.Added, SharePermissions.None)
                    {
                        DisplayName = rUser.DisplayName
                    };

                    SearchResultsList.Add(newUser);
                }
            }
        }

        private void SetComboxSelections()
        {
            // View comes before None and Member before Owner, which sets the order of the choices.
            Permissions.Clear();
            Permissions.Add(new PermissionViewModel(SharePermissions.View));
            Permissions.Add(new PermissionViewModel(SharePermissions.None));

            MemberTypes.Clear();
            MemberTypes.Add(new MemberTypeViewModel(MemberType.Member));
            MemberTypes.Add(new MemberTypeViewModel(MemberType.Owner));
        }
    }
}
