using AVAIL.UI.Core.Commands;

namespace Avail.UI.Commands
{
    /// <summary>
    /// Palette commands.
    /// </summary>
    public class PaletteCommands
    {
        /// <summary>
        /// Commands Applicable when single palette is active
        /// </summary>
        public static readonly CompositeCommand SearchAccountUsersCommand = new CompositeCommand();
        /// <summary>
        /// The add user command
        /// </summary>
        public static readonly CompositeCommand AddUserCommand = new CompositeCommand();

        /// <summary>
        /// The remove user command
        /// </summary>
        public static readonly CompositeCommand RemoveUserCommand = new CompositeCommand();

        /// <summary>
        /// Shows the users of the palette (the parameter) to add and remove them.
        /// </summary>
        public static readonly CompositeCommand ManageUsersCommand = new CompositeCommand();

        /// <summary>
        /// The navigate to single palette command.
        /// </summary>
        public static readonly CompositeCommand NavigateToSinglePaletteCommand = new CompositeCommand();

        /// <summary>
        /// The navigate to main palettes command.
        /// </summary>
        public static readonly CompositeCommand NavigateToMainPalettesCommand = new CompositeCommand();

        /// <summary>
        /// The open palette in command.
        /// </summary>
        public static readonly CompositeCommand OpenNewWindowPaletteCommand = new CompositeCommand();

    }
}
