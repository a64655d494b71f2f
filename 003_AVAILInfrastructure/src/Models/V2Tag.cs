namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// Tag key/value together with the number of content items counted for it.
    /// </summary>
    public class V2Tag
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public int ContentCount { get; set; }
    }
}
