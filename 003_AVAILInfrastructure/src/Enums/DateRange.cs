namespace AVAIL.Infrastructure.Enums
{
    /// <summary>
    /// Which side of a date a range filter keeps.
    /// </summary>
    public enum DateRange
    {
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual
    }
}
