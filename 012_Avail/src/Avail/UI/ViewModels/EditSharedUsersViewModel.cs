/*
 * Holds the state of an edit form for one shared user. It keeps a copy of the user, wrappers for
 * the user's membership and permission, and flags for whether this is the current user and whether
 * the email is valid. The constructor builds a new SharedUser from the given user's Email, Status,
 * Permission and DisplayName. Changes to User's own properties therefore do not reach the object
 * that was passed in.
 */
using System.ComponentModel;
using System.Net.Mail;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// EditSharedUser view model
    /// </summary>
    public class EditSharedUsersViewModel : ViewModelBase
    {
        const string MEMBER = "Member";

        private bool _isCurrentUser;
        private ISharedUser _user;
        private bool isValidEmail = true;
        private PermissionViewModel _permission;
        private MemberTypeViewModel _membership;

        public ISharedUser User
        {
            get => _user;
            set => Set(ref _user, value, "User");
        }

        public bool IsCurrentUser
        {
            get => _isCurrentUser;
            set => Set(ref _isCurrentUser, value, "IsCurrentUser");
        }

        public bool IsValidEmail
        {
            get => isValidEmail;
            set => Set(ref isValidEmail, value, "IsValidEmail");
        }

        public bool IsGuest
        {
            // This needs Membership to be non-null; the constructor sets it. Any membership name
            // other than "Member", including a null name, counts as guest.
            get => Membership.Name != MEMBER; 
        }

        public PermissionViewModel Permission
        {
            get => _permission; 
            set => Set(ref _permission, value, "Permission");
        }
        public MemberTypeViewModel Membership
        {
            get => _membership;
            set => Set(ref _membership, value, "Membership");
        }

        public EditSharedUsersViewModel(ISharedUser user, bool status)
        {
            // copy user
            User = new SharedUser() { Email = user.Email, Status = user.Status, Permission = user.Permission, DisplayName = user.DisplayName };
            // Membership is not copied into the new SharedUser above. After construction it lives
            // only in this wrapper.
            Membership = new MemberTypeViewModel(user.Membership);
            Permission = new PermissionViewModel(user.Permission);
            IsCurrentUser = status;

            IsValidEmail = true;
        }

    }
}
