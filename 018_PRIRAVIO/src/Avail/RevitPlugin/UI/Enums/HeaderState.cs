namespace Avail.RevitPlugin.UI.Enums
{
    /// <summary>
    /// State of a header shown by the header display; no caller names a value yet.
    /// </summary>
    public enum HeaderState
    {
    }
}
