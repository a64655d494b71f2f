namespace Avail.UI.Lenses
{
    /// <summary>
    /// The content item selected while a lens is open; sent to the page as JSON.
    /// </summary>
    public class LensContent
    {
        public string ContentId { get; set; }
    }
}
