/*
 * Wraps a button that shows a Material Design pack icon and a tooltip, both supplied by the host
 * through dependency properties. A click is passed to ClickCommand together with
 * ClickCommandParameter, so the host decides what the click does.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;

namespace Avail.UI.Controls
{
    public partial class DarkIconButton : UserControl
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(PackIconKind), typeof(DarkIconButton));

        public static readonly DependencyProperty TooltipProperty =
            DependencyProperty.Register("Tooltip", typeof(string), typeof(DarkIconButton));

        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(DarkIconButton));

        /// <summary>
        /// Typed as object so that any value can be passed. Left unset it is null, and the command
        /// then receives null.
        /// </summary>
        public static readonly DependencyProperty ClickCommandParameterProperty =
            DependencyProperty.Register("ClickCommandParameter", typeof(object), typeof(DarkIconButton));

        public PackIconKind Icon
        {
            get { return (PackIconKind)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string Tooltip
        {
            get { return (string)GetValue(TooltipProperty); }
            set { SetValue(TooltipProperty, value); }
        }

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        public object ClickCommandParameter
        {
            get { return GetValue(ClickCommandParameterProperty); }
            set { SetValue(ClickCommandParameterProperty, value); }
        }

        public DarkIconButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the command with the parameter value read at click time, so rebinding
        /// ClickCommandParameter changes what the next click sends.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ClickCommand.Execute(ClickCommandParameter);
        }
    }
}
