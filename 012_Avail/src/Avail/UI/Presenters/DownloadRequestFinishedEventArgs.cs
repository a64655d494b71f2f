using System;
using AVAIL.Infrastructure.Interfaces;
using static Hydrogen.Net.Core.Events.ContentEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The end of one download request of a channel's content, raised by the object that ran it
    /// (sender); Error is set when it failed.
    /// </summary>
    public class DownloadRequestFinishedEventArgs : DownloadFinishedEventArgs
    {
        public DownloadRequestFinishedEventArgs(bool cancelled, Exception error, IContent content, IChannel destinationChannel = null)
            : base(cancelled, error, content, destinationChannel)
        {
        }
    }
}
