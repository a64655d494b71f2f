namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// One item of a palette's content listing (PaletteContentResponse).
    /// </summary>
    public class PaletteContent
    {
    }
}
