// Plain stand-in for the product's web API server, for tests and local runs only.
// Sign-in stand-in: any non-empty credentials get an unsigned JWT (alg "none") with exp and the
// claims LocalCredentials reads; IsLicensed is always false. No password is checked or kept.

using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    public sealed partial class AvailWebApiServer
    {
        private const string CLAIM_VALUE_TYPE = "http://www.w3.org/2001/XMLSchema#string";
        private const string CLAIM_ISSUER = "LOCAL AUTHORITY";
        private const string GIVEN_NAME = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname";
        private const string SURNAME = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/surname";

        private void RegisterLoginRoutes()
        {
            _routes.Map("POST", "authn/login", Login, anonymous: true);
            _routes.Map("POST", "authn/sso/login", SsoLogin, anonymous: true);
            _routes.Map("POST", "authn", SsoLogin, anonymous: true);
            _routes.Map("POST", "authn/refresh", Refresh, anonymous: true);
            _routes.Map("POST", "authn/sso/refresh", Refresh, anonymous: true);
            _routes.Map("GET", "authn/{email}/provider", GetProvider, anonymous: true);
        }

        /// <summary>
        /// LoginDTO: { AvailUserId, InstanceId, Credentials: { email, password } }.
        /// </summary>
        private ApiResponse Login(ApiRequest request)
        {
            var credentials = request.BodyObject?.Prop("Credentials") as JObject;
            var email = credentials.Str("email");
            var password = credentials.Str("password");

            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                return ApiResponse.Unauthorized("The user name or password is incorrect.");

            var user = FindOrAddUser(email, null);
            return SignIn(user, request.BodyObject.Str("InstanceId"));
        }

        /// <summary>
        /// SSOLoginDTO: the identity provider's AccessToken is the credential. The user is found by
        /// the email in that token when it is a JWT, otherwise by AvailUserId.
        /// </summary>
        private ApiResponse SsoLogin(ApiRequest request)
        {
            var body = request.BodyObject;
            var providerToken = body.Str("AccessToken");
            if (string.IsNullOrEmpty(providerToken))
                return ApiResponse.Unauthorized("The identity provider token is missing.");

            var payload = ReadJwtPayload(providerToken);
            var email = payload.Str("email") ?? payload.Str("preferred_username") ?? payload.Str("upn");

            UserRecord user;
            if (!string.IsNullOrEmpty(email))
                user = FindOrAddUser(email, payload);
            else if (Guid.TryParse(body.Str("AvailUserId"), out var userId) && _users.TryGetValue(userId, out var known))
                user = known;
            else
                user = FindOrAddUser(null, payload);

            return SignIn(user, null);
        }

        /// <summary>
        /// RefreshLoginDTO / SSOLoginDTO: a refresh token this server issued gets a new access token.
        /// </summary>
        private ApiResponse Refresh(ApiRequest request)
        {
            var body = request.BodyObject;
            var refreshToken = body.Str("RefreshToken");
            var user = string.IsNullOrEmpty(refreshToken) ? null : _users.Values.FirstOrDefault(u => u.RefreshToken == refreshToken);

            if (user == null)
                return ApiResponse.Unauthorized("The refresh token is not valid.");

            if (Guid.TryParse(body.Str("AvailUserId"), out var userId) && userId != Guid.Empty && userId != user.Id)
                return ApiResponse.Unauthorized("The refresh token belongs to another user.");

            return SignIn(user, null);
        }

        /// <summary>
        /// Providers are seeded in ProvidersCollection under the email's domain; with none, 204
        /// (the client then holds an empty Provider).
        /// </summary>
        private ApiResponse GetProvider(ApiRequest request)
        {
            var email = request["email"] ?? string.Empty;
            var domain = email.Contains("@") ? email.Substring(email.IndexOf('@') + 1) : email;
            var provider = Store.Get(ProvidersCollection, domain);

            return provider == null ? ApiResponse.NoContent() : ApiResponse.Ok(provider);
        }

        private UserRecord FindOrAddUser(string email, JObject providerClaims)
        {
            var user = email == null ? null : _users.Values.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
            if (user != null)
                return user;

            var local = email == null ? null : email.Split('@')[0];
            user = new UserRecord
            {
                Id = Guid.NewGuid(),
                Email = email,
                FirstName = providerClaims.Str("given_name") ?? local,
                LastName = providerClaims.Str("family_name"),
                AccountId = Guid.NewGuid(),
                NamespaceId = Guid.NewGuid(),
                RefreshToken = NewSecret(),
                DateCreated = DateTime.UtcNow
            };
            _users.Add(user.Id, user);

            // Each new user gets a plan (account) of its own; the plan carries no licence.
            var domain = email != null && email.Contains("@") ? email.Substring(email.IndexOf('@') + 1) : null;
            Store.Put("plans", user.AccountId.ToString(), new JObject
            {
                ["Id"] = user.AccountId.ToString(),
                ["DateCreated"] = user.DateCreated,
                ["DateModified"] = user.DateCreated,
                ["OrganizationName"] = domain,
                ["SeatCount"] = 1,
                ["IsTeam"] = false
            });

            return user;
        }

        private ApiResponse SignIn(UserRecord user, string instanceId)
        {
            if (Guid.TryParse(instanceId, out var instance) && instance != Guid.Empty)
                user.InstanceId = instance;
            else if (user.InstanceId == Guid.Empty)
                user.InstanceId = Guid.NewGuid();

            var accessToken = CreateAccessToken(user);
            return ApiResponse.Ok(ClaimsIdentityJson(user, accessToken));
        }

        /// <summary>
        /// The ClaimsIdentity the login calls deserialize:
        /// { AuthenticationType, NameClaimType, RoleClaimType, Label, Claims: [{ Type, Value, ValueType, Issuer, OriginalIssuer }] }.
        /// </summary>
        private static JObject ClaimsIdentityJson(UserRecord user, string accessToken)
        {
            var claims = new JArray();
            void Add(string type, string value)
            {
                if (value == null)
                    return;

                claims.Add(new JObject
                {
                    ["Type"] = type,
                    ["Value"] = value,
                    ["ValueType"] = CLAIM_VALUE_TYPE,
                    ["Issuer"] = CLAIM_ISSUER,
                    ["OriginalIssuer"] = CLAIM_ISSUER
                });
            }

            Add("AccessToken", accessToken);
            Add("AuthorityRefreshToken", user.RefreshToken);
            Add("AvailId", user.Id.ToString());
            Add("sub", user.Id.ToString());
            Add("PlanId", user.AccountId.ToString());
            Add("Email", user.Email);
            Add("email", user.Email);
            Add("InstanceId", user.InstanceId.ToString());
            Add("NamespaceId", user.NamespaceId.ToString());
            Add("IsAnonymous", bool.FalseString);
            Add("IsLicensed", bool.FalseString);
            Add(GIVEN_NAME, user.FirstName);
            Add(SURNAME, user.LastName);

            return new JObject
            {
                ["AuthenticationType"] = "Bearer",
                ["NameClaimType"] = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name",
                ["RoleClaimType"] = "http://schemas.microsoft.com/ws/2008/06/identity/claims/role",
                ["Label"] = null,
                ["Claims"] = claims
            };
        }

        /// <summary>
        /// An unsigned JWT: base64url(header) "." base64url(payload) "." with an empty signature.
        /// </summary>
        private static string UnsignedJwt(JObject payload)
        {
            var header = new JObject { ["alg"] = "none", ["typ"] = "JWT" };
            return Json.Base64UrlEncode(Encoding.UTF8.GetBytes(Json.Write(header))) + "."
                + Json.Base64UrlEncode(Encoding.UTF8.GetBytes(Json.Write(payload))) + ".";
        }

        private string CreateAccessToken(UserRecord user)
        {
            var now = DateTimeOffset.UtcNow;
            return UnsignedJwt(new JObject
            {
                ["iss"] = BaseAddress.ToString(),
                ["sub"] = user.Id.ToString(),
                ["email"] = user.Email,
                ["AvailId"] = user.Id.ToString(),
                ["PlanId"] = user.AccountId.ToString(),
                ["InstanceId"] = user.InstanceId.ToString(),
                ["jti"] = Guid.NewGuid().ToString("N"),
                ["iat"] = now.ToUnixTimeSeconds(),
                ["nbf"] = now.ToUnixTimeSeconds(),
                ["exp"] = now.Add(TokenLifetime).ToUnixTimeSeconds()
            });
        }

        /// <summary>
        /// The user of a "Bearer {token}" header, or null when the token is missing, unreadable,
        /// past its exp or names no user of this server.
        /// </summary>
        private UserRecord Authenticate(string authorization)
        {
            const string BEARER = "Bearer ";
            if (string.IsNullOrEmpty(authorization) || !authorization.StartsWith(BEARER, StringComparison.OrdinalIgnoreCase))
                return null;

            var payload = ReadJwtPayload(authorization.Substring(BEARER.Length).Trim());
            if (payload == null || !long.TryParse(payload.Str("exp"), out var exp))
                return null;

            if (DateTimeOffset.FromUnixTimeSeconds(exp) <= DateTimeOffset.UtcNow)
                return null;

            if (!Guid.TryParse(payload.Str("AvailId"), out var userId) || !_users.TryGetValue(userId, out var user))
                return null;

            return user;
        }

        private static JObject ReadJwtPayload(string token)
        {
            var parts = token?.Split('.');
            if (parts == null || parts.Length < 2)
                return null;

            var bytes = Json.Base64UrlDecode(parts[1]);
            if (bytes == null)
                return null;

            try
            {
                return Json.Parse(Encoding.UTF8.GetString(bytes)) as JObject;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }

        private static string NewSecret()
        {
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);

            return Json.Base64UrlEncode(bytes);
        }
    }
}
