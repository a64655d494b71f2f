/*
 * Fluent builders that fill in a SearchRequest: each method changes the given instance and returns
 * it, so calls can be chained. Most add clauses to the Must list, while AddQuery and AddSort
 * overwrite single properties and the aggregation methods append names to Aggregations. Date
 * filters go through BuildDateRange, which sets a single bound. The TimePeriod overloads first
 * resolve a relative period with DateRangeQuery.GetDateTimePeriod. Nothing is deduplicated, so
 * repeated calls add repeated clauses or aggregation names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AVAIL.Infrastructure.Enums;
using AVAIL.Infrastructure.Interfaces;

namespace AVAIL.Infrastructure.Models
{
    public static class SearchBodyExtensions
    {
        public static SearchRequest AddQuery(this SearchRequest searchRequest, string query)
        {
            // Null or empty input leaves any earlier Query in place instead of clearing it.
            if(!string.IsNullOrEmpty(query))
                searchRequest.Query = query;

            return searchRequest;
        }
        
        public static SearchRequest AddTagsAggregation(this SearchRequest searchRequest)
        {
            searchRequest.Aggregations.Add("tags");
            return searchRequest;
        }
        
        public static SearchRequest AddChannelsAggregation(this SearchRequest searchRequest)
        {
            searchRequest.Aggregations.Add("channels");
            return searchRequest;
        }
        
        public static SearchRequest AddTagsQuery(this SearchRequest searchRequest, List<KeyValuePair<string, string>> tags)
        {
            // A null or empty list adds nothing; otherwise each pair becomes its own TagQuery, so
            // two pairs add two Must clauses.
            if (tags?.Count > 0)
            {
                foreach (var t in tags)
                {
                    searchRequest.Must.Add(new TagQuery(t.Key, t.Value));
                }
            }

            return searchRequest;
        }

        public static SearchRequest AddTagsQuery(this SearchRequest searchRequest, IEnumerable<IParameter> tags)
        {
            // A null sequence becomes an empty list, so AddRange adds nothing; a non-null lazy
            // Select is enumerated once, inside AddRange.
            IEnumerable<TagQuery> builtTags = tags?.Select(x => new TagQuery(x.Key, x.Value)) ?? new List<TagQuery>();

            searchRequest.Must.AddRange(builtTags);

            return searchRequest;
        }

        public static SearchRequest AddKeycardsQuery(this SearchRequest searchRequest, List<KeyValuePair<string, string>> keycards)
        {
            if (keycards?.Count > 0)
            {
                foreach (var t in keycards)
                {
                    searchRequest.Must.Add(new KeycardQuery(t.Key, t.Value));
                }
            }

            return searchRequest;
        }

        public static SearchRequest AddKeycardsQuery(this SearchRequest searchRequest, IEnumerable<KeyCard> keycards)
        {
            // Keycards supply TagKey and TagValue as the query's key and value.
            IEnumerable<KeycardQuery> builtTags = keycards?.Select(x => new KeycardQuery(x.TagKey, x.TagValue)) ?? new List<KeycardQuery>();

            searchRequest.Must.AddRange(builtTags);

            return searchRequest;
        }

        public static SearchRequest AddChannelGroups(this SearchRequest searchRequest, IEnumerable<Guid> channelGroups)
        {
            // Count() walks the whole sequence. Null or empty input adds no clause; otherwise all
            // ids go into a single ChannelGroupTermsQuery.
            if (channelGroups != null && channelGroups.Count() > 0)
            {
                searchRequest.Must.Add(new ChannelGroupTermsQuery(channelGroups));
            }

            return searchRequest;
        }
        
        public static SearchRequest AddChannels(this SearchRequest searchRequest, IEnumerable<Guid> channels)
        {
            if (channels != null && channels.Count() > 0)
            {
                searchRequest.Must.Add(new ChannelTermsQuery(channels));
            }

            return searchRequest;
        }
        
        /// <summary>
        /// Unlike AddChannels, this always adds a clause and also marks the request as a channel
        /// search; nothing here sets the flag back to false.
        /// </summary>
        public static SearchRequest AddChannel(this SearchRequest searchRequest, Guid channel)
        {
            searchRequest.Must.Add(new ChannelTermsQuery(channel));
            searchRequest.IsChannelSearch = true;
            return searchRequest;
        }

        public static SearchRequest AddAddins(this SearchRequest searchRequest, IEnumerable<Guid> appIds)
        {
            if (appIds != null && appIds.Count() > 0)
            {
                searchRequest.Must.Add(new AddinApplicationTermsQuery(appIds));
            }

            return searchRequest;
        }

        /// <summary>
        /// Replaces any earlier sort instead of merging with it.
        /// </summary>
        public static SearchRequest AddSort(this SearchRequest searchRequest, SortDescriptor sort)
        {
            searchRequest.Sort = sort;
            return searchRequest;
        }

        /// <summary>
        /// Each call adds a separate DateRangeQuery with one bound. A window therefore needs two
        /// calls, for example GreaterThanOrEqual a start and then LessThan an end, which gives two
        /// Must clauses on datecreated.
        /// </summary>
        public static SearchRequest AddDateCreated(this SearchRequest searchRequest, DateTime dateTime, DateRange dateRange)
        {
            var dateRangeQuery = new DateRangeQuery
            {
                Range = new Dictionary<string, DateRangeValues> { {DateRangeQuery.DATECREATED, BuildDateRange(dateTime, dateRange)} }
            };

            searchRequest.Must.Add(dateRangeQuery);

            return searchRequest;
        }
        
        public static SearchRequest AddDateModified(this SearchRequest searchRequest, DateTime dateTime, DateRange dateRange)
        {
            var dateRangeQuery = new DateRangeQuery
            {
                Range = new Dictionary<string, DateRangeValues> { {DateRangeQuery.DATEMODIFIED, BuildDateRange(dateTime, dateRange)} }
            };

            searchRequest.Must.Add(dateRangeQuery);

            return searchRequest;
        }
        
        /// <summary>
        /// Resolves the period against the current UTC time first, so LastWeek with
        /// GreaterThanOrEqual filters on creation within the last seven days. An undefined
        /// TimePeriod throws before anything is added.
        /// </summary>
        public static SearchRequest AddDateCreated(this SearchRequest searchRequest, TimePeriod timePeriod, DateRange dateRange)
        {
            var dateTime = DateRangeQuery.GetDateTimePeriod(timePeriod);
            
            var dateRangeQuery = new DateRangeQuery
            {
                Range = new Dictionary<string, DateRangeValues> { {DateRangeQuery.DATECREATED, BuildDateRange(dateTime, dateRange)} }
            };

            searchRequest.Must.Add(dateRangeQuery);

            return searchRequest;
        }
        
        public static SearchRequest AddDateModified(this SearchRequest searchRequest, TimePeriod timePeriod, DateRange dateRange)
        {
            var dateTime = DateRangeQuery.GetDateTimePeriod(timePeriod);

            var dateRangeQuery = new DateRangeQuery
            {
                Range = new Dictionary<string, DateRangeValues> { {DateRangeQuery.DATEMODIFIED, BuildDateRange(dateTime, dateRange)} }
            };

            searchRequest.Must.Add(dateRangeQuery);

            return searchRequest;
        }

        /// <summary>
        /// A field not handled by the switch leaves boolQuery null, so nothing is added and the
        /// request comes back unchanged.
        /// </summary>
        public static SearchRequest AddBoolQuery(this SearchRequest searchRequest, BoolQueryField field, bool value)
        {
            BoolQuery boolQuery = null;

            switch (field)
            {
                case BoolQueryField.Flags:
                    boolQuery = new IsFlaggedBoolQuery(value);
                    break;
                case BoolQueryField.RelatedContent:
                    boolQuery = new HasRelatedContentBoolQuery(value);
                    break;
            }

            if (boolQuery != null)
            {
                searchRequest.Must.Add(boolQuery);
            }

            return searchRequest;
        }

        /// <summary>
        /// Sets exactly one bound chosen by dateRange and leaves the other three null; a DateRange
        /// value not handled by the switch yields an object with all four bounds null.
        /// </summary>
        private static DateRangeValues BuildDateRange(DateTime dateTime, DateRange dateRange)
        {
            var dateRangeValues = new DateRangeValues();

            switch (dateRange)
            {
                case DateRange.GreaterThan:
                    dateRangeValues.GreaterThan = dateTime;
                    break;
                case DateRange.GreaterThanOrEqual:
                    dateRangeValues.GreaterThanOrEqual = dateTime;
                    break;
                case DateRange.LessThan:
                    dateRangeValues.LessThan = dateTime;
                    break;
                case DateRange.LessThanOrEqual:
                    dateRangeValues.LessThanOrEqual = dateTime;
                    break;
            }
            
            return dateRangeValues;
        }
    }
}
