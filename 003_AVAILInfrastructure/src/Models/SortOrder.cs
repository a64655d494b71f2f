namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// Asc is 0 and Desc is 1, so a ListSortDirection value casts straight to it.
    /// </summary>
    public enum SortOrder
    {
        Asc,
        Desc
    }
}
