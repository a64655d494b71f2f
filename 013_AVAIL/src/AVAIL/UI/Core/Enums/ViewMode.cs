/*
 * Names item display modes; ChannelStateConstants uses Icon as the default.
 */
using System.Collections.Generic;

namespace AVAIL.UI.Core.Enums
{
    public enum ViewMode
    {
        List,
        Icon,
        LargeIcon,
        CardView,
        ListView,
        IconMedium,
        Normal
    }
}
