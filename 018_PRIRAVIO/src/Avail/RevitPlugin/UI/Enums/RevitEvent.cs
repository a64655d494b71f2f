namespace Avail.RevitPlugin.UI.Enums
{
    /// <summary>
    /// The host document or view event that triggers an update of the content window's mapping of
    /// existing items per document.
    /// </summary>
    public enum RevitEvent
    {
        DocumentOpening,
        DocumentOpened,
        DocumentClosing,
        ViewActivating,
        ViewActivated
    }
}
