/*
 * Code-behind for a WPF user control that switches the group name, description and colour fields
 * into inline edit mode when clicked, and runs a cancellable edit session for the colour. The
 * colour session shares two fields: a captured colour and an edit flag. Opening the picker, or
 * focusing the colour box outside edit mode, captures the view model's current colour. Save runs a
 * shared command, while Cancel restores the captured colour.
 */
namespace Avail.UI.Views {

    /// <summary>
    /// Interaction logic for ChannelGroupDetailsView.xaml
    /// </summary>
    public partial class ChannelGroupDetailsView : System.Windows.Controls.UserControl, IView {

        #region Private members

        /// <summary>
        /// Set when the picker closes with a changed colour or the colour box gains focus; cleared
        /// only by Reset.
        /// </summary>
        private bool _isInEditModeColor;
        /// <summary>
        /// Holds the colour that Cancel restores; it stays empty until the picker opens or the
        /// colour box takes focus.
        /// </summary>
        private string _lastKnownSelectedColor = string.Empty;

        #endregion Private members

        public ChannelGroupDetailsView() {
            InitializeComponent();
        }

        #region Private methods

        private void GroupName_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            GroupName.IsInEditMode = true;
            // Marking the click handled keeps ancestor handlers of this routed event from running.
            e.Handled = true;
        }

        private void GroupDescription_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            GroupDescription.IsInEditMode = true;
            e.Handled = true;
        }

        private void GroupColor_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            GroupColor.IsInEditMode = true;
            e.Handled = true;
        }

        private void ColorPicker_Opened(object sender, System.Windows.RoutedEventArgs e) {
            var context = this.DataContext as ViewModels.ManageChannelGroupViewModel;
            // Captured before the user picks, so Cancel can restore the colour from before the
            // picker opened.
            _lastKnownSelectedColor = context.SelectedChannelGroup.Color;
            e.Handled = true;
        }

        private void ColorPicker_Closed(object sender, System.Windows.RoutedEventArgs e) {
            var context = this.DataContext as ViewModels.ManageChannelGroupViewModel;

            // Picking a colour that differs from the captured one starts an edit; closing with the
            // same colour leaves the flag as it was.
            if (_lastKnownSelectedColor != context.SelectedChannelGroup.Color) {
                IsInEditModeColor = true;
            }
            e.Handled = true;
        }

        private void ColorTextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
            // Capturing only when not already editing keeps later refocuses from overwriting the
            // original colour with one already changed.
            if (!IsInEditModeColor) {
                var context = this.DataContext as ViewModels.ManageChannelGroupViewModel;
                _lastKnownSelectedColor = context.SelectedChannelGroup.Color;
            }
            IsInEditModeColor = true;
            e.Handled = true;
        }

        private void SaveColorButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            // The edit flag is left unchanged here; only Reset clears it.
            Commands.ChannelGroupDetailsCommands.SaveCommand.Execute(null);
            e.Handled = true;
        }

        private void CancelSaveColorButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            Reset();
            e.Handled = true;
        }

        private void Reset() {
            IsInEditModeColor = false;
            var context = this.DataContext as ViewModels.ManageChannelGroupViewModel;
            // Writes the captured colour back into the view model. It is captured when the picker
            // opens or when the colour box takes focus outside edit mode.
            context.SelectedChannelGroup.Color = _lastKnownSelectedColor;
        }

        #endregion Private methods

        #region Public properties

        public bool IsInEditModeColor {
            get {
                return _isInEditModeColor;
            }
            set {
                _isInEditModeColor = value;
            }
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e) {

        }

        #endregion Public properties
    }
}
