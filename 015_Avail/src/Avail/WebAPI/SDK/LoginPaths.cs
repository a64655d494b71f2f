/*
 * Holds the relative authentication endpoint paths used by login calls. Each method returns one
 * constant. The exception is the provider lookup, which inserts an email into its template.
 */
using Hydrogen.Net.Core.Models;

namespace Avail.WebAPI.SDK
{
    public class LoginPaths
    {
        public const string AUTHN_LOGIN = "authn/login";
        public const string AUTHN_SSO_LOGIN = "authn/sso/login";
        public const string AUTHN_SSO_REFRESH = "authn/sso/refresh";
        public const string AUTHN_REFRESH = "authn/refresh";
        /// <summary>
        /// `{0}` is filled by `AuthenticateGetLoginProviderPath` with the email as passed.
        /// </summary>
        public const string AUTHN_LOGIN_PROVIDER = "authn/{0}/provider";
        public const string AUTHN_POST = "authn";
        public const string AUTH_TOKEN = "auth/token";

        /// <summary>
        /// The plain and SSO variants each have their own login and refresh paths.
        /// </summary>
        public static string AuthenticatePath()
        {
            return AUTHN_LOGIN;
        }

        public static string AuthenticateSSOPath()
        {
            return AUTHN_SSO_LOGIN;
        }

        public static string SSORefreshPath()
        {
            return AUTHN_SSO_REFRESH;
        }

        public static string RefreshPath()
        {
            return AUTHN_REFRESH;
        }

        /// <summary>
        /// `string.Format` inserts the email unchanged, so an email `e` gives `authn/e/provider`.
        /// </summary>
        public static string AuthenticateGetLoginProviderPath(string email)
        {
            return string.Format(AUTHN_LOGIN_PROVIDER, email);
        }

        /// <summary>
        /// Returns the bare `authn` root, which sits apart from the `auth/token` path.
        /// </summary>
        public static string PostPath()
        {
            return AUTHN_POST;
        }

        public static string TokenPath()
        {
            return AUTH_TOKEN;
        }
    }
}
