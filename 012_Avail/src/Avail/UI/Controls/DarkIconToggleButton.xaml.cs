/*
 * Exposes a toggle button's look and command as bindable dependency properties: an icon, a
 * CheckedIcon, a tooltip and a click command. The code-behind holds no event handlers; it only
 * registers these properties and loads the markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;

namespace Avail.UI.Controls
{
    public partial class DarkIconToggleButton : UserControl
    {
        /// <summary>
        /// Registered without metadata, so Icon and CheckedIcon fall back to the enum's zero value,
        /// and Tooltip and ClickCommand fall back to null, until a host sets them.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(PackIconKind), typeof(DarkIconToggleButton));

        public static readonly DependencyProperty CheckedIconProperty =
            DependencyProperty.Register("CheckedIcon", typeof(PackIconKind), typeof(DarkIconToggleButton));

        public static readonly DependencyProperty TooltipProperty =
            DependencyProperty.Register("Tooltip", typeof(string), typeof(DarkIconToggleButton));

        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(DarkIconToggleButton));
        
        public PackIconKind Icon
        {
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

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        /// <summary>
        /// The markup's elements and their bindings to these properties exist only after
        /// InitializeComponent has run.
        /// </summary>
        public DarkIconToggleButton()
        {
            InitializeComponent();
        }
    }
}
