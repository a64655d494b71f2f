namespace Avail.UI
{
    /// <summary>
    /// Receives a link the application was started with; a second start hands its link to the
    /// running instance through this interface (IPC remoting).
    /// </summary>
    public interface ILinkHandler
    {
        void HandleLink(string link);
    }
}
