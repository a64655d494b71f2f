using Avail.UI.ViewModels;

namespace Avail.UI.UserSettings
{
    /// <summary>
    /// Icon slider bounds: the default 1.6 lies between 1.1 and 2.1, and a 0.25 tick gives four
    /// steps across that range.
    /// </summary>
    public class IconStateConstants
    {
        /// <summary>
        /// Default min icon size.
        /// </summary>
        public const double DEFAULT_MIN_ICON_SIZE = 1.1;

        /// <summary>
        /// Default max icon size.
        /// </summary>
        public const double DEFAULT_MAX_ICON_SIZE = 2.1;

        /// <summary>
        /// Default icon size.
        /// </summary>
        public const double DEFAULT_ICON_SIZE = 1.6;

        /// <summary>
        /// Default tick frequency.
        /// </summary>
        public const double DEFAULT_TICK_FREQUENCY = .25;

        /// <summary>
        /// Default view mode.
        /// </summary>
        public const ViewMode DEFAULT_VIEW_MODE = ViewMode.LargeIcon;
    }
}
