/*
 * Code-behind for a toggle button that has an icon and tooltip pair for each of its two states and
 * reports every state change through one command. Checking runs ClickedCommand with
 * CheckedParameter, and unchecking runs it with UnCheckedParameter. These parameters default to
 * true and false, so a command bound without explicit parameters receives the new state as a boxed
 * bool.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;

namespace Avail.UI.Controls
{
    /// <summary>
    /// Interaction logic for IconToggleButton.xaml
    /// </summary>
    public partial class IconToggleButton
    {
        #region Dependency Properties
        
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(PackIconKind), typeof(IconToggleButton));
        public static readonly DependencyProperty CheckedIconProperty =
            DependencyProperty.Register("CheckedIcon", typeof(PackIconKind), typeof(IconToggleButton));
        public static readonly DependencyProperty TooltipProperty =
            DependencyProperty.Register("Tooltip", typeof(string), typeof(IconToggleButton));
        public static readonly DependencyProperty CheckedTooltipProperty =
            DependencyProperty.Register("CheckedTooltip", typeof(string), typeof(IconToggleButton));
        public static readonly DependencyProperty ClickedCommandProperty =
            DependencyProperty.Register("ClickedCommand", typeof(ICommand), typeof(IconToggleButton));
        /// <summary>
        /// With the defaults, a check followed by an uncheck executes the command with true and
        /// then false. Binding other values lets one command tell the two states apart by any
        /// object.
        /// </summary>
        public static readonly DependencyProperty CheckedParameterProperty =
            DependencyProperty.Register("CheckedParameter", typeof(object), typeof(IconToggleButton), new PropertyMetadata(true));
        public static readonly DependencyProperty UnCheckedParameterProperty =
            DependencyProperty.Register("UnCheckedParameter", typeof(object), typeof(IconToggleButton), new PropertyMetadata(false));
        /// <summary>
        /// IsChecked is registered without metadata, so it defaults to false and this class
        /// attaches no change callback to it.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(IconToggleButton));
        #endregion

        #region Properties
        public PackIconKind Icon
        {
            // The wrappers only forward to GetValue and SetValue. Values set by XAML bindings skip
            // them, so they must stay free of logic.
            get { return (PackIconKind)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        
        public PackIconKind CheckedIcon
        {
            get { return (PackIconKind)GetValue(CheckedIconProperty); }
            set { SetValue(CheckedIconProperty, value); }
        }

        public string Tooltip
        {
            get { return (string)GetValue(TooltipProperty); }
            set { SetValue(TooltipProperty, value); }
        }
        
        public string CheckedTooltip
        {
            get { return (string)GetValue(CheckedTooltipProperty); }
            set { SetValue(CheckedTooltipProperty, value); }
        }

        public ICommand ClickedCommand
        {
            get { return (ICommand)GetValue(ClickedCommandProperty); }
            set { SetValue(ClickedCommandProperty, value); }
        }

        public object CheckedParameter
        {
            get { return GetValue(CheckedParameterProperty); }
            set { SetValue(CheckedParameterProperty, value); }
        }
        
        public object UnCheckedParameter
        {
            get { return GetValue(UnCheckedParameterProperty); }
            set { SetValue(UnCheckedParameterProperty, value); }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        #endregion
        public IconToggleButton()
        {
            // InitializeComponent builds the XAML, which includes the toggle whose Checked and
            // Unchecked events reach the handlers below.
            InitializeComponent();
        }

        /// <summary>
        /// Each change of state runs the same command and only the parameter differs. The command
        /// is skipped while ClickedCommand is unbound or cannot execute.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // CanExecute is checked with the same parameter that Execute then receives, so a
            // command can refuse one state and accept the other.
            if (ClickedCommand != null && ClickedCommand.CanExecute(CheckedParameter))
                ClickedCommand.Execute(CheckedParameter);
        }
        
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // This mirrors the checked handler, with UnCheckedParameter in place of
            // CheckedParameter.
            if (ClickedCommand != null && ClickedCommand.CanExecute(UnCheckedParameter))
                ClickedCommand.Execute(UnCheckedParameter);
        }
    }
}
