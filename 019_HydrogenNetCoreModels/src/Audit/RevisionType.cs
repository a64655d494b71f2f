namespace Hydrogen.Net.Core.Models.Audit
{
    /// <summary>
    /// What a revision did to the audited record.
    /// </summary>
    public enum RevisionType
    {
        Add,
        Modify,
        Delete
    }
}
