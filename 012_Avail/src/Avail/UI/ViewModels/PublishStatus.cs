namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Whether a channel shown in the publish wizard is published to the cloud.
    /// </summary>
    public enum PublishStatus
    {
        Published,
        Unpublished
    }
}
