// Plain stand-in for the product's web API server, for tests and local runs only.
// Content search (v2.2 content/_search and the v1 channel searches) and recent searches, which are
// recorded per user from the text queries of those searches.

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    public sealed partial class AvailWebApiServer
    {
        private const int DEFAULT_RECENT_SEARCHES = 10;

        private void RegisterSearchRoutes()
        {
            _routes.Map("POST", "content/_search", Search);
            _routes.Map("POST", "channels/{id}/search", SearchChannel);
            _routes.Map("POST", "channels/{id}/content/scroll", ScrollChannel);
            _routes.Map("GET", "searches", GetRecentSearches);
            _routes.Map("DELETE", "searches/{id}", DeleteRecentSearch);
        }

        private sealed class PageInfo
        {
            public int Number { get; set; }

            public int Size { get; set; }

            public int Offset { get; set; }

            /// <summary>
            /// Continues after this page; the server reads it back as the offset to start from.
            /// </summary>
            public string NextState { get; set; }
        }

        /// <summary>
        /// Pages are numbered from 1 (0 counts as the first page). A paging state from an earlier
        /// answer, when given, sets the start instead ("START" or empty means the beginning).
        /// </summary>
        private static PageInfo Page(int number, int size, string pagingState, int total)
        {
            number = Math.Max(1, number);
            size = size <= 0 ? 200 : size;

            int offset;
            if (string.IsNullOrEmpty(pagingState) || pagingState.Equals("START", StringComparison.OrdinalIgnoreCase) || !int.TryParse(pagingState, out offset))
                offset = (number - 1) * size;

            offset = Math.Max(0, Math.Min(offset, total));
            return new PageInfo { Number = number, Size = size, Offset = offset, NextState = Math.Min(offset + size, total).ToString() };
        }

        private bool CanSeeChannel(UserRecord user, Guid channelId)
        {
            var channel = FindChannel(channelId.ToString());
            if (channel == null)
                return false;

            return IsCreator(user, channel) || IsSubscribed(user, channelId) || IsSharedWith(user, channelId) || channel.Bool("IsGlobal");
        }

        /// <summary>
        /// Content of the caller's plan, and content in channels the caller can see.
        /// </summary>
        private IEnumerable<ContentRecord> VisibleContent(UserRecord user)
        {
            return _content.Where(c => c.AccountId == user.AccountId || c.Channels.Any(id => CanSeeChannel(user, id)));
        }

        /// <summary>
        /// Every whitespace-separated term must occur (ignoring case) in the name, display name, a
        /// tag key or value, or a location.
        /// </summary>
        private static bool MatchesText(ContentRecord content, string query)
        {
            if (string.IsNullOrWhiteSpace(query))
                return true;

            var fields = new List<string> { content.Name, content.DisplayName };
            fields.AddRange(content.Tags.Select(t => t.Key));
            fields.AddRange(content.Tags.Select(t => t.Value));
            fields.AddRange(content.Locations);

            return query.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .All(term => fields.Any(f => f != null && f.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>
        /// The Must queries as the clients serialize them: tag/key card { Key, Value, TagType },
        /// terms { Field: channels|channelgroups|addins, Values }, bool { Field: isflagged|hasrelatedcontent, Value },
        /// date range { Range: { datecreated|datemodified: { gt, gte, lt, lte } } }.
        /// </summary>
        private bool MatchesQuery(ContentRecord content, JObject query)
        {
            if (query.Prop("Range") is JObject range)
            {
                foreach (var field in range.Properties())
                {
                    var date = field.Name.Equals("datemodified", StringComparison.OrdinalIgnoreCase) ? content.DateModified : content.DateCreated;
                    var bounds = field.Value as JObject;
                    if (Json.Date(bounds.Str("gt")) is DateTime gt && !(date > gt)) return false;
                    if (Json.Date(bounds.Str("gte")) is DateTime gte && !(date >= gte)) return false;
                    if (Json.Date(bounds.Str("lt")) is DateTime lt && !(date < lt)) return false;
                    if (Json.Date(bounds.Str("lte")) is DateTime lte && !(date <= lte)) return false;
                }

                return true;
            }

            var fieldName = (query.Str("Field") ?? string.Empty).ToLowerInvariant();
            if (query.Prop("Values") is JArray values)
            {
                var ids = values.Select(v => Guid.TryParse(v.ToString(), out var id) ? id : Guid.Empty).ToList();
                switch (fieldName)
                {
                    case "channels":
                        return content.Channels.Any(ids.Contains);
                    case "channelgroups":
                        return content.Channels.Any(c => ChannelsOfGroups(ids).Contains(c));
                    case "addins":
                        return content.Channels.Any(c => ChannelsOfGroups(GroupsOfApplications(ids)).Contains(c));
                    default:
                        return true;
                }
            }

            if (query.Prop("Field") != null)
            {
                var value = query.Bool("Value");
                switch (fieldName)
                {
                    case "isflagged":
                        return content.IsFlagged == value;
                    case "hasrelatedcontent":
                        return content.HasRelatedContent == value;
                    default:
                        return true;
                }
            }

            if (query.Prop("Key") != null)
            {
                var key = query.Str("Key");
                var tagValue = query.Str("Value");
                return content.Tags.Any(t => string.Equals(t.Key, key, StringComparison.OrdinalIgnoreCase)
                    && (tagValue == null || string.Equals(t.Value, tagValue, StringComparison.OrdinalIgnoreCase)));
            }

            return true;
        }

        private List<Guid> ChannelsOfGroups(IEnumerable<Guid> groupIds)
        {
            return groupIds.Select(id => Store.Get(CHANNEL_GROUPS, id.ToString()))
                .Where(g => g != null)
                .SelectMany(g => (g.Arr("Channels") ?? new JArray()).OfType<JObject>())
                .Select(c => Guid.TryParse(c.Str("Id"), out var id) ? id : Guid.Empty)
                .ToList();
        }

        private List<Guid> GroupsOfApplications(IEnumerable<Guid> applicationIds)
        {
            return applicationIds.Select(id => Store.Get(ApplicationsCollection, id.ToString()))
                .Where(a => a != null)
                .SelectMany(a => (a.Arr("ChannelGroups") ?? new JArray()).OfType<JObject>())
                .Select(g => Guid.TryParse(g.Str("Id"), out var id) ? id : Guid.Empty)
                .ToList();
        }

        /// <summary>
        /// Sort: { Sort: [{ field: { Order } }] } with field name, displayname, datecreated,
        /// datemodified or relevance (kept in store order); Order 0 or "Asc" ascends, 1 or "Desc" descends.
        /// </summary>
        private static IEnumerable<ContentRecord> ApplySort(IEnumerable<ContentRecord> items, JObject sort)
        {
            var first = (sort.Arr("Sort") ?? new JArray()).OfType<JObject>().SelectMany(s => s.Properties()).FirstOrDefault();
            if (first == null)
                return items;

            var order = (first.Value as JObject).Str("Order") ?? "0";
            var descending = order == "1" || order.Equals("Desc", StringComparison.OrdinalIgnoreCase);

            Func<ContentRecord, object> key;
            switch (first.Name.ToLowerInvariant())
            {
                case "name": key = c => c.Name ?? string.Empty; break;
                case "displayname": key = c => c.Title ?? string.Empty; break;
                case "datecreated": key = c => c.DateCreated; break;
                case "datemodified": key = c => c.DateModified; break;
                default: return items;
            }

            var comparer = Comparer<object>.Create((a, b) => a is string sa && b is string sb
                ? string.Compare(sa, sb, StringComparison.OrdinalIgnoreCase)
                : Comparer<object>.Default.Compare(a, b));

            return descending ? items.OrderByDescending(key, comparer) : items.OrderBy(key, comparer);
        }

        private static IEnumerable<JObject> TagCounts(IEnumerable<ContentRecord> items)
        {
            return items.SelectMany(c => c.Tags)
                .GroupBy(t => new { Key = t.Key.ToLowerInvariant(), Value = (t.Value ?? string.Empty).ToLowerInvariant() })
                .Select(g => new JObject { ["Key"] = g.First().Key, ["Value"] = g.First().Value, ["ContentCount"] = g.Count() });
        }

        /// <summary>
        /// SearchRequest -> SearchResult { Results: [V2Content], Total, ScrollId, Aggregations: { Channels, Tags } }.
        /// </summary>
        private ApiResponse Search(ApiRequest request)
        {
            var body = request.BodyObject;
            if (body == null)
                return ApiResponse.BadRequest("A search request is required.");

            var must = (body.Arr("Must") ?? new JArray()).OfType<JObject>().ToList();
            var query = body.Str("Query");
            var matched = ApplySort(VisibleContent(request.User).Where(c => MatchesText(c, query) && must.All(q => MatchesQuery(c, q))), body.Prop("Sort") as JObject).ToList();

            var from = int.TryParse(body.Str("From"), out var f) ? f : 1;
            var size = int.TryParse(body.Str("Size"), out var s) ? s : 200;
            var page = Page(from, size, body.Str("ScrollId"), matched.Count);
            var aggregations = (body.Arr("Aggregations") ?? new JArray()).Select(a => a.ToString().ToLowerInvariant()).ToList();

            var channels = aggregations.Contains("channels")
                ? matched.SelectMany(c => c.Channels).GroupBy(id => id).Where(g => FindChannel(g.Key.ToString()) != null)
                    .Select(g => new JObject { ["Id"] = g.Key.ToString(), ["Name"] = FindChannel(g.Key.ToString()).Str("Name"), ["ContentCount"] = g.Count() })
                : Enumerable.Empty<JObject>();
            var tags = aggregations.Contains("tags") ? TagCounts(matched) : Enumerable.Empty<JObject>();

            if (!string.IsNullOrWhiteSpace(query))
            {
                var channelTerms = must.Where(q => string.Equals(q.Str("Field"), "channels", StringComparison.OrdinalIgnoreCase)).SelectMany(q => q.Arr("Values") ?? new JArray()).ToList();
                var channelId = body.Bool("IsChannelSearch") && channelTerms.Count == 1 && Guid.TryParse(channelTerms[0].ToString(), out var id) ? id : Guid.Empty;
                RecordSearch(request.User, query, channelId);
            }

            return ApiResponse.Ok(new JObject
            {
                ["Results"] = new JArray(matched.Skip(page.Offset).Take(page.Size).Select(V2ContentJson)),
                ["Total"] = matched.Count,
                ["ScrollId"] = page.NextState,
                ["Aggregations"] = new JObject
                {
                    ["Channels"] = new JArray(channels),
                    ["Tags"] = new JArray(tags)
                }
            });
        }

        /// <summary>
        /// channels/{id}/search?page=&amp;count=&amp;query=, body [Parameter]: content of the channel
        /// carrying every posted tag and matching the text.
        /// </summary>
        private ApiResponse SearchChannel(ApiRequest request)
        {
            var parameters = (request.BodyArray ?? new JArray()).OfType<JObject>().ToList();
            return ChannelSearchResult(request, request.QueryValue("query"), null, c => parameters.All(p => c.Tags.Any(t => t.Is(p.Str("Key"), p.Str("Value")))));
        }

        /// <summary>
        /// channels/{id}/content/scroll?query=&amp;page=&amp;count=&amp;pagingState=
        /// </summary>
        private ApiResponse ScrollChannel(ApiRequest request)
        {
            return ChannelSearchResult(request, request.QueryValue("query"), request.QueryValue("pagingState"), c => true);
        }

        /// <summary>
        /// ContentSearchResultDTO: { Page, PageSize, ResultSize, Results: [Content], PagingState, Tags: [Parameter] }.
        /// </summary>
        private ApiResponse ChannelSearchResult(ApiRequest request, string query, string pagingState, Func<ContentRecord, bool> filter)
        {
            var channel = FindChannel(request["id"]);
            if (channel == null)
                return ApiResponse.NotFound("Channel");

            var channelId = ChannelId(channel);
            var matched = _content.Where(c => c.Channels.Contains(channelId) && MatchesText(c, query) && filter(c)).ToList();
            var page = Page(request.QueryInt("page", 1), request.QueryInt("count", 200), pagingState, matched.Count);

            if (!string.IsNullOrWhiteSpace(query))
                RecordSearch(request.User, query, channelId);

            return ApiResponse.Ok(new JObject
            {
                ["Page"] = page.Number,
                ["PageSize"] = page.Size,
                ["ResultSize"] = matched.Count,
                ["Results"] = new JArray(matched.Skip(page.Offset).Take(page.Size).Select(ContentJson)),
                ["PagingState"] = page.NextState,
                ["Tags"] = new JArray(TagCounts(matched))
            });
        }

        /// <summary>
        /// The newest search of the same text in the same scope replaces the older one.
        /// </summary>
        private void RecordSearch(UserRecord user, string query, Guid channelId)
        {
            query = query.Trim();
            _recentSearches.RemoveAll(r => r.UserId == user.Id && r.ChannelId == channelId && string.Equals(r.Query, query, StringComparison.OrdinalIgnoreCase));
            _recentSearches.Add(new RecentSearchRecord
            {
                Id = Guid.NewGuid().ToString("N"),
                UserId = user.Id,
                Date = DateTime.UtcNow,
                Query = query,
                ChannelId = channelId,
                ChannelName = channelId == Guid.Empty ? null : FindChannel(channelId.ToString()).Str("Name")
            });
        }

        /// <summary>
        /// searches/?size=&amp;prefix=&amp;channelId=: the caller's searches, newest first, whose text
        /// starts with the prefix, in the channel when one is given; size 0 means 10.
        /// </summary>
        private ApiResponse GetRecentSearches(ApiRequest request)
        {
            var size = request.QueryInt("size", 0);
            if (size <= 0)
                size = DEFAULT_RECENT_SEARCHES;

            var prefix = request.QueryValue("prefix") ?? string.Empty;
            var channel = request.QueryValue("channelId");
            var hasChannel = Guid.TryParse(channel, out var channelId) && channelId != Guid.Empty;

            var result = _recentSearches
                .Where(r => r.UserId == request.User.Id)
                .Where(r => r.Query.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Where(r => !hasChannel || r.ChannelId == channelId)
                .OrderByDescending(r => r.Date)
                .Take(size)
                .Select(r => r.ToJson());

            return ApiResponse.Ok(new JArray(result));
        }

        private ApiResponse DeleteRecentSearch(ApiRequest request)
        {
            var removed = _recentSearches.RemoveAll(r => r.UserId == request.User.Id && string.Equals(r.Id, request["id"], StringComparison.OrdinalIgnoreCase));
            return removed == 0 ? ApiResponse.NotFound("Recent search") : ApiResponse.NoContent();
        }
    }
}
