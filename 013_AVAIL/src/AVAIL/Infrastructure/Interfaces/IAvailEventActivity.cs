using AVAIL.Infrastructure.Enums;

namespace AVAIL.Infrastructure.Interfaces;

/// <summary>
/// Interface for describing an AVAIL Event. The object simply
/// houses the information around the event being performed, but
/// is agnostic to the process of this even being performed.
/// </summary>
public interface IAvailEventActivity : IEventActivity
{
    /// <summary>
    /// The channel that the event is being performed on (if relevant)
    /// </summary>
    IChannel Channel { get; set; }

    /// <summary>
    /// The content that the event is being performed on (if relevant)
    /// </summary>
    IContent Content { get; set; }

    /// <summary>
    /// The parameter that the event is being performed on (if relevant)
    /// </summary>
    IParameter Parameter { get; set; }

    /// <summary>
    /// The new parameter of the event that is being performed on (if relevant)
    /// </summary>
    IParameter NewParameter { get; set; }
}
