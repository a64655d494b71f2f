namespace AVAIL.Elements.Models
{
    /// <summary>
    /// One item of a project (family, type, view, sheet...); Entity names its kind.
    /// </summary>
    public class Element
    {
        public string Id { get; set; }

        public string ParentId { get; set; }

        public string Name { get; set; }

        public string Entity { get; set; }
    }
}
