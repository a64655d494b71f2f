namespace Avail.UI.ViewModels
{
    /// <summary>
    /// What a search is limited to.
    /// </summary>
    public enum SearchScopeType
    {
        Channel,
        ChannelGroup,
        Application,
        Stream
    }
}
