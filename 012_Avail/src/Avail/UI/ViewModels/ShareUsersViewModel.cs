/*
 * Keeps the lists behind a share dialog: users the item is already shared with, recent users who
 * are not yet shared with, and a combined edit list built from both. PopulateSharedUsersList
 * should run before PopulateRecentUsersList, because recent users are filtered by email against
 * Users and the edit list is then rebuilt from both lists. AddNewUsers moves SharedUser entries
 * picked into NewUsers over to Users. Permissions holds the descriptions of the View and None
 * permissions for a picker.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Avail.UI.Converters;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;

namespace Avail.UI.ViewModels
{
    public class ShareUsersViewModel : ViewModelBase
    {
        private string _userEmailToAdd = string.Empty;

        public string UserEmailToAdd
        {
            get { return _userEmailToAdd; }
            set
            {
                Set(ref _userEmailToAdd, value);
            }
        }

        public ObservableCollection<ISharedUser> Users { get; set; }

        /// <summary>
        /// Typed as object, so AddNewUsers has to filter out anything that is not exactly a
        /// SharedUser.
        /// </summary>
        public ObservableCollection<object> NewUsers { get; set; }

        public ObservableCollection<ISharedUser> RecentUsers { get; set; }

        public ObservableCollection<ISharedUser> AllRecentUsers { get; set; }

        public ObservableCollection<string> Permissions { get; set; }

        public ObservableCollection<EditSharedUsersViewModel> EditUsersList { get; set; }

        public ShareUsersViewModel()
        {
            Users = new ObservableCollection<ISharedUser>();
            RecentUsers = new ObservableCollection<ISharedUser>();
            AllRecentUsers = new ObservableCollection<ISharedUser>();
            NewUsers = new ObservableCollection<object>();
            Permissions = new ObservableCollection<string>();
            EditUsersList = new ObservableCollection<EditSharedUsersViewModel>();
            SetSharePermissions();
        }

        public void ResetUserToAdd()
        {
            UserEmailToAdd = string.Empty;
        }

        public void PopulateSharedUsersList(ObservableCollection<ISharedUser> sharedUsers)
        {
            Users.Clear();
            foreach (var user in sharedUsers)
            {
                // Contains relies on the element type's own equality, unlike the email match used
                // for recent users below.
                if (!Users.Contains(user))
                {
                    Users.Add(user);
                }
            }
        }

        public void PopulateRecentUsersList(ObservableCollection<ISharedUser> recentUsers)
        {
            RecentUsers.Clear();
            AllRecentUsers.Clear();
            // The same instance is refilled with a copy of the input, so anything bound to it
            // sees the new entries.
            foreach (var user in recentUsers)
            {
                // AllRecentUsers keeps every recent user, while RecentUsers keeps only those not
                // already shared.
                AllRecentUsers.Add(user);
            }

            foreach (var rUser in recentUsers)
            {
                // Recent users are matched by email; for example, with recent users a and b and
                // only a already shared, RecentUsers receives just b.
                if (!Users.Any(i => i.Email == rUser.Email))
                {
                    RecentUsers.Add(rUser);
                }
            }

            PopulateEditUsersList();
        }

        public void PopulateEditUsersList()
        {
            EditUsersList.Clear();
            foreach (var user in Users)
            {
                // Current users are wrapped with true and recent ones with false, so the two kinds
                // stay distinguishable in one list.
                EditUsersList.Add(new EditSharedUsersViewModel(user, true));
            }

            foreach (var user in RecentUsers)
            {
                var recentUser = new EditSharedUsersViewModel(user, false);
                // Recent users enter the edit list with no permission until one is chosen.
                recentUser.User.Permission = SharePermissions.None;
                EditUsersList.Add(recentUser);
            }
        }

        public void SetSharePermissions()
        {
            // Permissions has a public setter, so this guards against it being set to null after
            // construction.
            if (Permissions == null)
            {
                Permissions = new ObservableCollection<string>();
            }

            Permissions.Clear();
            var enumToDescriptionConverter = new EnumToDescriptionConverter();
            // The View entry is added before None, which fixes the order the choices appear in.
            Permissions.Add(enumToDescriptionConverter.GetEnumDescription(SharePermissions.View));
            Permissions.Add(enumToDescriptionConverter.GetEnumDescription(SharePermissions.None));
        }

        public void AddNewUsers()
        {
            if (NewUsers != null)
            {
                foreach (var newUser in NewUsers)
                {
                    // An exact type check, so subclasses of SharedUser and any other objects are
                    // skipped.
                    if (newUser.GetType() == typeof(SharedUser))
                    {
                        Users.Add(newUser as SharedUser);
                    }
                }
            }

            // Cleared even when entries were skipped, so unsupported entries are discarded.
            NewUsers.Clear();
        }
    }
}
