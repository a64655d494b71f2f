namespace AVAIL.Infrastructure.Models.Requests
{
    /// <summary>
    /// Outcome of one element of a bulk content request (ElementStatus.Status).
    /// </summary>
    public enum OperationStatus
    {
    }
}
