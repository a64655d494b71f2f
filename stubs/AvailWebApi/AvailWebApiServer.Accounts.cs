// Plain stand-in for the product's web API server, for tests and local runs only.
// Users, plans (accounts: the plan, its users, groups, flags, keys, global exclusions) and links.

using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    public sealed partial class AvailWebApiServer
    {
        private const string PLANS = "plans";
        private const string KEYS = "keys/";
        private const string LINKS = "links";
        private const string GLOBAL_EXCLUSIONS = "globalexclusions/";

        private void RegisterAccountRoutes()
        {
            _routes.Map("GET", "users/{id}", GetUser);

            _routes.Map("GET", "plans/{accountId}", GetPlan);
            _routes.Map("POST", "plans", SavePlan);
            _routes.Map("GET", "plans/{accountId}/groups", GetPlanGroups);
            _routes.Map("GET", "plans/{accountId}/flags", GetPlanFlags);
            _routes.Map("GET", "plans/{accountId}/users", GetPlanUsers);
            _routes.Map("GET", "plans/{accountId}/search", SearchPlanUsers);
            _routes.Map("GET", "plans/{accountId}/keys", GetPlanKeys);
            _routes.Map("POST", "plans/{accountId}/keys", AddPlanKeys);
            _routes.Map("DELETE", "plans/{accountId}/keys", DeletePlanKeys);
            _routes.Map("GET", "plans/{accountId}/globalexclusions", GetGlobalExclusions);

            _routes.Map("POST", "links", CreateLink);
            _routes.Map("GET", "links/{id}", GetLink);
        }

        private ApiResponse GetUser(ApiRequest request)
        {
            return Guid.TryParse(request["id"], out var id) && _users.TryGetValue(id, out var user)
                ? ApiResponse.Ok(user.ToJson())
                : ApiResponse.NotFound("User");
        }

        /// <summary>
        /// Only the caller's own plan is answered.
        /// </summary>
        private ApiResponse GetPlan(ApiRequest request)
        {
            if (!Json.IdEquals(request["accountId"], request.User.AccountId.ToString()))
                return ApiResponse.Error(System.Net.HttpStatusCode.Forbidden, "The plan belongs to another account.");

            var plan = Store.Get(PLANS, request["accountId"]);
            return plan == null ? ApiResponse.NotFound("Plan") : ApiResponse.Ok(plan);
        }

        /// <summary>
        /// Body: the plan; it replaces the stored plan with the same Id, which must be the caller's.
        /// </summary>
        private ApiResponse SavePlan(ApiRequest request)
        {
            var plan = request.BodyObject;
            var stored = Store.Get(PLANS, plan.Str("Id"));
            if (stored == null)
                return ApiResponse.NotFound("Plan");
            if (!Json.IdEquals(plan.Str("Id"), request.User.AccountId.ToString()))
                return ApiResponse.Error(System.Net.HttpStatusCode.Forbidden, "The plan belongs to another account.");

            plan.Set("DateCreated", stored.Prop("DateCreated"));
            plan.Set("DateModified", DateTime.UtcNow);
            Store.Put(PLANS, plan.Str("Id"), plan);
            return ApiResponse.Ok(plan);
        }

        private ApiResponse GetPlanGroups(ApiRequest request)
        {
            return ApiResponse.Ok(new JArray(Store.All(GroupsCollection + request["accountId"]).Where(g => g.Bool("IsGroup"))));
        }

        private ApiResponse GetPlanFlags(ApiRequest request)
        {
            return ApiResponse.Ok(new JArray(Store.All(FlagsCollection + request["accountId"])));
        }

        private ApiResponse GetPlanUsers(ApiRequest request)
        {
            return ApiResponse.Ok(new JArray(_users.Values.Where(u => Json.IdEquals(u.AccountId.ToString(), request["accountId"])).Select(u => u.ToJson())));
        }

        /// <summary>
        /// plans/{accountId}/search?query=&amp;isGroupSearch=&amp;excludeEveryone=: the plan's users
        /// (or, for a group search, its groups) whose email or name contains the query.
        /// </summary>
        private ApiResponse SearchPlanUsers(ApiRequest request)
        {
            var accountId = request["accountId"];
            var query = request.QueryValue("query") ?? string.Empty;
            bool Matches(string text) => text != null && text.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0;

            if (bool.TryParse(request.QueryValue("isGroupSearch"), out var isGroupSearch) && isGroupSearch)
            {
                var groups = Store.All(GroupsCollection + accountId)
                    .Where(g => g.Bool("IsGroup") && (Matches(g.Str("Email")) || Matches(g.Str("DisplayName"))))
                    .Select(g => new JObject { ["Id"] = Guid.Empty.ToString(), ["Email"] = g.Str("Email"), ["DisplayName"] = g.Str("DisplayName") });
                return ApiResponse.Ok(new JArray(groups));
            }

            var users = _users.Values
                .Where(u => Json.IdEquals(u.AccountId.ToString(), accountId))
                .Where(u => Matches(u.Email) || Matches(u.DisplayName))
                .Select(u => u.ToJson());

            return ApiResponse.Ok(new JArray(users));
        }

        /// <summary>
        /// The plan's custom keys as ParameterDefinition { Id, Name, Name_Lowered }.
        /// </summary>
        private ApiResponse GetPlanKeys(ApiRequest request)
        {
            return ApiResponse.Ok(new JArray(Store.All(KEYS + request["accountId"])));
        }

        /// <summary>
        /// Body: [key name].
        /// </summary>
        private ApiResponse AddPlanKeys(ApiRequest request)
        {
            var collection = KEYS + request["accountId"];
            foreach (var name in Keys(request.BodyArray).Where(k => k.Length > 0))
            {
                if (Store.Get(collection, name) != null)
                    continue;

                var now = DateTime.UtcNow;
                Store.Put(collection, name, new JObject
                {
                    ["Id"] = Guid.NewGuid().ToString(),
                    ["DateCreated"] = now,
                    ["DateModified"] = now,
                    ["Name"] = name,
                    ["Name_Lowered"] = name.ToLowerInvariant(),
                    ["IsReserved"] = false
                });
            }

            return ApiResponse.NoContent();
        }

        private ApiResponse DeletePlanKeys(ApiRequest request)
        {
            foreach (var name in Keys(request.BodyArray))
                Store.Remove(KEYS + request["accountId"], name);

            return ApiResponse.NoContent();
        }

        private ApiResponse GetGlobalExclusions(ApiRequest request)
        {
            return ApiResponse.Ok(new JArray(Store.All(GLOBAL_EXCLUSIONS + request["accountId"])));
        }

        /// <summary>
        /// Body: Link { ChannelId, ContentId, Query }; answers the new link's id (a JSON string).
        /// </summary>
        private ApiResponse CreateLink(ApiRequest request)
        {
            var link = request.BodyObject;
            if (link == null)
                return ApiResponse.BadRequest("A link is required.");

            var id = Guid.NewGuid().ToString("N").Substring(0, 12);
            Store.Put(LINKS, id, link);
            return ApiResponse.Ok(new JValue(id));
        }

        private ApiResponse GetLink(ApiRequest request)
        {
            var link = Store.Get(LINKS, request["id"]);
            return link == null ? ApiResponse.NotFound("Link") : ApiResponse.Ok(link);
        }
    }
}
