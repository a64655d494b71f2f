namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Who may see a channel published to the cloud: only the plan's users, or the marketplace.
    /// </summary>
    public enum PublishAccess
    {
        Private,
        Marketplace
    }
}
