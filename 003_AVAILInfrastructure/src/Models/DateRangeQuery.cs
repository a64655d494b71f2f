/*
 * Describes a date-range filter on one date field, added as a clause to a search request's Must
 * list. The Range dictionary is keyed by field name, and each key maps to up to four nullable
 * bounds. SearchBodyExtensions builds every instance with a single-entry Range. The GT/GTE/LT/LTE
 * accessors read that first entry back as formatted strings, and GetDateTimePeriod turns a
 * relative period into an absolute UTC starting point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AVAIL.Infrastructure.Models
{
    public class DateRangeQuery : QueryBase
    {
        /// <summary>
        /// Range keys; the same strings appear as SortDescriptor's date sort fields.
        /// </summary>
        public const string DATECREATED = "datecreated";
        public const string DATEMODIFIED = "datemodified";

        /// <summary>
        /// Operator names that also serve as the JSON property names on DateRangeValues.
        /// </summary>
        public const string GreaterThan = "gt";
        public const string GreaterThanOrEqual = "gte";
        public const string LessThan = "lt";
        public const string LessThanOrEqual = "lte";
        
        public Dictionary<string, DateRangeValues> Range { get; set; }

        /// <summary>
        /// Reads only the first Range entry, so any extra entries are ignored; an empty Range makes
        /// First() throw. Returns null when this bound is unset, otherwise a 24-hour timestamp with
        /// seconds and no offset. GTE, LT and LTE work the same way on their own bound.
        /// </summary>
        public string GT()
        {
            var singleItem = Range.First();
            return singleItem.Value.GreaterThan?.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public string GTE()
        {
            var singleItem = Range.First();
            return singleItem.Value.GreaterThanOrEqual?.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public string LT()
        {
            var singleItem = Range.First();
            return singleItem.Value.LessThan?.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public string LTE()
        {
            var singleItem = Range.First();
            return singleItem.Value.LessThanOrEqual?.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Counts back from the current UTC time, so two calls give slightly different results.
        /// Month and year steps use calendar arithmetic, so LastMonth is not a fixed number of
        /// days. An unknown value throws ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime GetDateTimePeriod(TimePeriod period)
        {
            var now = DateTime.UtcNow;
            
            switch (period)
            {
                case TimePeriod.LastHour:
                    return now.AddHours(-1);
                case TimePeriod.LastDay:
                    return now.AddHours(-24);
                case TimePeriod.LastWeek:
                    return now.AddDays(-7);
                case TimePeriod.LastMonth:
                    return now.AddMonths(-1);
                case TimePeriod.LastSixMonths:
                    return now.AddMonths(-6);
                case TimePeriod.LastYear:
                    return now.AddYears(-1);
                default:
                    throw new ArgumentOutOfRangeException(nameof(period), period, null);
            }
            
        }
    }

    /// <summary>
    /// BuildDateRange sets exactly one of these bounds per query and leaves the rest null.
    /// </summary>
    public class DateRangeValues
    {
        [JsonProperty(DateRangeQuery.GreaterThan)] public DateTime? GreaterThan { get; set; }
        [JsonProperty(DateRangeQuery.GreaterThanOrEqual)] public DateTime? GreaterThanOrEqual { get; set; }
        [JsonProperty(DateRangeQuery.LessThan)] public DateTime? LessThan { get; set; }
        [JsonProperty(DateRangeQuery.LessThanOrEqual)] public DateTime? LessThanOrEqual { get; set; }
    }
}
