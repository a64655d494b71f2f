// Plain stand-in for the product's web API server, for tests and local runs only.
// Sign-in service stand-in (OpenID Connect, authorization code with PKCE) at BaseAddress, which the
// desktop's LoginService takes as its authority (AVAIL_V2_AUTH_SERVICE): discovery, the key set,
// a sign-in page that signs in any non-empty email posted to it, token, userinfo and end session.
// Tokens are unsigned (alg "none", so the key set is empty) and the account is never licensed.

using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    public sealed partial class AvailWebApiServer
    {
        private const string OIDC = "oidc/";
        private const string SIGN_IN_PAGE = "<!DOCTYPE html><html><body><form method=\"post\"><input type=\"email\" name=\"email\" /><input type=\"submit\" /></form></body></html>";

        /// <summary>
        /// Codes the sign-in page handed out, until the token endpoint takes them.
        /// </summary>
        private readonly Dictionary<string, (Guid UserId, string ClientId, string RedirectUri, string Challenge)> _authorizationCodes =
            new Dictionary<string, (Guid, string, string, string)>();

        private void RegisterSignInRoutes()
        {
            _routes.Map("GET", ".well-known/openid-configuration", GetOpenIdConfiguration, anonymous: true);
            _routes.Map("GET", OIDC + "keys", request => ApiResponse.Ok(new JObject { ["keys"] = new JArray() }), anonymous: true);
            _routes.Map("GET", OIDC + "authorize", Authorize, anonymous: true);
            _routes.Map("POST", OIDC + "authorize", Authorize, anonymous: true);
            _routes.Map("POST", OIDC + "token", Token, anonymous: true);
            _routes.Map("GET", OIDC + "userinfo", UserInfo);
            _routes.Map("GET", OIDC + "endsession", EndSession, anonymous: true);
        }

        private ApiResponse GetOpenIdConfiguration(ApiRequest request)
        {
            string Endpoint(string name) => new Uri(BaseAddress, OIDC + name).ToString();
            return ApiResponse.Ok(new JObject
            {
                ["issuer"] = BaseAddress.ToString(),
                ["authorization_endpoint"] = Endpoint("authorize"),
                ["token_endpoint"] = Endpoint("token"),
                ["userinfo_endpoint"] = Endpoint("userinfo"),
                ["end_session_endpoint"] = Endpoint("endsession"),
                ["jwks_uri"] = Endpoint("keys")
            });
        }

        /// <summary>
        /// ?response_type=code&amp;client_id=&amp;redirect_uri=&amp;code_challenge=&amp;state=: GET shows
        /// the sign-in page, which posts the email back here; a non-empty email is signed in and sent
        /// to the redirect URI with a code and the state.
        /// </summary>
        private ApiResponse Authorize(ApiRequest request)
        {
            var redirectUri = request.QueryValue("redirect_uri");
            if (request.QueryValue("response_type") != "code" || string.IsNullOrEmpty(request.QueryValue("client_id"))
                || string.IsNullOrEmpty(redirectUri) || string.IsNullOrEmpty(request.QueryValue("code_challenge")))
                return ApiResponse.BadRequest("response_type=code, client_id, redirect_uri and code_challenge are required.");

            var email = request.Method == "POST" ? request.FormValue("email") : null;
            if (string.IsNullOrWhiteSpace(email))
                return ApiResponse.File(Encoding.UTF8.GetBytes(SIGN_IN_PAGE), "text/html; charset=utf-8", null);

            var code = NewSecret();
            _authorizationCodes[code] = (FindOrAddUser(email.Trim(), null).Id, request.QueryValue("client_id"), redirectUri, request.QueryValue("code_challenge"));
            return ApiResponse.Redirect(redirectUri + (redirectUri.Contains("?") ? "&" : "?")
                + "code=" + Uri.EscapeDataString(code) + "&state=" + Uri.EscapeDataString(request.QueryValue("state") ?? string.Empty));
        }

        /// <summary>
        /// Form: grant_type=authorization_code, code, client_id, redirect_uri, code_verifier. Answers
        /// the access token (the web API's own) and an identity token.
        /// </summary>
        private ApiResponse Token(ApiRequest request)
        {
            var code = request.FormValue("code") ?? string.Empty;
            if (request.FormValue("grant_type") != "authorization_code" || !_authorizationCodes.TryGetValue(code, out var issued))
                return TokenError("invalid_grant");

            _authorizationCodes.Remove(code);
            byte[] challenge;
            using (var sha = SHA256.Create())
                challenge = sha.ComputeHash(Encoding.ASCII.GetBytes(request.FormValue("code_verifier") ?? string.Empty));

            if (issued.ClientId != request.FormValue("client_id") || issued.RedirectUri != request.FormValue("redirect_uri")
                || issued.Challenge != Json.Base64UrlEncode(challenge) || !_users.TryGetValue(issued.UserId, out var user))
                return TokenError("invalid_grant");

            var now = DateTimeOffset.UtcNow;
            return ApiResponse.Ok(new JObject
            {
                ["access_token"] = CreateAccessToken(user),
                ["token_type"] = "Bearer",
                ["expires_in"] = (long)TokenLifetime.TotalSeconds,
                ["id_token"] = UnsignedJwt(new JObject
                {
                    ["iss"] = BaseAddress.ToString(),
                    ["sub"] = user.Id.ToString(),
                    ["aud"] = issued.ClientId,
                    ["email"] = user.Email,
                    ["iat"] = now.ToUnixTimeSeconds(),
                    ["exp"] = now.Add(TokenLifetime).ToUnixTimeSeconds()
                })
            });
        }

        private static ApiResponse TokenError(string error)
        {
            var response = ApiResponse.Ok(new JObject { ["error"] = error });
            response.Status = (int)HttpStatusCode.BadRequest;
            return response;
        }

        private ApiResponse UserInfo(ApiRequest request)
        {
            return ApiResponse.Ok(new JObject
            {
                ["sub"] = request.User.Id.ToString(),
                ["email"] = request.User.Email,
                ["given_name"] = request.User.FirstName,
                ["family_name"] = request.User.LastName
            });
        }

        /// <summary>
        /// ?id_token_hint=&amp;post_logout_redirect_uri=: signs the user out (their refresh token no
        /// longer renews a login) and sends the browser to the redirect URI.
        /// </summary>
        private ApiResponse EndSession(ApiRequest request)
        {
            var payload = ReadJwtPayload(request.QueryValue("id_token_hint"));
            if (Guid.TryParse(payload.Str("sub"), out var userId) && _users.TryGetValue(userId, out var user))
                user.RefreshToken = NewSecret();

            var redirectUri = request.QueryValue("post_logout_redirect_uri");
            return string.IsNullOrEmpty(redirectUri) ? ApiResponse.NoContent() : ApiResponse.Redirect(redirectUri);
        }
    }
}
