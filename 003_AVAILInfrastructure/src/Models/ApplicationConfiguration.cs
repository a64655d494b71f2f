/*
 * Configuration holder that carries a list of WebResource entries; the list stays null until
 * assigned.
 */
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Models
{
    public class ApplicationConfiguration
    {
        public List<WebResource> WebResources { get; set; }
    }
}
