namespace Avail.RevitPlugin.UI.Enums
{
    /// <summary>
    /// Background colours a schedule view can be given before it is exported as an image, as the
    /// host's colour integer (red + green * 256 + blue * 65536).
    /// </summary>
    public enum ScheduleBackgroundColor
    {
        White = 16777215
    }
}
