using System;
using AVAIL.Infrastructure;

namespace Avail.UI.Lenses
{
    /// <summary>
    /// A lens (a web page shown in the side panel) as a channel or palette lists it.
    /// </summary>
    public class LensModel
    {
        public LensModel(Lens lens)
        {
            Id = lens.Id;
            Name = lens.Name;
            Icon = lens.Icon;
            BaseUrl = lens.BaseUrl;
            HelpUrl = lens.HelpUrl;
        }

        public Guid Id { get; }

        public string Name { get; }

        public string Icon { get; }

        public string BaseUrl { get; }

        public string HelpUrl { get; }
    }
}
