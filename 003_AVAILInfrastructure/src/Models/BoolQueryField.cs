namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// The boolean search fields AddBoolQuery knows. Flag and Flagged are other names for Flags;
    /// Related and Groupable are other names for RelatedContent (same values).
    /// </summary>
    public enum BoolQueryField
    {
        Flags,
        RelatedContent,

        Flag = Flags,
        Flagged = Flags,
        Related = RelatedContent,
        Groupable = RelatedContent
    }
}
