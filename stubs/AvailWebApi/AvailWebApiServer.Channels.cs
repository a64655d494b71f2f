// Plain stand-in for the product's web API server, for tests and local runs only.
// Channels: create, list, get, update, delete, subscribe, share, publish, parameters, content
// membership, flags, change log.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    public sealed partial class AvailWebApiServer
    {
        private const string CHANNELS = "channels";
        private const string SHARED_USERS = "sharedusers/";
        private const string CHANGES = "changes/";

        private readonly HashSet<string> _subscriptions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private void RegisterChannelRoutes()
        {
            _routes.Map("POST", "channels", CreateChannel);
            _routes.Map("GET", "channels", GetChannels);
            _routes.Map("GET", "channels/marketplace", GetMarketplaceChannels);
            _routes.Map("GET", "channels/{id}", GetChannel);
            _routes.Map("PUT", "channels/{id}", UpdateChannel);
            _routes.Map("DELETE", "channels/{id}", DeleteChannel);
            _routes.Map("POST", "channels/{id}", SetSubscribed);
            _routes.Map("POST", "channels/group/{groupId}/subscribe", SubscribeChannelGroup);
            _routes.Map("GET", "channels/{id}/parameters", GetChannelParameters);
            _routes.Map("DELETE", "channels/{id}/parameters", DeleteChannelParameter);
            _routes.Map("GET", "channels/{id}/content/{avaid}/parameters", GetChannelContentParameters);
            _routes.Map("POST", "channels/{id}/publish", PublishChannel);
            _routes.Map("GET", "channels/{id}/changeitems", GetChannelChanges);
            _routes.Map("POST", "channels/{id}/change", AddChannelChange);
            _routes.Map("DELETE", "channels/{id}/content/thumbnails", DeleteChannelThumbnails);
            _routes.Map("DELETE", "channels/{id}/content", RemoveChannelContent);
            _routes.Map("POST", "channels/{source}/copy/{destination}", CopyChannelContent);
            _routes.Map("GET", "channels/{id}/sharedusers", GetSharedUsers);
            _routes.Map("POST", "channels/{id}/sharedusers", ShareChannel);
            _routes.Map("GET", "channels/{id}/flags", GetChannelFlags);
            _routes.Map("POST", "channels/{id}/unlock", UnlockChannel);
            _routes.Map("GET", "channels/connector/{id}", GetConnector);
            _routes.Map("GET", "channels/{id}/claims", GetChannelClaims);
            _routes.Map("POST", "channels/{id}/updatepreview", UpdateChannelPreview);
        }

        private JObject FindChannel(string id)
        {
            return Store.Get(CHANNELS, id);
        }

        private static Guid ChannelId(JObject channel)
        {
            return Guid.TryParse(channel.Str("Id"), out var id) ? id : Guid.Empty;
        }

        private bool IsSubscribed(UserRecord user, Guid channelId)
        {
            return _subscriptions.Contains(user.Id + "|" + channelId);
        }

        private void Subscribe(UserRecord user, Guid channelId, bool subscribe)
        {
            if (subscribe)
                _subscriptions.Add(user.Id + "|" + channelId);
            else
                _subscriptions.Remove(user.Id + "|" + channelId);
        }

        private bool IsCreator(UserRecord user, JObject channel)
        {
            return Json.IdEquals(channel.Str("CreatorUserId"), user.Id.ToString());
        }

        private bool IsSharedWith(UserRecord user, Guid channelId)
        {
            return user.Email != null && Store.Get(SHARED_USERS + channelId, user.Email) != null;
        }

        private int ContentCount(Guid channelId)
        {
            return _content.Count(c => c.Channels.Contains(channelId));
        }

        /// <summary>
        /// The stored channel with the values that depend on the caller or on the content.
        /// </summary>
        private JObject ChannelJson(JObject stored, UserRecord user)
        {
            var channel = (JObject)stored.DeepClone();
            var id = ChannelId(stored);

            channel.Set("ContentCount", ContentCount(id));
            channel.Set("IsSubscribed", IsSubscribed(user, id));
            channel.Set("IsShared", !IsCreator(user, stored) && IsSharedWith(user, id));

            return channel;
        }

        /// <summary>
        /// The short form content and channel groups carry: { Id, Name, ContentCount }.
        /// </summary>
        private JObject ChannelRef(Guid channelId)
        {
            var channel = FindChannel(channelId.ToString());
            return new JObject
            {
                ["Id"] = channelId.ToString(),
                ["Name"] = channel.Str("Name"),
                ["ContentCount"] = ContentCount(channelId)
            };
        }

        private ApiResponse CreateChannel(ApiRequest request)
        {
            var channel = request.BodyObject;
            if (channel == null)
                return ApiResponse.BadRequest("A channel is required.");

            var id = channel.Str("Id");
            if (Json.IsEmptyId(id))
                id = Guid.NewGuid().ToString();

            var now = DateTime.UtcNow;
            channel.Set("Id", id);
            channel.Set("DateCreated", now);
            channel.Set("DateModified", now);
            if (Json.IsEmptyId(channel.Str("CreatorUserId")))
                channel.Set("CreatorUserId", request.User.Id.ToString());

            Store.Put(CHANNELS, id, channel);
            Subscribe(request.User, ChannelId(channel), true);

            return ApiResponse.NoContent();
        }

        /// <summary>
        /// The caller's channels (created, shared with, or subscribed to), filtered by
        /// status = Any | NotSubscribed | Subscribed and permission = Any | Readonly | Write, where
        /// Write means the caller created the channel.
        /// </summary>
        private ApiResponse GetChannels(ApiRequest request)
        {
            var user = request.User;
            var status = request.QueryValue("status") ?? "Any";
            var permission = request.QueryValue("permission") ?? "Any";

            var result = new JArray();
            foreach (var channel in Store.All(CHANNELS))
            {
                var id = ChannelId(channel);
                var creator = IsCreator(user, channel);
                var subscribed = IsSubscribed(user, id);

                if (!creator && !subscribed && !IsSharedWith(user, id))
                    continue;

                if (status.Equals("Subscribed", StringComparison.OrdinalIgnoreCase) && !subscribed)
                    continue;
                if (status.Equals("NotSubscribed", StringComparison.OrdinalIgnoreCase) && subscribed)
                    continue;
                if (permission.Equals("Write", StringComparison.OrdinalIgnoreCase) && !creator)
                    continue;
                if (permission.Equals("Readonly", StringComparison.OrdinalIgnoreCase) && creator)
                    continue;

                result.Add(ChannelJson(channel, user));
            }

            return ApiResponse.Ok(result);
        }

        /// <summary>
        /// Global (published) channels, paged: ChannelSearchResultDTO.
        /// </summary>
        private ApiResponse GetMarketplaceChannels(ApiRequest request)
        {
            var all = Store.All(CHANNELS).Where(c => c.Bool("IsGlobal")).ToList();
            var page = Page(request.QueryInt("page", 1), request.QueryInt("count", 200), request.QueryValue("pagingState"), all.Count);

            return ApiResponse.Ok(new JObject
            {
                ["Page"] = page.Number,
                ["PageSize"] = page.Size,
                ["ResultSize"] = all.Count,
                ["PagingState"] = page.NextState,
                ["Results"] = new JArray(all.Skip(page.Offset).Take(page.Size).Select(c => ChannelJson(c, request.User)))
            });
        }

        private ApiResponse GetChannel(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            return channel == null ? ApiResponse.NotFound("Channel") : ApiResponse.Ok(ChannelJson(channel, request.User));
        }

        private ApiResponse UpdateChannel(ApiRequest request)
        {
            var stored = FindChannel(request["id"]);
            var channel = request.BodyObject;
            if (stored == null)
                return ApiResponse.NotFound("Channel");
            if (channel == null)
                return ApiResponse.BadRequest("A channel is required.");

            channel.Set("Id", stored.Str("Id"));
            channel.Set("CreatorUserId", stored.Prop("CreatorUserId"));
            channel.Set("DateCreated", stored.Prop("DateCreated"));
            channel.Set("DateModified", DateTime.UtcNow);
            Store.Put(CHANNELS, stored.Str("Id"), channel);

            return ApiResponse.Ok(ChannelJson(channel, request.User));
        }

        private ApiResponse DeleteChannel(ApiRequest request)
        {
            var stored = FindChannel(request["id"]);
            if (stored == null)
                return ApiResponse.NotFound("Channel");

            var id = ChannelId(stored);
            Store.Remove(CHANNELS, stored.Str("Id"));
            _subscriptions.RemoveWhere(s => s.EndsWith("|" + id, StringComparison.OrdinalIgnoreCase));

            foreach (var content in _content)
                content.Channels.Remove(id);

            foreach (var group in Store.All(CHANNEL_GROUPS))
                group.Arr("Channels")?.Where(c => Json.IdEquals((c as JObject).Str("Id"), id.ToString())).ToList().ForEach(c => c.Remove());

            return ApiResponse.NoContent();
        }

        /// <summary>
        /// channels/{id}/?subscribe=True|False
        /// </summary>
        private ApiResponse SetSubscribed(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            if (channel == null)
                return ApiResponse.NotFound("Channel");

            if (!bool.TryParse(request.QueryValue("subscribe"), out var subscribe))
                return ApiResponse.BadRequest("subscribe must be True or False.");

            Subscribe(request.User, ChannelId(channel), subscribe);
            return ApiResponse.Ok(ChannelJson(channel, request.User));
        }

        private ApiResponse SubscribeChannelGroup(ApiRequest request)
        {
            var group = Store.Get(CHANNEL_GROUPS, request["groupId"]);
            if (group == null)
                return ApiResponse.NotFound("Channel group");

            foreach (var channel in group.Arr("Channels") ?? new JArray())
            {
                if (Guid.TryParse((channel as JObject).Str("Id"), out var channelId) && FindChannel(channelId.ToString()) != null)
                    Subscribe(request.User, channelId, true);
            }

            return ApiResponse.NoContent();
        }

        /// <summary>
        /// The tags of the channel's content with their counts: [{ Key, Value, Count }].
        /// </summary>
        private ApiResponse GetChannelParameters(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            if (channel == null)
                return ApiResponse.NotFound("Channel");

            var id = ChannelId(channel);
            var result = new JArray(_content.Where(c => c.Channels.Contains(id))
                .SelectMany(c => c.Tags)
                .GroupBy(t => new { Key = t.Key.ToLowerInvariant(), Value = (t.Value ?? string.Empty).ToLowerInvariant() })
                .Select(g => new JObject { ["Key"] = g.First().Key, ["Value"] = g.First().Value, ["Count"] = g.Count() }));

            return ApiResponse.Ok(result);
        }

        /// <summary>
        /// Body: the parameter to take off every content item of the channel.
        /// </summary>
        private ApiResponse DeleteChannelParameter(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            var parameter = request.BodyObject;
            if (channel == null)
                return ApiResponse.NotFound("Channel");
            if (parameter == null)
                return ApiResponse.BadRequest("A parameter is required.");

            var id = ChannelId(channel);
            foreach (var content in _content.Where(c => c.Channels.Contains(id)))
                content.RemoveTag(parameter.Str("Key"), parameter.Str("Value"));

            return ApiResponse.NoContent();
        }

        private ApiResponse GetChannelContentParameters(ApiRequest request)
        {
            var content = FindContent(request["avaid"]);
            if (content == null)
                return ApiResponse.NotFound("Content");

            return ApiResponse.Ok(new JArray(content.Tags.Select(TagJson)));
        }

        /// <summary>
        /// channels/{source}/publish: the posted channel (under its Id when it has one: the source's
        /// cloud channel), in the marketplace when IsGlobal, holding the source channel's content;
        /// the source channel's CloudChannelId names it.
        /// </summary>
        private ApiResponse PublishChannel(ApiRequest request)
        {
            var source = FindChannel(request["id"]);
            var channel = request.BodyObject;
            if (source == null)
                return ApiResponse.NotFound("Channel");
            if (channel == null)
                return ApiResponse.BadRequest("A channel is required.");

            var sourceId = ChannelId(source);
            var id = ChannelId(channel) == Guid.Empty ? Guid.NewGuid() : ChannelId(channel);
            var now = DateTime.UtcNow;
            channel.Set("Id", id.ToString());
            channel.Set("SourceChannelId", sourceId.ToString());
            channel.Set("CreatorUserId", request.User.Id.ToString());
            channel.Set("DateCreated", now);
            channel.Set("DateModified", now);
            Store.Put(CHANNELS, id.ToString(), channel);
            source.Set("CloudChannelId", id.ToString());

            foreach (var content in _content.Where(c => c.Channels.Contains(sourceId)))
                SetInChannel(content, id, true, request.User);

            return ApiResponse.Ok(ChannelJson(channel, request.User));
        }

        /// <summary>
        /// ChannelChangeItems: { Total, Changes: [ChangeItem] }, newest first, paged by skip and count.
        /// </summary>
        private ApiResponse GetChannelChanges(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            if (channel == null)
                return ApiResponse.NotFound("Channel");

            var changes = Store.All(CHANGES + ChannelId(channel))
                .OrderByDescending(c => Json.Date(c.Str("date")) ?? DateTime.MinValue)
                .ToList();

            return ApiResponse.Ok(new JObject
            {
                ["Total"] = changes.Count,
                ["Changes"] = new JArray(changes.Skip(Math.Max(0, request.QueryInt("skip", 0))).Take(Math.Max(0, request.QueryInt("count", 200))))
            });
        }

        /// <summary>
        /// Body: a ChangeItem. One naming a contentId with the operation Add or Remove puts that
        /// content into the channel or takes it out and logs it, or does nothing when the content
        /// is unknown or already in (or out of) the channel; any other is only logged.
        /// </summary>
        private ApiResponse AddChannelChange(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            var change = request.BodyObject;
            if (channel == null)
                return ApiResponse.NotFound("Channel");
            if (change == null)
                return ApiResponse.BadRequest("A change item is required.");

            var operation = change.Str("operation");
            var add = string.Equals(operation, "Add", StringComparison.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(change.Str("contentId")) && (add || string.Equals(operation, "Remove", StringComparison.OrdinalIgnoreCase)))
                SetInChannel(FindContent(change.Str("contentId")), ChannelId(channel), add, request.User);
            else
                AddChange(ChannelId(channel), change);
            return ApiResponse.NoContent();
        }

        private void AddChange(Guid channelId, JObject change)
        {
            change.Set("channelId", channelId.ToString());
            if (Json.Date(change.Str("date")) == null || Json.Date(change.Str("date")) == DateTime.MinValue)
                change.Set("date", DateTime.UtcNow);

            Store.Put(CHANGES + channelId, Guid.NewGuid().ToString(), change);
        }

        /// <summary>
        /// Puts the content into the channel (add) or takes it out, and records the change in the
        /// channel's change log when the channel's content changed.
        /// </summary>
        private void SetInChannel(ContentRecord content, Guid channelId, bool add, UserRecord user)
        {
            if (content == null || channelId == Guid.Empty || content.Channels.Contains(channelId) == add)
                return;

            if (add)
                content.Channels.Add(channelId);
            else
                content.Channels.Remove(channelId);

            AddChange(channelId, new JObject
            {
                ["accountId"] = user.AccountId.ToString(),
                ["contentId"] = content.Id.ToString(),
                ["contentName"] = content.Title,
                ["user"] = user.DisplayName,
                ["operation"] = add ? "Add" : "Remove",
                ["upload"] = false
            });
        }

        private ApiResponse DeleteChannelThumbnails(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            if (channel == null)
                return ApiResponse.NotFound("Channel");

            var id = ChannelId(channel);
            foreach (var content in _content.Where(c => c.Channels.Contains(id)))
            {
                content.LargePreview = null;
                content.SmallPreview = null;
            }

            return ApiResponse.NoContent();
        }

        /// <summary>
        /// Body: the avaids of the content to take out of the channel.
        /// </summary>
        private ApiResponse RemoveChannelContent(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            if (channel == null)
                return ApiResponse.NotFound("Channel");

            var id = ChannelId(channel);
            foreach (var key in Keys(request.BodyArray))
            {
                SetInChannel(FindContent(key), id, false, request.User);
            }

            return ApiResponse.NoContent();
        }

        /// <summary>
        /// Body: the avaids of the content to add to the destination channel.
        /// </summary>
        private ApiResponse CopyChannelContent(ApiRequest request)
        {
            var source = FindChannel(request["source"]);
            var destination = FindChannel(request["destination"]);
            if (source == null || destination == null)
                return ApiResponse.NotFound("Channel");

            var sourceId = ChannelId(source);
            var destinationId = ChannelId(destination);
            foreach (var key in Keys(request.BodyArray))
            {
                var content = _content.FirstOrDefault(c => c.IsKey(key) && c.Channels.Contains(sourceId)) ?? FindContent(key);
                SetInChannel(content, destinationId, true, request.User);
            }

            return ApiResponse.NoContent();
        }

        private static IEnumerable<string> Keys(JArray array)
        {
            return (array ?? new JArray()).Where(t => t.Type != JTokenType.Null).Select(t => t.Type == JTokenType.String ? (string)t : t.ToString());
        }

        private ApiResponse GetSharedUsers(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            if (channel == null)
                return ApiResponse.NotFound("Channel");

            return ApiResponse.Ok(new JArray(Store.All(SHARED_USERS + ChannelId(channel))));
        }

        /// <summary>
        /// Body: shared users, which replace the channel's list; answers the whole list. The plans
        /// client posts plan invitations to the same route with the account id in place of the
        /// channel id; those are merged by Email into the shared users of the plan.
        /// </summary>
        private ApiResponse ShareChannel(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            string collection;
            if (channel != null)
            {
                collection = SHARED_USERS + ChannelId(channel);
                foreach (var shared in Store.All(collection))
                    Store.Remove(collection, shared.Str("Email"));
            }
            else if (Store.Get(PLANS, request["id"]) != null)
                collection = GroupsCollection + request["id"];
            else
                return ApiResponse.NotFound("Channel");

            foreach (var user in (request.BodyArray ?? new JArray()).OfType<JObject>())
            {
                var email = user.Str("Email");
                if (string.IsNullOrEmpty(email))
                    continue;

                if (string.IsNullOrEmpty(user.Str("DisplayName")))
                {
                    var known = _users.Values.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
                    user.Set("DisplayName", known?.DisplayName);
                }

                Store.Put(collection, email, user);
            }

            return ApiResponse.Ok(new JArray(Store.All(collection)));
        }

        /// <summary>
        /// The flag configurations of the plan of the channel's creator.
        /// </summary>
        private ApiResponse GetChannelFlags(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            if (channel == null)
                return ApiResponse.NotFound("Channel");

            var accountId = Guid.TryParse(channel.Str("CreatorUserId"), out var creatorId) && _users.TryGetValue(creatorId, out var creator)
                ? creator.AccountId
                : request.User.AccountId;

            return ApiResponse.Ok(new JArray(Store.All(FlagsCollection + accountId)));
        }

        /// <summary>
        /// Answers the address where access to the channel is requested (its AuthorizationUrl,
        /// PurchaseUrl or InfoUrl).
        /// </summary>
        private ApiResponse UnlockChannel(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            if (channel == null)
                return ApiResponse.NotFound("Channel");

            return ApiResponse.Ok(new JValue(channel.Str("AuthorizationUrl") ?? channel.Str("PurchaseUrl") ?? channel.Str("InfoUrl") ?? string.Empty));
        }

        /// <summary>
        /// The seeded connector, with isConnectedToAccount for the caller.
        /// </summary>
        private ApiResponse GetConnector(ApiRequest request)
        {
            var connector = (JObject)Store.Get(ConnectorsCollection, request["id"])?.DeepClone();
            connector?.Set("isConnectedToAccount", IsConnected(request.User, request["id"]));
            return connector == null ? ApiResponse.NotFound("Connector") : ApiResponse.Ok(connector);
        }

        /// <summary>
        /// A ClaimsIdentity holding the claims stored with the channel (none when it has none).
        /// </summary>
        private ApiResponse GetChannelClaims(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            if (channel == null)
                return ApiResponse.NotFound("Channel");

            return ApiResponse.Ok(new JObject
            {
                ["AuthenticationType"] = "Bearer",
                ["NameClaimType"] = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name",
                ["RoleClaimType"] = "http://schemas.microsoft.com/ws/2008/06/identity/claims/role",
                ["Label"] = null,
                ["Claims"] = channel.Arr("Claims")?.DeepClone() ?? new JArray()
            });
        }

        /// <summary>
        /// Body: the preview image (a JSON string).
        /// </summary>
        private ApiResponse UpdateChannelPreview(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            if (channel == null)
                return ApiResponse.NotFound("Channel");

            channel.Set("PreviewImage", request.BodyString);
            channel.Set("DateModified", DateTime.UtcNow);
            return ApiResponse.NoContent();
        }
    }
}
