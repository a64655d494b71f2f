namespace Avail.UI.Models
{
    /// <summary>
    /// Whose items a list shows.
    /// </summary>
    public enum CreatorEnum
    {
        None,
        CurrentUser,
        OtherUsers
    }

    /// <summary>
    /// An entry of the "created by" filter box.
    /// </summary>
    public class CreatedByFilter
    {
        public CreatedByFilter(string description, CreatorEnum creatorEnum)
        {
            Description = description;
            CreatorEnum = creatorEnum;
        }

        public string Description { get; }

        public CreatorEnum CreatorEnum { get; }

        public override string ToString() => Description;
    }
}
