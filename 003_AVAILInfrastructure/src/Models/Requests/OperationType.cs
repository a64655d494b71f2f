namespace AVAIL.Infrastructure.Models.Requests
{
    /// <summary>
    /// JSON Patch operations; ToOpString gives the lower-case name ("add", "remove", "replace").
    /// </summary>
    public enum OperationType
    {
        Add,
        Remove,
        Replace
    }
}
