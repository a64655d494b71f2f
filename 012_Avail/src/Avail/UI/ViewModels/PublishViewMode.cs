namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Which copy of a published channel is shown: the local source or the cloud channel.
    /// </summary>
    public enum PublishViewMode
    {
        Local,
        Cloud
    }
}
