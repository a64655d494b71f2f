using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Services;

namespace Avail.UI.Lenses
{
    /// <summary>
    /// Gives the current access token, renewing the login first when the token has expired.
    /// </summary>
    public class AccessTokenProvider : IAccessTokenProvider
    {
        private readonly ILoginService _loginService;

        public AccessTokenProvider(ILoginService loginService)
        {
            _loginService = loginService;
        }

        public async Task<string> GetAccessTokenAsync()
        {
            if (_loginService.ValidateAccessToken())
            {
                return ApplicationContext.LocalCredentials.AccessToken;
            }
            return await _loginService.RefreshLoginAsync();
        }
    }
}
