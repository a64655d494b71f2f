// Plain stand-in for the product's web API server, for tests and local runs only.
// Channel groups, add-in applications, palettes, related-content categories, key cards, dynamic
// paths and the application configuration.

using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    public sealed partial class AvailWebApiServer
    {
        private const string CHANNEL_GROUPS = "channelgroups";
        private const string PALETTES = "palettes";
        private const string PALETTE_CONTENT = "palettecontent/";
        private const string CATEGORIES = "categories";
        private const string DYNAMIC_PATHS = "dynamicpaths/";

        private void RegisterGroupRoutes()
        {
            _routes.Map("GET", "channelgroups", GetChannelGroups);
            _routes.Map("POST", "channelgroups", CreateChannelGroup);
            _routes.Map("GET", "channelgroups/{id}", GetChannelGroup);
            _routes.Map("PUT", "channelgroups/{id}", UpdateChannelGroup);
            _routes.Map("DELETE", "channelgroups/{id}", DeleteChannelGroup);
            _routes.Map("POST", "channelgroups/{id}/channels/{channelId}", AddChannelToGroup);
            _routes.Map("DELETE", "channelgroups/{id}/channels/{channelId}", RemoveChannelFromGroup);
            _routes.Map("GET", "channelgroups/{id}/applications", GetChannelGroupApplications);

            _routes.Map("GET", "addinapplications", GetApplications);
            _routes.Map("GET", "addinapplications/{id}", GetApplication);
            _routes.Map("GET", "addinapplications/{id}/channelgroups", GetApplicationChannelGroups);
            _routes.Map("PUT", "addinapplications/{id}/channelgroups", UpdateApplicationChannelGroups);
            _routes.Map("POST", "addinapplications/{id}/channelgroups/{groupId}", AddApplicationChannelGroup);
            _routes.Map("DELETE", "addinapplications/{id}/channelgroups/{groupId}", RemoveApplicationChannelGroup);

            _routes.Map("GET", "Palettes", GetPalettes);
            _routes.Map("POST", "Palettes", CreatePalette);
            _routes.Map("GET", "Palettes/{id}", GetPalette);
            _routes.Map("PUT", "Palettes/{id}", UpdatePalette);
            _routes.Map("DELETE", "Palettes/{id}", DeletePalette);
            _routes.Map("GET", "Palettes/{id}/content", GetPaletteContent);
            _routes.Map("POST", "Palettes/{id}/content", AddPaletteContent);
            _routes.Map("DELETE", "Palettes/{id}/content/{contentId}", RemovePaletteContent);
            _routes.Map("POST", "Palettes/{id}/users", AddPaletteUser);
            _routes.Map("DELETE", "Palettes/{id}/users/{userId}", RemovePaletteUser);

            _routes.Map("GET", "categories", GetCategories);
            _routes.Map("POST", "categories", CreateCategories);
            _routes.Map("PUT", "categories", UpdateCategories);
            _routes.Map("DELETE", "categories/{id}", DeleteCategory);

            _routes.Map("GET", "keycards/layouts", GetKeyCardLayouts);

            _routes.Map("GET", "dynamicpaths/configurations", GetDynamicPathConfigs);
            _routes.Map("GET", "dynamicpaths", GetDynamicPaths);
            _routes.Map("POST", "dynamicpaths", AddDynamicPaths);

            _routes.Map("GET", "applicationconfiguration", GetApplicationConfiguration);
        }

        #region Channel groups

        /// <summary>
        /// The channel groups of the caller's plan.
        /// </summary>
        private ApiResponse GetChannelGroups(ApiRequest request)
        {
            return ApiResponse.Ok(new JArray(Store.All(CHANNEL_GROUPS).Where(g => Json.IdEquals(g.Str("AccountId"), request.User.AccountId.ToString()))));
        }

        private ApiResponse CreateChannelGroup(ApiRequest request)
        {
            var group = request.BodyObject;
            if (group == null)
                return ApiResponse.BadRequest("A channel group is required.");

            var id = group.Str("Id");
            if (Json.IsEmptyId(id))
                id = Guid.NewGuid().ToString();

            var now = DateTime.UtcNow;
            group.Set("Id", id);
            group.Set("AccountId", request.User.AccountId.ToString());
            group.Set("DateCreated", now);
            group.Set("DateModified", now);
            if (group.Arr("Channels") == null)
                group.Set("Channels", new JArray());

            Store.Put(CHANNEL_GROUPS, id, group);
            return ApiResponse.Ok(group);
        }

        private ApiResponse GetChannelGroup(ApiRequest request)
        {
            var group = Store.Get(CHANNEL_GROUPS, request["id"]);
            return group == null ? ApiResponse.NotFound("Channel group") : ApiResponse.Ok(group);
        }

        private ApiResponse UpdateChannelGroup(ApiRequest request)
        {
            var stored = Store.Get(CHANNEL_GROUPS, request["id"]);
            var group = request.BodyObject;
            if (stored == null)
                return ApiResponse.NotFound("Channel group");
            if (group == null)
                return ApiResponse.BadRequest("A channel group is required.");

            group.Set("Id", stored.Str("Id"));
            group.Set("AccountId", stored.Prop("AccountId"));
            group.Set("DateCreated", stored.Prop("DateCreated"));
            group.Set("DateModified", DateTime.UtcNow);
            if (group.Arr("Channels") == null)
                group.Set("Channels", stored.Prop("Channels"));

            Store.Put(CHANNEL_GROUPS, stored.Str("Id"), group);
            ReplaceGroupInApplications(group);
            return ApiResponse.Ok(group);
        }

        private ApiResponse DeleteChannelGroup(ApiRequest request)
        {
            var stored = Store.Get(CHANNEL_GROUPS, request["id"]);
            if (stored == null)
                return ApiResponse.NotFound("Channel group");

            Store.Remove(CHANNEL_GROUPS, stored.Str("Id"));
            foreach (var application in Store.All(ApplicationsCollection))
                RemoveById(application.Arr("ChannelGroups"), stored.Str("Id"));

            return ApiResponse.NoContent();
        }

        private ApiResponse AddChannelToGroup(ApiRequest request)
        {
            var group = Store.Get(CHANNEL_GROUPS, request["id"]);
            var channel = FindChannel(request["channelId"]);
            if (group == null)
                return ApiResponse.NotFound("Channel group");
            if (channel == null)
                return ApiResponse.NotFound("Channel");

            var channels = group.Arr("Channels");
            if (channels == null)
            {
                channels = new JArray();
                group.Set("Channels", channels);
            }

            if (!channels.OfType<JObject>().Any(c => Json.IdEquals(c.Str("Id"), channel.Str("Id"))))
                channels.Add(ChannelRef(ChannelId(channel)));

            group.Set("DateModified", DateTime.UtcNow);
            ReplaceGroupInApplications(group);
            return ApiResponse.Ok(group);
        }

        private ApiResponse RemoveChannelFromGroup(ApiRequest request)
        {
            var group = Store.Get(CHANNEL_GROUPS, request["id"]);
            if (group == null)
                return ApiResponse.NotFound("Channel group");

            RemoveById(group.Arr("Channels"), request["channelId"]);
            group.Set("DateModified", DateTime.UtcNow);
            ReplaceGroupInApplications(group);
            return ApiResponse.Ok(group);
        }

        private ApiResponse GetChannelGroupApplications(ApiRequest request)
        {
            var groupId = request["id"];
            var applications = Store.All(ApplicationsCollection)
                .Where(a => (a.Arr("ChannelGroups") ?? new JArray()).OfType<JObject>().Any(g => Json.IdEquals(g.Str("Id"), groupId)));

            return ApiResponse.Ok(new JArray(applications));
        }

        private static void RemoveById(JArray items, string id)
        {
            items?.OfType<JObject>().Where(i => Json.IdEquals(i.Str("Id"), id)).ToList().ForEach(i => i.Remove());
        }

        /// <summary>
        /// Applications hold copies of their channel groups; a changed group is copied again.
        /// </summary>
        private void ReplaceGroupInApplications(JObject group)
        {
            foreach (var application in Store.All(ApplicationsCollection))
            {
                foreach (var item in (application.Arr("ChannelGroups") ?? new JArray()).OfType<JObject>().ToList())
                {
                    if (Json.IdEquals(item.Str("Id"), group.Str("Id")))
                        item.Replace(group.DeepClone());
                }
            }
        }

        #endregion

        #region Add-in applications (seeded in ApplicationsCollection)

        private ApiResponse GetApplications(ApiRequest request)
        {
            return ApiResponse.Ok(new JArray(Store.All(ApplicationsCollection)));
        }

        private ApiResponse GetApplication(ApiRequest request)
        {
            var application = Store.Get(ApplicationsCollection, request["id"]);
            return application == null ? ApiResponse.NotFound("Application") : ApiResponse.Ok(application);
        }

        private ApiResponse GetApplicationChannelGroups(ApiRequest request)
        {
            var application = Store.Get(ApplicationsCollection, request["id"]);
            if (application == null)
                return ApiResponse.NotFound("Application");

            return ApiResponse.Ok(application.Arr("ChannelGroups") ?? new JArray());
        }

        /// <summary>
        /// Body: the application; its ChannelGroups (and their order) replace the stored ones.
        /// </summary>
        private ApiResponse UpdateApplicationChannelGroups(ApiRequest request)
        {
            var application = Store.Get(ApplicationsCollection, request["id"]);
            if (application == null)
                return ApiResponse.NotFound("Application");

            application.Set("ChannelGroups", request.BodyObject.Arr("ChannelGroups")?.DeepClone() ?? new JArray());
            return ApiResponse.NoContent();
        }

        private ApiResponse AddApplicationChannelGroup(ApiRequest request)
        {
            var application = Store.Get(ApplicationsCollection, request["id"]);
            var group = Store.Get(CHANNEL_GROUPS, request["groupId"]);
            if (application == null)
                return ApiResponse.NotFound("Application");
            if (group == null)
                return ApiResponse.NotFound("Channel group");

            var groups = application.Arr("ChannelGroups");
            if (groups == null)
            {
                groups = new JArray();
                application.Set("ChannelGroups", groups);
            }

            if (!groups.OfType<JObject>().Any(g => Json.IdEquals(g.Str("Id"), group.Str("Id"))))
                groups.Add(group.DeepClone());

            return ApiResponse.NoContent();
        }

        private ApiResponse RemoveApplicationChannelGroup(ApiRequest request)
        {
            var application = Store.Get(ApplicationsCollection, request["id"]);
            if (application == null)
                return ApiResponse.NotFound("Application");

            RemoveById(application.Arr("ChannelGroups"), request["groupId"]);
            return ApiResponse.NoContent();
        }

        #endregion

        #region Palettes

        private JObject PaletteUser(UserRecord user)
        {
            return new JObject
            {
                ["Id"] = user.Id.ToString(),
                ["Name"] = string.IsNullOrEmpty(user.DisplayName) ? user.Email : user.DisplayName,
                ["EmailAddress"] = user.Email
            };
        }

        private static bool IsPaletteUser(JObject palette, UserRecord user)
        {
            var id = user.Id.ToString();
            return Json.IdEquals((palette.Prop("Owner") as JObject).Str("Id"), id)
                || (palette.Arr("Users") ?? new JArray()).OfType<JObject>().Any(u => Json.IdEquals(u.Str("Id"), id));
        }

        /// <summary>
        /// A palette the caller owns or was added to.
        /// </summary>
        private JObject FindPalette(ApiRequest request)
        {
            var palette = Store.Get(PALETTES, request["id"]);
            return palette != null && IsPaletteUser(palette, request.User) ? palette : null;
        }

        /// <summary>
        /// PaletteResponse: { Value: [Palette] }.
        /// </summary>
        private ApiResponse GetPalettes(ApiRequest request)
        {
            return ApiResponse.Ok(new JObject { ["Value"] = new JArray(Store.All(PALETTES).Where(p => IsPaletteUser(p, request.User))) });
        }

        /// <summary>
        /// PaletteCreationRequest: { Name, Description }; answers the Palette.
        /// </summary>
        private ApiResponse CreatePalette(ApiRequest request)
        {
            var now = DateTime.UtcNow;
            var owner = PaletteUser(request.User);
            var palette = new JObject
            {
                ["Id"] = Guid.NewGuid().ToString(),
                ["Name"] = request.BodyObject.Str("Name"),
                ["Description"] = request.BodyObject.Str("Description"),
                ["Owner"] = owner,
                ["Users"] = new JArray(owner.DeepClone()),
                ["DateCreated"] = now,
                ["DateModified"] = now,
                ["Lenses"] = new JArray()
            };

            Store.Put(PALETTES, palette.Str("Id"), palette);
            return ApiResponse.Ok(palette);
        }

        private ApiResponse GetPalette(ApiRequest request)
        {
            var palette = FindPalette(request);
            return palette == null ? ApiResponse.NotFound("Palette") : ApiResponse.Ok(palette);
        }

        /// <summary>
        /// PaletteUpdateRequest: { Name, Description }.
        /// </summary>
        private ApiResponse UpdatePalette(ApiRequest request)
        {
            var palette = FindPalette(request);
            if (palette == null)
                return ApiResponse.NotFound("Palette");

            palette.Set("Name", request.BodyObject.Str("Name"));
            palette.Set("Description", request.BodyObject.Str("Description"));
            palette.Set("DateModified", DateTime.UtcNow);
            return ApiResponse.Ok(palette);
        }

        private ApiResponse DeletePalette(ApiRequest request)
        {
            var palette = FindPalette(request);
            if (palette == null)
                return ApiResponse.NotFound("Palette");

            Store.Remove(PALETTES, palette.Str("Id"));
            return ApiResponse.Ok(palette);
        }

        /// <summary>
        /// PaletteContentResponse: { Value: [{ Id, Title }] }, the content in the order it was added.
        /// </summary>
        private ApiResponse GetPaletteContent(ApiRequest request)
        {
            var palette = FindPalette(request);
            if (palette == null)
                return ApiResponse.NotFound("Palette");

            return ApiResponse.Ok(new JObject { ["Value"] = new JArray(Store.All(PALETTE_CONTENT + palette.Str("Id"))
                .Select(item => new JObject { ["Id"] = item.Str("Id"), ["Title"] = FindContent(item.Str("Id"))?.Name })) });
        }

        /// <summary>
        /// PaletteAddContentRequest: { Id } of the content.
        /// </summary>
        private ApiResponse AddPaletteContent(ApiRequest request)
        {
            var palette = FindPalette(request);
            var contentId = request.BodyObject.Str("Id");
            if (palette == null)
                return ApiResponse.NotFound("Palette");
            if (string.IsNullOrEmpty(contentId))
                return ApiResponse.BadRequest("A content id is required.");

            Store.Put(PALETTE_CONTENT + palette.Str("Id"), contentId, new JObject { ["Id"] = contentId });
            palette.Set("DateModified", DateTime.UtcNow);
            return ApiResponse.NoContent();
        }

        private ApiResponse RemovePaletteContent(ApiRequest request)
        {
            var palette = FindPalette(request);
            if (palette == null)
                return ApiResponse.NotFound("Palette");

            Store.Remove(PALETTE_CONTENT + palette.Str("Id"), request["contentId"]);
            return ApiResponse.NoContent();
        }

        /// <summary>
        /// PaletteAddUserRequest: { Id } of a user; answers the Palette.
        /// </summary>
        private ApiResponse AddPaletteUser(ApiRequest request)
        {
            var palette = FindPalette(request);
            var userId = request.BodyObject.Str("Id");
            if (palette == null)
                return ApiResponse.NotFound("Palette");
            if (!Guid.TryParse(userId, out var id) || !_users.TryGetValue(id, out var user))
                return ApiResponse.NotFound("User");

            var users = palette.Arr("Users");
            if (users == null)
            {
                users = new JArray();
                palette.Set("Users", users);
            }

            if (!users.OfType<JObject>().Any(u => Json.IdEquals(u.Str("Id"), userId)))
                users.Add(PaletteUser(user));

            palette.Set("DateModified", DateTime.UtcNow);
            return ApiResponse.Ok(palette);
        }

        private ApiResponse RemovePaletteUser(ApiRequest request)
        {
            var palette = FindPalette(request);
            if (palette == null)
                return ApiResponse.NotFound("Palette");

            RemoveById(palette.Arr("Users"), request["userId"]);
            palette.Set("DateModified", DateTime.UtcNow);
            return ApiResponse.NoContent();
        }

        #endregion

        #region Categories

        /// <summary>
        /// Categories are kept as posted; their id property is "Id" or "id", whichever they carry.
        /// </summary>
        private JObject FindCategory(string id)
        {
            return Store.Get(CATEGORIES, id);
        }

        /// <summary>
        /// GetCategoriesResponse: { value: [Category] }.
        /// </summary>
        private ApiResponse GetCategories(ApiRequest request)
        {
            return ApiResponse.Ok(new JObject { ["value"] = new JArray(Store.All(CATEGORIES)) });
        }

        /// <summary>
        /// Body: [Category]; each gets an id when it has none. Answers { value: [Category] }.
        /// </summary>
        private ApiResponse CreateCategories(ApiRequest request)
        {
            var created = new JArray();
            foreach (var category in (request.BodyArray ?? new JArray()).OfType<JObject>())
            {
                var id = category.Str("Id");
                if (Json.IsEmptyId(id))
                {
                    id = Guid.NewGuid().ToString();
                    category.Set("Id", id);
                }

                Store.Put(CATEGORIES, id, category);
                created.Add(category);
            }

            return ApiResponse.Ok(new JObject { ["value"] = created });
        }

        /// <summary>
        /// Body: [UpdateCategoryRequest]; the posted values are merged into the category with the
        /// same id. Answers { value: [Category] }.
        /// </summary>
        private ApiResponse UpdateCategories(ApiRequest request)
        {
            var updated = new JArray();
            foreach (var change in (request.BodyArray ?? new JArray()).OfType<JObject>())
            {
                var category = FindCategory(change.Str("Id"));
                if (category == null)
                    continue;

                foreach (var property in change.Properties().Where(p => !p.Name.Equals("Id", StringComparison.OrdinalIgnoreCase)))
                    category.Set(property.Name, property.Value.DeepClone());

                updated.Add(category);
            }

            return ApiResponse.Ok(new JObject { ["value"] = updated });
        }

        private ApiResponse DeleteCategory(ApiRequest request)
        {
            var category = FindCategory(request["id"]);
            if (category == null)
                return ApiResponse.NotFound("Category");

            Store.Remove(CATEGORIES, category.Str("Id"));
            Guid.TryParse(category.Str("Id"), out var id);
            foreach (var content in _content)
            {
                content.Categories.Remove(id);
                content.Related.Where(r => r.CategoryId == id).ToList().ForEach(r => r.CategoryId = Guid.Empty);
            }

            return ApiResponse.NoContent();
        }

        #endregion

        #region Key cards, dynamic paths, application configuration

        /// <summary>
        /// keycards/layouts?channelId=: the layouts seeded under KeyCardLayoutsCollection + channel id.
        /// </summary>
        private ApiResponse GetKeyCardLayouts(ApiRequest request)
        {
            if (!Guid.TryParse(request.QueryValue("channelId"), out var channelId))
                return ApiResponse.BadRequest("channelId is required.");

            return ApiResponse.Ok(new JArray(Store.All(KeyCardLayoutsCollection + channelId)));
        }

        private ApiResponse GetDynamicPathConfigs(ApiRequest request)
        {
            return ApiResponse.Ok(new JArray(Store.All(DynamicPathConfigsCollection)));
        }

        /// <summary>
        /// The dynamic paths of the caller's plan.
        /// </summary>
        private ApiResponse GetDynamicPaths(ApiRequest request)
        {
            return ApiResponse.Ok(new JArray(Store.All(DYNAMIC_PATHS + request.User.AccountId)));
        }

        /// <summary>
        /// Body: [DynamicPath { Id, Vendor, Type, Path }]; added to the caller's plan, or replacing the
        /// one with the same id.
        /// </summary>
        private ApiResponse AddDynamicPaths(ApiRequest request)
        {
            foreach (var path in (request.BodyArray ?? new JArray()).OfType<JObject>())
            {
                var id = path.Str("Id");
                if (Json.IsEmptyId(id))
                {
                    id = Guid.NewGuid().ToString();
                    path.Set("Id", id);
                }

                Store.Put(DYNAMIC_PATHS + request.User.AccountId, id, path);
            }

            return ApiResponse.NoContent();
        }

        /// <summary>
        /// ApplicationConfiguration: the object seeded in ApplicationConfigurationCollection under
        /// "default", or one with no web resources.
        /// </summary>
        private ApiResponse GetApplicationConfiguration(ApiRequest request)
        {
            var configuration = Store.Get(ApplicationConfigurationCollection, "default");
            return ApiResponse.Ok(configuration ?? new JObject { ["WebResources"] = new JArray() });
        }

        #endregion
    }
}
