/*
 * Analytics event activity extended with the stream server, stream definition and a free-form
 * custom string.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.Stream.Infrastructure.Interfaces.Analytics
{
    public interface IStreamEventActivity : IAvailEventActivity
    {
        IStreamServer StreamServer { get; set; }
        IStreamDefinition StreamDefinition { get; set; }
        string StreamCustom { get; set; }
    }
}
