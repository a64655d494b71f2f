/*
 * Builds relative paths for connector content and for the connector authorization flow: checking
 * status, starting authorization with a redirect URL, sending credentials, and storing a returned
 * code. The authorization paths upper-case the connector Guid. Every caller-supplied string except
 * the content id is URL-encoded before formatting.
 */
using System;
using System.Web;

namespace Avail.WebAPI.SDK
{
    public class ConnectorPaths
    {
        public const string GET_CONTENT = "connector/{0}/content/{1}";
        public const string IS_AUTHORIZED = "connectors/auth/isAuthorized/{0}";
        public const string AUTHORIZE_CONNECTOR = "connectors/auth/Authorize/{0}?redirectUrl={1}";
        public const string AUTHORIZE_CONNECTOR_WITH_CREDENTIALS = "connectors/auth/{0}?login={1}&password={2}";
        public const string CONFIRM_CODE = "connectors/auth/StoreAuthData/{0}?code={1}&redirectUrl={2}";

        public const string DEFAULT_URL = "https://portal.example/";


        /// <summary>
        /// Uses the singular connector prefix and the Guid's default lowercase form, and inserts
        /// contentId as given.
        /// </summary>
        public static string GetContentPath(Guid connectorId, string contentId)
        {
            return string.Format(GET_CONTENT, connectorId.ToString(), contentId);
        }

        /// <summary>
        /// Upper-casing means the Guid's hex letters appear in capitals in the path, unlike the
        /// lowercase form that string.Format would give on its own.
        /// </summary>
        public static string GetIsAuthorizedPath(Guid connectorId)
        {
            return string.Format(IS_AUTHORIZED, connectorId.ToString().ToUpper());
        }

        public static string GetAuthorizePath(Guid connectorId, string redirectUrl)
        {
            // redirectUrl is URL-encoded so any & or ? inside it stays part of the value.
            return string.Format(AUTHORIZE_CONNECTOR, connectorId.ToString().ToUpper(), HttpUtility.UrlEncode(redirectUrl));
        }

        /// <summary>
        /// UrlEncode turns a value such as a&amp;b=c into a%26b%3dc, so the characters cannot end
        /// the query value early; a null value formats as empty.
        /// </summary>
        public static string GetAuthorizeWithCredentialsPath(Guid connectorId, string username, string password)
        {
            return string.Format(AUTHORIZE_CONNECTOR_WITH_CREDENTIALS, connectorId.ToString().ToUpper(), HttpUtility.UrlEncode(username), HttpUtility.UrlEncode(password));
        }

        public static string GetConfirmAndStoreCodePath(Guid connectorId, string code, string redirectUrl)
        {
            // The code and redirectUrl are URL-encoded.
            return string.Format(CONFIRM_CODE, connectorId.ToString().ToUpper(), HttpUtility.UrlEncode(code), HttpUtility.UrlEncode(redirectUrl));
        }
    }
}
