/*
 * An event activity that also carries the channel, the content, a parameter and a new parameter.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public interface IAvailEventActivity : IEventActivity
    {
        IChannel Channel { get; set; }
        IContent Content { get; set; }
        IParameter Parameter { get; set; }
        IParameter NewParameter { get; set; }
    }
}
