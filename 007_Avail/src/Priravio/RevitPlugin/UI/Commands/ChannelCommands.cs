/*
 * Holds one static CompositeCommand for each gesture of the channel view: the channel combo box,
 * the main content list, the icon slider, and the toolbar and menu buttons. Because the fields are
 * static, each instance is created once, when the class is first used. It is then the same object
 * for every caller in the process, so separate views and view models can reach it without holding
 * references to one another.
 */
using AVAIL.UI.Core.Commands;

namespace Avail.RevitPlugin.UI.Commands
{
    class ChannelCommands
    {
        #region COMBO BOX
        public static CompositeCommand ChannelSelectionChangeCommand = new CompositeCommand();
        #endregion

        #region MAIN LIST
        public static CompositeCommand ContentSelectionChangedCommand = new CompositeCommand();
        #endregion

       
        #region ICON SLIDER
        public static CompositeCommand IconSliderChangedCommand = new CompositeCommand();
        #endregion

        #region BUTTON COMMANDS
        public static CompositeCommand DoubleClickCommand = new CompositeCommand();
        public static CompositeCommand DownloadCommand = new CompositeCommand();
        public static CompositeCommand DragCommand = new CompositeCommand();
        public static CompositeCommand OpenLocationCommand = new CompositeCommand();
        public static CompositeCommand RefreshChannelCommand = new CompositeCommand();
        public static CompositeCommand ScrollCommand = new CompositeCommand();
        public static CompositeCommand SearchCommand = new CompositeCommand();
        public static CompositeCommand PinChannelCommand = new CompositeCommand();
        public static CompositeCommand PinChannelMenuCommand = new CompositeCommand();
        public static CompositeCommand ClearSelectedFiltersCommand = new CompositeCommand();
        #endregion
    }
}
