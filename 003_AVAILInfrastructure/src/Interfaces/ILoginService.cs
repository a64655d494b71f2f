using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Signs the user in and keeps the access token current; the web API clients ask it for a
    /// fresh token when the current one has expired or was refused.
    /// </summary>
    public interface ILoginService
    {
        bool CanLogout { get; }

        bool HasOwnLogin { get; }

        /// <summary>
        /// Signs in through the sign-in page shown in the browser.
        /// </summary>
        Task<ICallStatus> LoginAsync(IBrowser browser);

        /// <summary>
        /// Signs out through the browser and forgets the stored login.
        /// </summary>
        Task LogoutAsync(IBrowser browser);

        /// <summary>
        /// Signs in again from the stored login (persistent login).
        /// </summary>
        Task<ICallStatus> RefreshAsync();

        /// <summary>
        /// Renews the login and returns the new access token.
        /// </summary>
        Task<string> RefreshLoginAsync();

        /// <summary>
        /// False when the current access token is missing or past its expiry.
        /// </summary>
        bool ValidateAccessToken();
    }
}
