using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;

namespace Avail.RevitPlugin.UI.Events.AnalyticsEvents
{
    /// <summary>
    /// An analytics activity and the content it is about (null for application events).
    /// </summary>
    public class SendAnalyticsEventArgs
    {
        public PluginContentDTO Content { get; set; }
        public IPluginEventActivity Activity { get; set; }
    }
}
