/*
 * Holds view-mode and item-size settings as bindable dependency properties and passes user actions
 * on its inner controls to commands supplied by the owner. A finished slider drag, a combo box
 * selection change and a toggle click each hand the sending control to a command through
 * TryExecute, while a button click only opens the size popup. The toggle path also writes ViewMode
 * itself before invoking the view-mode command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Avail.UI.ViewModels;

namespace Avail.UI.Controls
{
    /// <summary>
    /// Interaction logic for ViewModeControl.xaml
    /// </summary>
    public partial class ViewModeControl : UserControl
    {
        public static readonly DependencyProperty SizeChangedCommandProperty =
            DependencyProperty.Register("SizeChangedCommand", typeof(ICommand), typeof(ViewModeControl));

        public static readonly DependencyProperty ViewModeChangedCommandProperty =
            DependencyProperty.Register("ViewModeChangedCommand", typeof(ICommand), typeof(ViewModeControl));

        public static readonly DependencyProperty ViewModeProperty =
            DependencyProperty.Register("ViewMode", typeof(ViewMode), typeof(ViewModeControl));

        /// <summary>
        /// Registered without metadata, so Size starts at 0.0 and ViewMode at its enum's default
        /// member until set.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(double), typeof(ViewModeControl));

        /// <summary>
        /// Both flags default to true through PropertyMetadata, so they read true unless the owner
        /// sets them false.
        /// </summary>
        public static readonly DependencyProperty CanChangeViewModeProperty =
            DependencyProperty.Register("CanChangeViewMode", typeof(bool), typeof(ViewModeControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsListViewModeResizeEnabledProperty =
            DependencyProperty.Register("IsListViewModeResizeEnabled", typeof(bool), typeof(ViewModeControl), new PropertyMetadata(true));

        public ViewModeControl()
        {
            InitializeComponent();
        }

        public ICommand SizeChangedCommand
        {
            get { return (ICommand)GetValue(SizeChangedCommandProperty); }
            set { SetValue(SizeChangedCommandProperty, value); }
        }

        public ICommand ViewModeChangedCommand
        {
            get { return (ICommand)GetValue(ViewModeChangedCommandProperty); }
            set { SetValue(ViewModeChangedCommandProperty, value); }
        }

        public ViewMode ViewMode
        {
            get { return (ViewMode)GetValue(ViewModeProperty); }
            set { SetValue(ViewModeProperty, value); }
        }

        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public bool CanChangeViewMode
        {
            get { return (bool)GetValue(CanChangeViewModeProperty); }
            set { SetValue(CanChangeViewModeProperty, value); }
        }
        
        public bool IsListViewModeResizeEnabled
        {
            get { return (bool)GetValue(IsListViewModeResizeEnabledProperty); }
            set { SetValue(IsListViewModeResizeEnabledProperty, value); }
        }

        /// <summary>
        /// The null-conditional skips the call when no command is bound; the slider is passed as
        /// the command parameter.
        /// </summary>
        private void IconSlider_DragCompleted(object sender, RoutedEventArgs e)
        {
            (SizeChangedCommand)?.TryExecute(sender);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SliderPopUp.IsOpen = true;
            // Marking the routed event handled stops it from bubbling to ancestor elements once
            // the popup is open.
            e.Handled = true;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (ViewModeChangedCommand)?.TryExecute(sender);
        }

        private void ViewModeToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Primitives.ToggleButton toggleButton)
            {
                // IsChecked is a nullable bool, so an indeterminate state counts as unchecked:
                // null gives false, which selects ViewMode.Collection.
                var isChecked = toggleButton.IsChecked == true;
                ViewMode = isChecked ? ViewMode.List : ViewMode.Collection;
                // ViewMode is assigned first, so anything reading this property while the command
                // runs sees the new mode.
                ViewModeChangedCommand?.TryExecute(sender);
            }
        }
    }
}
