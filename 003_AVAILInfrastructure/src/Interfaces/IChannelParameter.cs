/*
 * Key and value pair for a channel parameter, plus a read-only Count.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public interface IChannelParameter
    {
        string Key { get; set; }

        string Value { get; set; }

        int Count { get; }
    }
}
