namespace Avail.RevitPlugin.UI.ViewModels
{
    /// <summary>
    /// Image width in pixels; the value is passed to the export options as the pixel size.
    /// </summary>
    public enum PixelSize
    {
        Q512 = 512,
        Q1024 = 1024
    }
}
