/*
 * Three thread choices: the publishing thread, the UI thread or a background thread.
 */
namespace AVAIL.Infrastructure.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }
}
