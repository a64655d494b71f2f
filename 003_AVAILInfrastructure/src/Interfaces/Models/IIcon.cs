namespace AVAIL.Infrastructure.Interfaces.Models
{
    /// <summary>
    /// An image fetched for a URL.
    /// </summary>
    public interface IIcon
    {
        string Url { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        string Error { get; set; }
        int Bytes { get; set; }
        byte[] ImageData { get; set; }
    }
}
