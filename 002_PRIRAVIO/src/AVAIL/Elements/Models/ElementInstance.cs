namespace AVAIL.Elements.Models
{
    /// <summary>
    /// One placed instance of an element; ParentId is the id of the element it was placed from.
    /// </summary>
    public class ElementInstance
    {
        public string UniqueId { get; set; }

        public string ParentId { get; set; }

        public string ParentName { get; set; }

        public string Name { get; set; }

        public string Room { get; set; }

        public string Level { get; set; }

        public string ItemType { get; set; }
    }
}
