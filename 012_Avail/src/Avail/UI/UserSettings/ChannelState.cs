/*
 * Holds one channel's saved view: filter parameters, search text, view mode, icon ratio, filter
 * wrapping and key-card layout. Both constructors reset every field to fixed defaults through
 * Initialize. Only after that do they set the channel id, so a new state always starts in
 * LargeIcon mode at the default icon size, with wrapping and key cards on, four columns and an
 * empty search term.
 */
using System;
using System.Collections.Generic;
using Avail.UI.ViewModels;
using Hydrogen.Net.Core.Models;

namespace Avail.UI.UserSettings
{
    /// <summary>
    /// Holds channel state information.
    /// </summary>
    public class ChannelState
    {
        /// <summary>
        /// Id of the channel.
        /// </summary>
        public Guid ChannelId { get; set; }

        /// <summary>
        /// View mode of the channel.
        /// </summary>
        public ViewMode ViewMode { get; set; }

        public double IconRatio { get; set; }

        public List<Parameter> Parameters { get; set; }

        public string SearchTerm { get; set; }

		public bool WrapFilters { get; set; }
        public bool ShowKeyCards { get; set; }

        public int KeyCardColumns { get; set; }

        public ChannelState() : this(Guid.Empty)
        {
        }

        public ChannelState(Guid channelId)
        {
            // Initialize sets ChannelId to Guid.Empty, so the id has to be assigned after this
            // call or it would be lost.
            Initialize();
            ChannelId = channelId;
        }

        /// <summary>
        /// Initializes the ChannelState.
        /// </summary>
        private void Initialize()
        {
            Parameters = new List<Parameter>();
            SearchTerm = string.Empty;
            ChannelId = Guid.Empty;
            ViewMode = ViewMode.LargeIcon;
            IconRatio = IconStateConstants.DEFAULT_ICON_SIZE;
            WrapFilters = true;
            ShowKeyCards = true;
            KeyCardColumns = 4;
        }

        /// <summary>
        /// Clears the parameters.
        /// </summary>
        public void ClearParameters()
        {
            // Empties the existing list rather than replacing it, so any holder of the same list
            // reference sees it cleared.
            Parameters.Clear();
        }
    }
}
