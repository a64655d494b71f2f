using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Models;
using System;

namespace Hydrogen.Net.Core.Events
{
    /// <summary>
    /// Groups the palette pub/sub events and their argument types as nested classes.
    /// </summary>
    public class PaletteEvents
    {
        public class SelectionChange : PubSubEvent<SelectionChangeEventArgs> { }

        /// <summary>
        /// The selected palette, and whether it opens in a new window.
        /// </summary>
        public class SelectionChangeEventArgs : EventArgs
        {
            public Palette Palette { get; set; }
            public bool IsNewWindow { get; set; }
        }
    }
}
