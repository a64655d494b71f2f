namespace Avail.UI.ViewModels
{
    /// <summary>
    /// The login page: whether the user may leave the login without signing in.
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        private bool _canCancelLogin = true;

        public bool CanCancelLogin
        {
            get => _canCancelLogin;
            set => Set(ref _canCancelLogin, value);
        }
    }
}
