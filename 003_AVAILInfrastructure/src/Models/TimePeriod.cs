namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// A span counted back from now; DateRangeQuery.GetDateTimePeriod turns it into a UTC instant.
    /// </summary>
    public enum TimePeriod
    {
        LastHour,
        LastDay,
        LastWeek,
        LastMonth,
        LastSixMonths,
        LastYear
    }
}
