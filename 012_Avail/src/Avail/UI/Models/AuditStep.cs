namespace Avail.UI.Models
{
    /// <summary>
    /// Stage of a channel audit run.
    /// </summary>
    public enum AuditStep
    {
        PreProcess,
        UserAction,
        Completed
    }
}
