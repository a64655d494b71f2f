/*
 * Rescan states for a stream definition; Initialized is zero, the enum's default.
 */
namespace Avail.Stream
{
    public enum StreamDefinitionRescanState
    {
        Initialized,
        InProgress,
        Complete,
        Cancelled,
        StartRescanNow
    }
}
