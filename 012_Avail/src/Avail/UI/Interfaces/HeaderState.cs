namespace Avail.UI.Interfaces
{
    /// <summary>
    /// State of a header; no state is defined yet.
    /// </summary>
    public enum HeaderState
    {
    }
}
