namespace Avail.UI.Interfaces
{
    /// <summary>
    /// Whether a screen is working on a request; commands of a busy screen are not run.
    /// </summary>
    public enum Status
    {
        NotBusy,
        Busy
    }
}
