namespace Hydrogen.Net.Core.Models.Audit
{
    /// <summary>
    /// Where a commit stands; a commit starts as New.
    /// </summary>
    public enum CommitState
    {
        New
    }
}
