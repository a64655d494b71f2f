namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Kind of entry in the search box lists; the numeric order is the order the lists sort by.
    /// </summary>
    public enum SearchItemType
    {
        Textbox,
        RecentSearch,
        Channel,
        ChannelGroup,
        Application,
        ChannelParameter,
        Stream
    }
}
