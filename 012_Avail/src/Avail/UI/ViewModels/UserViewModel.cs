/*
 * Wraps one User for display. The name and email properties read from and write straight to the
 * wrapped object with no change notification. Only IsSelected is stored in this class.
 */
using Hydrogen.Net.Core.Models;

namespace Avail.UI.ViewModels
{
    public class UserViewModel : ViewModelBase
    {
        /// <summary>
        /// Username is backed by the user's email, so setting it changes User.Email.
        /// </summary>
        public string Username
        {
            get { return _user.Email; }
            set
            {
                _user.Email = value;
            }
        }
        /// <summary>
        /// Joined with a single space. A missing part concatenates as empty text, so the result may
        /// have a leading or trailing space.
        /// </summary>
        public string Name => _user.FirstName + " " + _user.LastName;
        public string FirstName
        {
            get { return _user.FirstName; }
            set
            {
                _user.FirstName = value;
            }
        }
        public string LastName
        {
            get { return _user.LastName; }
            set
            {
                _user.LastName = value;
            }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        public User User => _user;

        
        private readonly User _user;
        private bool _isSelected;

        public UserViewModel(User user)
        {
            _user = user;
        }
    }
}
