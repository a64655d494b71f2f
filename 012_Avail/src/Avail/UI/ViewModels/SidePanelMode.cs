/*
 * Lists the states a side panel can be in, from closed through several content views.
 */
namespace Avail.UI.ViewModels
{
    public enum SidePanelMode
    {
        /// <summary>
        /// As the first value, Closed is zero and so the default.
        /// </summary>
        Closed,
        Properties,
        Preview,
        Comments,
        ChannelDetails,
        Downloads,
        SharedUsers,
        ExpandedPreview,
        TagEditor,
        Collapsed,
        Publish,
        Details,
        StreamDefinitionDetails,
        Lenses,
        ChannelGroupDetails,
        RelatedContent
    }
}
