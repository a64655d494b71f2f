// Plain stand-in for the product's web API server, for tests and local runs only.
// Content: bulk create and patch (v2), get (v1), comments, tags, flags, locations, hashes,
// thumbnails, related content and its categories, change log entries.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    public sealed partial class AvailWebApiServer
    {
        /// <summary>
        /// ElementStatus.Status values this server answers.
        /// </summary>
        private const int STATUS_SUCCEEDED = 0;
        private const int STATUS_FAILED = 1;

        private static readonly string[] CHANGE_LOG_TYPES = { "Add", "Remove", "AddTag", "EditTag", "RemoveTag" };

        private readonly Dictionary<string, byte[]> _thumbnails = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        private void RegisterContentRoutes()
        {
            // v1
            _routes.Map("GET", "content/{avaid}", GetContent);
            _routes.Map("GET", "content/{avaid}/relatedContent/{related}", GetRelatedContentItemV1);
            _routes.Map("GET", "content/{avaid}/channels/{channelId}/comments", GetComments);
            _routes.Map("POST", "content/{avaid}/channels/{channelId}/comments", AddComment);
            _routes.Map("DELETE", "content/{avaid}/comments", RemoveComment);
            _routes.Map("POST", "content/parameters", AddParameters);
            _routes.Map("DELETE", "content/{avaid}/parameters", DeleteParameters);
            _routes.Map("PUT", "content/{channelId}/parameters", UpdateParameters);
            _routes.Map("POST", "content/{avaid}/channels/{channelId}/flags", AddFlag);
            _routes.Map("DELETE", "content/{avaid}/channels/{channelId}/flags", RemoveFlag);
            _routes.Map("DELETE", "content/{avaid}/locations", RemoveLocation);
            _routes.Map("PUT", "content/hash", UpdateHash);
            _routes.Map("PUT", "content/{channelId}/channels/marketplace", AddContentToPublishedChannel);
            _routes.Map("POST", "content/rootid", GetRootFolderId);
            _routes.Map("PUT", "content/{id}/thumbnail", UpdateThumbnails);
            _routes.Map("DELETE", "content/{id}/thumbnails", DeleteThumbnails);
            _routes.Map("PUT", "content/changes", LogChanges);
            _routes.Map("POST", "content/{avaid}/channels/{channelId}/downloaded", ContentDownloaded);

            // v2
            _routes.Map("POST", "content/_bulk", BulkCreate);
            _routes.Map("PATCH", "content/_bulk", BulkUpdate);
            _routes.Map("PATCH", "content/{id}", PatchContent);
            _routes.Map("POST", "content/{id}/thumbnails/{size}", UploadThumbnail);
            _routes.Map("GET", "thumbnails/{id}/{size}", GetThumbnail, anonymous: true);
            _routes.Map("GET", "content/{id}/relatedContent", GetRelatedContent);
            _routes.Map("POST", "content/{id}/relatedContent", CreateRelatedContent);
            _routes.Map("DELETE", "content/{id}/relatedContent/{target}", DeleteRelatedContent);
            _routes.Map("GET", "content/{id}/categories", GetContentCategories);
            _routes.Map("POST", "content/{id}/categories", AssignContentCategories);
        }

        /// <summary>
        /// Finds content by a path segment: its id, avaid or hash, as given or base64url-encoded.
        /// </summary>
        private ContentRecord FindContent(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;

            var content = _content.FirstOrDefault(c => c.IsKey(key));
            if (content != null)
                return content;

            var decoded = Json.DecodeSegment(key);
            return decoded == null ? null : _content.FirstOrDefault(c => c.IsKey(decoded));
        }

        private static JObject TagJson(TagRecord tag)
        {
            return new JObject { ["Key"] = tag.Key, ["Value"] = tag.Value };
        }

        /// <summary>
        /// The v1 Content form.
        /// </summary>
        private JObject ContentJson(ContentRecord content)
        {
            return new JObject
            {
                ["Id"] = content.Id.ToString(),
                ["Avaid"] = content.Avaid ?? content.Id.ToString(),
                ["SHA256Hash"] = content.Hash,
                ["Title"] = content.Name,
                ["DisplayTitle"] = content.DisplayName,
                ["DateCreated"] = content.DateCreated,
                ["DateModified"] = content.DateModified,
                ["Channels"] = new JArray(content.Channels.Select(ChannelRef)),
                ["Parameters"] = new JArray(content.Tags.Select(TagJson)),
                ["Locations"] = new JArray(content.Locations.Select(l => new JObject { ["Value"] = l })),
                ["Thumbnail"] = new JObject { ["LargePreview"] = content.LargePreview, ["SmallPreview"] = content.SmallPreview },
                ["IsDynamicPath"] = content.IsDynamicPath,
                ["IsFlagged"] = content.IsFlagged,
                ["HasRelatedContent"] = content.HasRelatedContent,
                ["IndexPath"] = content.Locations.FirstOrDefault(),
                ["SourceChannelId"] = (content.SourceChannelId ?? Guid.Empty).ToString(),
                ["AccountId"] = content.AccountId.ToString(),
                ["Metadata"] = content.Metadata.DeepClone()
            };
        }

        /// <summary>
        /// The v2 content form the searches answer (V2Content).
        /// </summary>
        private JObject V2ContentJson(ContentRecord content)
        {
            return new JObject
            {
                ["Id"] = content.Id.ToString(),
                ["DateCreated"] = content.DateCreated,
                ["DateModified"] = content.DateModified,
                ["Name"] = content.Name,
                ["DisplayName"] = content.DisplayName,
                ["Location"] = new JObject { ["Value"] = content.Locations.FirstOrDefault() },
                ["Hash"] = content.Hash,
                ["IsFlagged"] = content.IsFlagged,
                ["HasRelatedContent"] = content.HasRelatedContent,
                ["IsDynamicPath"] = content.IsDynamicPath,
                ["SourceChannelId"] = content.SourceChannelId?.ToString(),
                ["AccountId"] = content.AccountId.ToString(),
                ["Images"] = new JObject
                {
                    ["LargePreview"] = new JObject { ["Value"] = content.LargePreview },
                    ["SmallPreview"] = new JObject { ["Value"] = content.SmallPreview }
                },
                ["Channels"] = new JArray(content.Channels.Select(ChannelRef)),
                ["Tags"] = new JArray(content.Tags.Select(TagJson)),
                ["Metadata"] = content.Metadata.DeepClone()
            };
        }

        private ApiResponse GetContent(ApiRequest request)
        {
            var content = FindContent(request["avaid"]);
            return content == null ? ApiResponse.NotFound("Content") : ApiResponse.Ok(ContentJson(content));
        }

        /// <summary>
        /// The related item of a content item, when the two are related.
        /// </summary>
        private ApiResponse GetRelatedContentItemV1(ApiRequest request)
        {
            var content = FindContent(request["avaid"]);
            var related = FindContent(request["related"]);
            if (content == null || related == null || content.Related.All(r => r.TargetContentId != related.Id))
                return ApiResponse.NotFound("Related content");

            return ApiResponse.Ok(ContentJson(related));
        }

        private ApiResponse GetComments(ApiRequest request)
        {
            var content = FindContent(request["avaid"]);
            if (content == null)
                return ApiResponse.NotFound("Content");

            return ApiResponse.Ok(new JArray(content.Comments.Select(c => c.DeepClone())));
        }

        private ApiResponse AddComment(ApiRequest request)
        {
            var content = FindContent(request["avaid"]);
            var comment = request.BodyObject;
            if (content == null)
                return ApiResponse.NotFound("Content");
            if (comment == null)
                return ApiResponse.BadRequest("A comment is required.");

            return ApiResponse.Ok(AddComment(content, comment, request.User).DeepClone());
        }

        private JObject AddComment(ContentRecord content, JObject comment, UserRecord user)
        {
            var now = DateTime.UtcNow;
            if (Json.IsEmptyId(comment.Str("Id")))
                comment.Set("Id", Guid.NewGuid().ToString());
            comment.Set("DateCreated", now);
            comment.Set("DateModified", now);
            if (Json.IsEmptyId(comment.Str("AvailUserId")))
                comment.Set("AvailUserId", user.Id.ToString());
            if (string.IsNullOrEmpty(comment.Str("Email")))
                comment.Set("Email", user.Email);

            content.Comments.Add(comment);
            return comment;
        }

        private ApiResponse RemoveComment(ApiRequest request)
        {
            var content = FindContent(request["avaid"]);
            var comment = request.BodyObject;
            if (content == null)
                return ApiResponse.NotFound("Content");

            content.Comments.RemoveAll(c => Json.IdEquals(c.Str("Id"), comment.Str("Id")));
            return ApiResponse.NoContent();
        }

        /// <summary>
        /// ContentParametersDTO: { Content: [Content], Parameters: [Parameter] }; every parameter goes
        /// on every content item.
        /// </summary>
        private ApiResponse AddParameters(ApiRequest request)
        {
            var body = request.BodyObject;
            var parameters = (body.Arr("Parameters") ?? new JArray()).OfType<JObject>().ToList();

            foreach (var item in (body.Arr("Content") ?? new JArray()).OfType<JObject>())
            {
                var content = FindContent(item.Str("Id")) ?? FindContent(item.Str("Avaid"));
                if (content == null)
                    continue;

                foreach (var parameter in parameters)
                    content.AddTag(parameter.Str("Key"), parameter.Str("Value"));
                content.DateModified = DateTime.UtcNow;
            }

            return ApiResponse.NoContent();
        }

        private ApiResponse DeleteParameters(ApiRequest request)
        {
            var content = FindContent(request["avaid"]);
            if (content == null)
                return ApiResponse.NotFound("Content");

            foreach (var parameter in (request.BodyArray ?? new JArray()).OfType<JObject>())
                content.RemoveTag(parameter.Str("Key"), parameter.Str("Value"));
            content.DateModified = DateTime.UtcNow;

            return ApiResponse.NoContent();
        }

        /// <summary>
        /// UpdateParameterDTO: { OldParameter, NewParameter }; replaces the tag on the channel's content.
        /// </summary>
        private ApiResponse UpdateParameters(ApiRequest request)
        {
            var channel = FindChannel(request["channelId"]);
            var oldParameter = request.BodyObject.Prop("OldParameter") as JObject;
            var newParameter = request.BodyObject.Prop("NewParameter") as JObject;
            if (channel == null)
                return ApiResponse.NotFound("Channel");
            if (oldParameter == null || newParameter == null)
                return ApiResponse.BadRequest("OldParameter and NewParameter are required.");

            var channelId = ChannelId(channel);
            foreach (var content in _content.Where(c => c.Channels.Contains(channelId)))
            {
                if (!content.Tags.Any(t => t.Is(oldParameter.Str("Key"), oldParameter.Str("Value"))))
                    continue;

                content.RemoveTag(oldParameter.Str("Key"), oldParameter.Str("Value"));
                content.AddTag(newParameter.Str("Key"), newParameter.Str("Value"));
                content.DateModified = DateTime.UtcNow;
            }

            return ApiResponse.NoContent();
        }

        /// <summary>
        /// FlagDTO: { Parameter, SystemComment, UserComment }; the flag becomes a tag of the content
        /// and the comments are added to it.
        /// </summary>
        private ApiResponse AddFlag(ApiRequest request)
        {
            var content = FindContent(request["avaid"]);
            var flag = request.BodyObject;
            var parameter = flag.Prop("Parameter") as JObject;
            if (content == null)
                return ApiResponse.NotFound("Content");
            if (parameter == null)
                return ApiResponse.BadRequest("A flag parameter is required.");

            var key = parameter.Str("Key");
            var value = parameter.Str("Value");
            content.AddTag(key, value);
            if (!content.Flags.Any(f => f.Is(key, value)))
                content.Flags.Add(new TagRecord { Key = key, Value = value });
            content.IsFlagged = true;

            foreach (var name in new[] { "SystemComment", "UserComment" })
            {
                if (flag.Prop(name) is JObject comment && !string.IsNullOrEmpty(comment.Str("Text")))
                    AddComment(content, comment, request.User);
            }

            return ApiResponse.NoContent();
        }

        private ApiResponse RemoveFlag(ApiRequest request)
        {
            var content = FindContent(request["avaid"]);
            var parameter = request.BodyObject.Prop("Parameter") as JObject;
            if (content == null)
                return ApiResponse.NotFound("Content");
            if (parameter == null)
                return ApiResponse.BadRequest("A flag parameter is required.");

            content.RemoveTag(parameter.Str("Key"), parameter.Str("Value"));
            content.Flags.RemoveAll(f => f.Is(parameter.Str("Key"), parameter.Str("Value")));
            content.IsFlagged = content.Flags.Count > 0;

            return ApiResponse.NoContent();
        }

        /// <summary>
        /// Body: the location (a JSON string) that no longer holds the file.
        /// </summary>
        private ApiResponse RemoveLocation(ApiRequest request)
        {
            var content = FindContent(request["avaid"]);
            if (content == null)
                return ApiResponse.NotFound("Content");

            content.Locations.RemoveAll(l => string.Equals(l, request.BodyString, StringComparison.OrdinalIgnoreCase));
            return ApiResponse.NoContent();
        }

        /// <summary>
        /// UpdateHashDTO: { Location, Hash }; sets the hash of the content at that location.
        /// </summary>
        private ApiResponse UpdateHash(ApiRequest request)
        {
            var location = request.BodyObject.Str("Location");
            var hash = request.BodyObject.Str("Hash");

            foreach (var content in _content.Where(c => c.Locations.Contains(location, StringComparer.OrdinalIgnoreCase)))
            {
                content.Hash = hash;
                content.DateModified = DateTime.UtcNow;
            }

            return ApiResponse.NoContent();
        }

        /// <summary>
        /// CloudContent: { Content }; the content is added (or merged) and put in the channel.
        /// </summary>
        private ApiResponse AddContentToPublishedChannel(ApiRequest request)
        {
            var channel = FindChannel(request["channelId"]);
            var item = request.BodyObject.Prop("Content") as JObject;
            if (channel == null)
                return ApiResponse.NotFound("Channel");
            if (item == null)
                return ApiResponse.BadRequest("Content is required.");

            var content = FindContent(item.Str("Id")) ?? FindContent(item.Str("Avaid"));
            if (content == null)
            {
                content = NewContent(item.Str("Id"), request.User);
                content.Avaid = item.Str("Avaid");
                content.Hash = item.Str("SHA256Hash");
                content.Name = item.Str("Title");
                content.DisplayName = item.Str("DisplayTitle");
                _content.Add(content);
            }

            foreach (var location in (item.Arr("Locations") ?? new JArray()).OfType<JObject>())
                content.AddLocation(location.Str("Value"));
            foreach (var parameter in (item.Arr("Parameters") ?? new JArray()).OfType<JObject>())
                content.AddTag(parameter.Str("Key"), parameter.Str("Value"));

            SetInChannel(content, ChannelId(channel), true, request.User);
            return ApiResponse.NoContent();
        }

        /// <summary>
        /// Body: a root folder name (JSON string); answers the id kept for it in the caller's plan.
        /// </summary>
        private ApiResponse GetRootFolderId(ApiRequest request)
        {
            var name = request.BodyString ?? string.Empty;
            var collection = "rootfolders/" + request.User.AccountId;
            var folder = Store.Get(collection, name);
            if (folder == null)
            {
                folder = new JObject { ["Name"] = name, ["Id"] = Guid.NewGuid().ToString() };
                Store.Put(collection, name, folder);
            }

            return ApiResponse.Ok(folder.Prop("Id").DeepClone());
        }

        /// <summary>
        /// Thumbnail: { LargePreview, SmallPreview }.
        /// </summary>
        private ApiResponse UpdateThumbnails(ApiRequest request)
        {
            var content = FindContent(request["id"]);
            if (content == null)
                return ApiResponse.NotFound("Content");

            content.LargePreview = request.BodyObject.Str("LargePreview");
            content.SmallPreview = request.BodyObject.Str("SmallPreview");
            return ApiResponse.NoContent();
        }

        private ApiResponse DeleteThumbnails(ApiRequest request)
        {
            var content = FindContent(request["id"]);
            if (content == null)
                return ApiResponse.NotFound("Content");

            content.LargePreview = null;
            content.SmallPreview = null;
            return ApiResponse.NoContent();
        }

        /// <summary>
        /// ChangeLogItemDTO: { ChannelId, ChangeDate, AuthorId, AuthorName, Change: { Content: { id: name } }, Type };
        /// each content entry becomes a ChangeItem of the channel's change log.
        /// </summary>
        private ApiResponse LogChanges(ApiRequest request)
        {
            var body = request.BodyObject;
            if (!Guid.TryParse(body.Str("ChannelId"), out var channelId))
                return ApiResponse.BadRequest("ChannelId is required.");

            var type = body.Str("Type");
            var operation = int.TryParse(type, out var index) && index >= 0 && index < CHANGE_LOG_TYPES.Length ? CHANGE_LOG_TYPES[index] : type;
            var date = Json.Date(body.Str("ChangeDate")) ?? DateTime.UtcNow;
            var entries = ((body.Prop("Change") as JObject).Prop("Content") as JObject)?.Properties().ToList() ?? new List<JProperty>();

            foreach (var entry in entries)
            {
                AddChange(channelId, new JObject
                {
                    ["accountId"] = request.User.AccountId.ToString(),
                    ["contentId"] = entry.Name,
                    ["contentName"] = entry.Value.Type == JTokenType.Null ? null : entry.Value.ToString(),
                    ["date"] = date,
                    ["user"] = body.Str("AuthorName"),
                    ["operation"] = operation,
                    ["upload"] = false
                });
            }

            return ApiResponse.NoContent();
        }

        /// <summary>
        /// Body: the download location (a JSON string); it is added to the content's locations.
        /// </summary>
        private ApiResponse ContentDownloaded(ApiRequest request)
        {
            var content = FindContent(request["avaid"]);
            if (content == null)
                return ApiResponse.NotFound("Content");

            content.AddLocation(request.BodyString);
            return ApiResponse.Ok(ContentJson(content));
        }

        private ContentRecord NewContent(string id, UserRecord user)
        {
            var now = DateTime.UtcNow;
            return new ContentRecord
            {
                Id = Guid.TryParse(id, out var guid) && guid != Guid.Empty ? guid : Guid.NewGuid(),
                AccountId = user.AccountId,
                DateCreated = now,
                DateModified = now
            };
        }

        /// <summary>
        /// Body: [CreateOrUpdateContentRequest]; answers [ElementStatus]. A request naming existing
        /// content updates it.
        /// </summary>
        private ApiResponse BulkCreate(ApiRequest request)
        {
            var statuses = new JArray();
            foreach (var item in (request.BodyArray ?? new JArray()).OfType<JObject>())
            {
                var content = FindContent(item.Str("Id"));
                if (content == null)
                {
                    content = NewContent(item.Str("Id"), request.User);
                    _content.Add(content);
                }

                content.Name = item.Str("Title");
                content.DisplayName = item.Str("DisplayTitle") ?? item.Str("Title");
                content.Avaid = item.Str("Avaid") ?? content.Avaid;
                content.Hash = item.Str("Avaid") ?? content.Hash;
                content.IsFlagged = item.Bool("IsFlagged") || content.Flags.Count > 0;
                content.DateModified = DateTime.UtcNow;

                foreach (var location in (item.Arr("Locations") ?? new JArray()).OfType<JObject>())
                    content.AddLocation(location.Str("Value"));
                foreach (var channel in (item.Arr("ChannelsToAdd") ?? new JArray()).OfType<JObject>())
                    SetInChannel(content, Guid.TryParse(channel.Str("Id"), out var id) ? id : Guid.Empty, true, request.User);
                foreach (var channel in (item.Arr("ChannelsToRemove") ?? new JArray()).OfType<JObject>())
                    SetInChannel(content, Guid.TryParse(channel.Str("Id"), out var id) ? id : Guid.Empty, false, request.User);
                foreach (var tag in (item.Arr("TagsToAdd") ?? new JArray()).OfType<JObject>())
                    content.AddTag(tag.Str("Key"), tag.Str("Value"));
                foreach (var tag in (item.Arr("TagsToRemove") ?? new JArray()).OfType<JObject>())
                    content.RemoveTag(tag.Str("Key"), tag.Str("Value"));

                var metadata = item.Arr("Metadata");
                if (metadata != null && metadata.Count > 0)
                    content.Metadata = new JArray(new JObject { ["Owner"] = null, ["Collection"] = metadata.DeepClone() });

                statuses.Add(Status(item.Prop("RequestId"), content.Id, STATUS_SUCCEEDED));
            }

            return ApiResponse.Ok(statuses);
        }

        /// <summary>
        /// Body: [ContentUpdateRequest { RequestId, ContentId, ContentPatch: [{ op, path, value }] }].
        /// </summary>
        private ApiResponse BulkUpdate(ApiRequest request)
        {
            var statuses = new JArray();
            foreach (var item in (request.BodyArray ?? new JArray()).OfType<JObject>())
            {
                var content = FindContent(item.Str("ContentId"));
                if (content != null)
                    ApplyPatches(content, item.Arr("ContentPatch"), request.User);

                statuses.Add(Status(item.Prop("RequestId"), content?.Id ?? Guid.Empty, content == null ? STATUS_FAILED : STATUS_SUCCEEDED));
            }

            return ApiResponse.Ok(statuses);
        }

        /// <summary>
        /// Body: [{ op, path, value }] for one content item.
        /// </summary>
        private ApiResponse PatchContent(ApiRequest request)
        {
            var content = FindContent(request["id"]);
            if (content == null)
                return ApiResponse.NotFound("Content");

            ApplyPatches(content, request.BodyArray, request.User);
            return ApiResponse.Ok(new JArray(Status(new JValue(0), content.Id, STATUS_SUCCEEDED)));
        }

        private static JObject Status(JToken requestId, Guid contentId, int status)
        {
            return new JObject
            {
                ["RequestId"] = requestId?.DeepClone() ?? new JValue(0),
                ["Status"] = status,
                ["ContentId"] = contentId.ToString()
            };
        }

        /// <summary>
        /// Paths: /tags and /channels (add, remove), /images, /avaid, /name, /displayName (replace).
        /// </summary>
        private void ApplyPatches(ContentRecord content, JArray patches, UserRecord user)
        {
            foreach (var patch in (patches ?? new JArray()).OfType<JObject>())
            {
                var op = (patch.Str("op") ?? string.Empty).ToLowerInvariant();
                var path = (patch.Str("path") ?? string.Empty).ToLowerInvariant();
                var value = patch.Prop("value");
                var values = value is JArray array ? array.OfType<JObject>().ToList() : new List<JObject> { value as JObject };

                switch (path)
                {
                    case "/tags":
                        foreach (var tag in values.Where(v => v != null))
                        {
                            if (op == "remove")
                                content.RemoveTag(tag.Str("Key"), tag.Str("Value"));
                            else
                                content.AddTag(tag.Str("Key"), tag.Str("Value"));
                        }
                        break;

                    case "/channels":
                        foreach (var channel in values.Where(v => v != null))
                        {
                            SetInChannel(content, Guid.TryParse(channel.Str("Id"), out var id) ? id : Guid.Empty, op != "remove", user);
                        }
                        break;

                    case "/images":
                        var images = value as JObject;
                        content.LargePreview = (images.Prop("LargePreview") as JObject).Str("Value");
                        content.SmallPreview = (images.Prop("SmallPreview") as JObject).Str("Value");
                        break;

                    case "/avaid":
                        content.Avaid = value?.Type == JTokenType.Null ? null : value?.ToString();
                        break;

                    case "/name":
                        content.Name = value?.Type == JTokenType.Null ? null : value?.ToString();
                        break;

                    case "/displayname":
                        content.DisplayName = value?.Type == JTokenType.Null ? null : value?.ToString();
                        break;
                }
            }

            content.DateModified = DateTime.UtcNow;
        }

        /// <summary>
        /// Multipart body with one file part; it is kept and served at thumbnails/{id}/{size}, which
        /// becomes the content's large or small preview.
        /// </summary>
        private ApiResponse UploadThumbnail(ApiRequest request)
        {
            var content = FindContent(request["id"]);
            if (content == null)
                return ApiResponse.NotFound("Content");

            var bytes = Multipart.FirstPart(request.BodyBytes, request.ContentType);
            if (bytes == null)
                return ApiResponse.BadRequest("A multipart/form-data file is required.");

            var size = request["size"] ?? string.Empty;
            _thumbnails[content.Id + "/" + size] = bytes;

            var url = new Uri(BaseAddress, "thumbnails/" + content.Id + "/" + Uri.EscapeDataString(size)).ToString();
            if (size.IndexOf("large", StringComparison.OrdinalIgnoreCase) >= 0)
                content.LargePreview = url;
            else
                content.SmallPreview = url;

            return ApiResponse.NoContent();
        }

        private ApiResponse GetThumbnail(ApiRequest request)
        {
            if (!_thumbnails.TryGetValue(request["id"] + "/" + request["size"], out var bytes))
                return ApiResponse.NotFound("Thumbnail");

            return ApiResponse.File(bytes, Multipart.ImageType(bytes), null);
        }

        /// <summary>
        /// RelatedContent: { id, content_id, display_title, thumbnails: { small_preview, large_preview }, location, category, permissions }.
        /// </summary>
        private JObject RelatedJson(RelatedRecord related)
        {
            var target = _content.FirstOrDefault(c => c.Id == related.TargetContentId);
            return new JObject
            {
                ["id"] = related.Id.ToString(),
                ["content_id"] = related.TargetContentId.ToString(),
                ["display_title"] = target?.Title,
                ["thumbnails"] = new JObject { ["small_preview"] = target?.SmallPreview, ["large_preview"] = target?.LargePreview },
                ["location"] = target?.Locations.FirstOrDefault(),
                ["category"] = FindCategory(related.CategoryId.ToString())?.DeepClone(),
                ["permissions"] = new JArray()
            };
        }

        /// <summary>
        /// GetRelatedContentResponse: { results, permissions }; ?targetContentId= narrows it to one item.
        /// </summary>
        private ApiResponse GetRelatedContent(ApiRequest request)
        {
            var content = FindContent(request["id"]);
            if (content == null)
                return ApiResponse.NotFound("Content");

            var target = request.QueryValue("targetContentId");
            var related = content.Related.Where(r => target == null || Json.IdEquals(r.TargetContentId.ToString(), target));

            return ApiResponse.Ok(new JObject
            {
                ["results"] = new JArray(related.Select(RelatedJson)),
                ["permissions"] = new JArray()
            });
        }

        /// <summary>
        /// CreateRelatedContentRequest: { target_content_id, category_id }.
        /// </summary>
        private ApiResponse CreateRelatedContent(ApiRequest request)
        {
            var content = FindContent(request["id"]);
            var target = FindContent(request.BodyObject.Str("target_content_id"));
            if (content == null || target == null)
                return ApiResponse.NotFound("Content");

            var related = content.Related.FirstOrDefault(r => r.TargetContentId == target.Id);
            if (related == null)
            {
                related = new RelatedRecord { Id = Guid.NewGuid(), TargetContentId = target.Id };
                content.Related.Add(related);
            }

            related.CategoryId = Guid.TryParse(request.BodyObject.Str("category_id"), out var categoryId) ? categoryId : Guid.Empty;
            return ApiResponse.Ok(new JObject { ["results"] = new JArray(RelatedJson(related)) });
        }

        private ApiResponse DeleteRelatedContent(ApiRequest request)
        {
            var content = FindContent(request["id"]);
            if (content == null)
                return ApiResponse.NotFound("Content");

            var target = request["target"];
            content.Related.RemoveAll(r => Json.IdEquals(r.TargetContentId.ToString(), target) || Json.IdEquals(r.Id.ToString(), target));
            return ApiResponse.NoContent();
        }

        /// <summary>
        /// GetContentCategoryResponse: { values: [category] }, the categories as they were stored.
        /// </summary>
        private ApiResponse GetContentCategories(ApiRequest request)
        {
            var content = FindContent(request["id"]);
            if (content == null)
                return ApiResponse.NotFound("Content");

            return ApiResponse.Ok(new JObject { ["values"] = ContentCategories(content) });
        }

        /// <summary>
        /// Body: [CreateOrUpdateContentCategoryRequest { category_id }]; replaces the content's categories.
        /// </summary>
        private ApiResponse AssignContentCategories(ApiRequest request)
        {
            var content = FindContent(request["id"]);
            if (content == null)
                return ApiResponse.NotFound("Content");

            content.Categories.Clear();
            foreach (var item in (request.BodyArray ?? new JArray()).OfType<JObject>())
            {
                if (Guid.TryParse(item.Str("category_id"), out var categoryId) && FindCategory(categoryId.ToString()) != null && !content.Categories.Contains(categoryId))
                    content.Categories.Add(categoryId);
            }

            return ApiResponse.Ok(new JObject { ["values"] = ContentCategories(content) });
        }

        private JArray ContentCategories(ContentRecord content)
        {
            return new JArray(content.Categories.Select(id => FindCategory(id.ToString())).Where(c => c != null).Select(c => c.DeepClone()));
        }
    }

    /// <summary>
    /// Reads the first part of a multipart/form-data body.
    /// </summary>
    internal static class Multipart
    {
        public static byte[] FirstPart(byte[] body, string contentType)
        {
            if (body == null || contentType == null)
                return null;

            var boundaryAt = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (boundaryAt < 0)
                return null;

            var boundary = contentType.Substring(boundaryAt + "boundary=".Length).Split(';')[0].Trim().Trim('"');
            var delimiter = Encoding.ASCII.GetBytes("--" + boundary);

            var start = IndexOf(body, delimiter, 0);
            if (start < 0)
                return null;

            var headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
            if (headersEnd < 0)
                return null;

            var dataStart = headersEnd + 4;
            var end = IndexOf(body, Encoding.ASCII.GetBytes("\r\n--" + boundary), dataStart);
            if (end < 0)
                return null;

            var data = new byte[end - dataStart];
            Array.Copy(body, dataStart, data, 0, data.Length);
            return data;
        }

        public static string ImageType(byte[] bytes)
        {
            if (bytes.Length > 3 && bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47)
                return "image/png";
            if (bytes.Length > 2 && bytes[0] == 0xFF && bytes[1] == 0xD8)
                return "image/jpeg";
            return "application/octet-stream";
        }

        private static int IndexOf(byte[] haystack, byte[] needle, int from)
        {
            for (var i = from; i <= haystack.Length - needle.Length; i++)
            {
                var j = 0;
                while (j < needle.Length && haystack[i + j] == needle[j])
                    j++;
                if (j == needle.Length)
                    return i;
            }

            return -1;
        }
    }
}
