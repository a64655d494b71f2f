namespace Avail.UI.Commands
{
    /// <summary>
    /// Commands of the channel marketplace; BrowseChannelsPresenter registers their handlers.
    /// </summary>
    public static class BrowseChannelsCommands
    {
        public static CompositeCommand HomeCommand = new CompositeCommand();

        public static CompositeCommand ChannelSelectionChangeCommand = new CompositeCommand();

        public static CompositeCommand ChannelDeselectionChangeCommand = new CompositeCommand();

        public static CompositeCommand GlobalLinkCommand = new CompositeCommand();

        public static CompositeCommand SubscribeChannelCommand = new CompositeCommand();
    }
}
