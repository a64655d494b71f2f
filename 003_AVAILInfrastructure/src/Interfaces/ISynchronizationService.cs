namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Synchronization service an index content service works with.
    /// </summary>
    public interface ISynchronizationService
    {
    }
}
