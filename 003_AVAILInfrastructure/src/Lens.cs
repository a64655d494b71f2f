using System;

namespace AVAIL.Infrastructure
{
    /// <summary>
    /// A web page shown in the side panel for a channel or a palette; BaseUrl is the page to load.
    /// </summary>
    public class Lens
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string BaseUrl { get; set; }
        public string HelpUrl { get; set; }
    }
}
