using System;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Exceptions;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;
using Avail.WebAPI.SDK.Exceptions;
using Hydrogen.Net.Core.Models;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using Configuration = Avail.WebAPI.SDK.Configuration;
using Environment = AVAIL.Infrastructure.Utility.Environment;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Signs the user in through the sign-in page of the auth service (OpenID Connect, shown in the
    /// browser the caller passes), exchanges the provider's tokens for the AVAIL identity, and keeps
    /// that identity in ApplicationContext.LocalCredentials. A persisting login is stored, so the
    /// next run signs in again from it (RefreshAsync).
    /// </summary>
    public class LoginService : AServiceBase, ILoginService
    {
        #region fields
        /// <summary>
        /// App settings naming this application at the auth service.
        /// </summary>
        private const string AUTH_CLIENT_ID = "AuthClientId";
        private const string AUTH_REDIRECT_URI = "AuthRedirectUri";

        private readonly LoginStore _store;

        /// <summary>
        /// One renewal at a time: requests that find the token expired together wait for the
        /// first renewal instead of each sending the refresh token.
        /// </summary>
        private readonly SemaphoreSlim _refreshLock = new SemaphoreSlim(1, 1);
        #endregion

        #region constructors
        public LoginService()
            : this(Environment.AvailAppData("Login", "login.dat"))
        {
        }

        /// <summary>
        /// Stores the login in the given file.
        /// </summary>
        public LoginService(string storedLoginPath)
        {
            _store = new LoginStore(storedLoginPath);
        }
        #endregion

        #region properties
        /// <summary>
        /// True while a user (not an anonymous one) is signed in.
        /// </summary>
        public bool CanLogout => !(ApplicationContext.LocalCredentials?.IsAnonymous ?? true)
            && !string.IsNullOrEmpty(ApplicationContext.LocalCredentials.AccessToken);

        /// <summary>
        /// True while this application holds a signed-in login of its own (access and refresh
        /// token).
        /// </summary>
        public bool HasOwnLogin => ApplicationContext.LocalCredentials?.IsAuthenticated ?? false;
        #endregion

        #region methods
        public async Task<ICallStatus> LoginAsync(IBrowser browser)
        {
            try
            {
                var options = CreateOptions(browser);
                var result = await new OidcClient(options).LoginAsync(new LoginRequest()).ConfigureAwait(false);
                if (result.IsError)
                {
                    LOG.Warn($"Sign-in at the auth service failed: {result.Error} {result.ErrorDescription}");
                    return result.Error == BrowserResultType.UserCancel.ToString()
                        ? new CallStatus(AvailErrorCodes.UserCancelled, result.ErrorDescription ?? string.Empty)
                        : new CallStatus(AvailErrorCodes.AuthenticationException, result.ErrorDescription ?? result.Error);
                }

                var identity = await LoginClient().ActiveDirectoryLoginAsync(new SSOLoginDTO
                {
                    AccessToken = result.AccessToken,
                    Authority = options.Authority,
                    RefreshToken = result.RefreshToken
                }).ConfigureAwait(false);

                ApplicationContext.IdToken = result.IdentityToken;
                SignIn(identity);
                return new CallStatus();
            }
            catch (OperationCanceledException)
            {
                return new CallStatus(AvailErrorCodes.UserCancelled);
            }
            catch (Exception e)
            {
                return Failed(e);
            }
        }

        /// <summary>
        /// The local login is forgotten even when the sign-out page fails; that failure is then
        /// passed on.
        /// </summary>
        public async Task LogoutAsync(IBrowser browser)
        {
            try
            {
                await new OidcClient(CreateOptions(browser))
                    .LogoutAsync(new LogoutRequest { IdTokenHint = ApplicationContext.IdToken })
                    .ConfigureAwait(false);
            }
            finally
            {
                _store.Delete();
                ApplicationContext.IdToken = null;
                ApplicationContext.LocalCredentials?.Reset();
            }
        }

        /// <summary>
        /// Persistent login: signs in with the stored login. Without one the status carries
        /// UserCancelled, which shows no error; a stored login the web API refuses is forgotten.
        /// </summary>
        public async Task<ICallStatus> RefreshAsync()
        {
            try
            {
                var stored = _store.Load();
                if (stored == null || string.IsNullOrEmpty(stored.RefreshToken))
                {
                    return new CallStatus(AvailErrorCodes.UserCancelled, "No stored login.");
                }

                SignIn(await SsoRefreshAsync(stored.AvailUserId ?? Guid.Empty, stored.RefreshToken).ConfigureAwait(false));
                return new CallStatus();
            }
            catch (UnauthorizedException e)
            {
                _store.Delete();
                return new CallStatus(AvailErrorCodes.InvalidTokenException, e.Message);
            }
            catch (Exception e)
            {
                return Failed(e);
            }
        }

        /// <summary>
        /// Renews the current login with its refresh token; a refusal throws.
        /// </summary>
        public async Task<string> RefreshLoginAsync()
        {
            var refused = ApplicationContext.LocalCredentials?.AccessToken;
            await _refreshLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var credentials = ApplicationContext.LocalCredentials;
                // Another caller renewed the token while this one waited.
                if (credentials.AccessToken != refused && ValidateAccessToken())
                {
                    return credentials.AccessToken;
                }

                SignIn(await SsoRefreshAsync(credentials.AvailUserId, credentials.RefreshToken).ConfigureAwait(false));
                return ApplicationContext.LocalCredentials.AccessToken;
            }
            finally
            {
                _refreshLock.Release();
            }
        }

        public bool ValidateAccessToken()
        {
            var accessToken = ApplicationContext.LocalCredentials?.AccessToken;
            if (string.IsNullOrEmpty(accessToken))
            {
                return false;
            }

            var handler = new JwtSecurityTokenHandler();
            return handler.CanReadToken(accessToken) && handler.ReadJwtToken(accessToken).ValidTo > DateTime.UtcNow;
        }

        private Task<ClaimsIdentity> SsoRefreshAsync(Guid availUserId, string refreshToken)
        {
            return LoginClient().SsoRefreshLoginAsync(new SSOLoginDTO
            {
                AvailUserId = availUserId,
                RefreshToken = refreshToken,
                Authority = Configuration.AVAIL_V2_AUTH_SERVICE.ToString()
            });
        }

        /// <summary>
        /// Makes the identity the current login and stores it when it persists.
        /// </summary>
        private void SignIn(ClaimsIdentity identity)
        {
            var credentials = new LocalCredentials(identity);
            ApplicationContext.LocalCredentials = credentials;
            CurrentPrincipalFacade.Instance.SetIdentity(credentials);

            if (credentials.IsPersistingLogin)
            {
                _store.Save(credentials.AvailUserId, credentials.RefreshToken);
            }
        }

        /// <summary>
        /// The sign-in calls go out without a login service, so a refused sign-in is not answered
        /// with another renewal.
        /// </summary>
        private static LoginClient LoginClient()
        {
            return new AvailClient(null).Login;
        }

        private static OidcClientOptions CreateOptions(IBrowser browser)
        {
            var redirectUri = ConfigurationManager.AppSettings[AUTH_REDIRECT_URI];
            return new OidcClientOptions
            {
                Authority = Configuration.AVAIL_V2_AUTH_SERVICE.ToString(),
                ClientId = ConfigurationManager.AppSettings[AUTH_CLIENT_ID],
                RedirectUri = redirectUri,
                PostLogoutRedirectUri = redirectUri,
                Scope = new Provider().Scopes,
                Browser = browser
            };
        }

        private ICallStatus Failed(Exception e)
        {
            switch (e)
            {
                case UnauthorizedException _:
                    LOG.Warn("Sign-in refused: " + e.Message);
                    return new CallStatus(AvailErrorCodes.AuthenticationException, e.Message);
                case AvailWebException webException:
                    LogAvailWebException(webException);
                    return new CallStatus(AvailErrorCodes.UnexpectedErrorOccurredException, e.Message);
                default:
                    LOG.Error("Sign-in failed", e);
                    return new CallStatus(AvailErrorCodes.UnexpectedErrorOccurredException, e.Message);
            }
        }
        #endregion
    }
}
