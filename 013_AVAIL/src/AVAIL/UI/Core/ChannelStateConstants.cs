/*
 * Holds the default, minimum and maximum icon sizes and the default view mode for a channel's
 * display state.
 */
using System.Windows;

using AVAIL.UI.Core.Enums;

namespace AVAIL.UI.Core
{
    public struct ChannelStateConstants
    {
        public const double DEFAULT_MIN_ICON_SIZE = 1.0;
        public const double DEFAULT_MAX_ICON_SIZE = 2.1;
        public const double DEFAULT_ICON_SIZE = 1.0;

        public const ViewMode DEFAULT_VIEW_MODE = ViewMode.Icon;
    }
}
