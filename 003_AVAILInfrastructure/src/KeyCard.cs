namespace AVAIL.Infrastructure
{
    /// <summary>
    /// One card of a key card layout; selecting it filters on the tag TagKey = TagValue.
    /// </summary>
    public class KeyCard
    {
        public string TagKey { get; set; }
        public string TagValue { get; set; }
    }
}
