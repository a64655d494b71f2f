/*
 * Presents a filter toggle whose checked state, three-state mode, checked and unchecked commands
 * and ParameterViewModel all come from the host through dependency properties. The class only
 * registers these properties and loads the markup; no handler in this code runs either command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Avail.UI.ViewModels;

namespace Avail.UI.Controls
{
    public partial class FilterToggleButton : UserControl
    {
        /// <summary>
        /// Registered as a plain bool that defaults to false, without a flag that makes bindings
        /// two-way by default. A host binding must ask for Mode=TwoWay to receive the user's
        /// changes.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(FilterToggleButton));

        public static readonly DependencyProperty IsThreeStateProperty =
            DependencyProperty.Register("IsThreeState", typeof(bool), typeof(FilterToggleButton));

        public static readonly DependencyProperty CheckedCommandProperty =
            DependencyProperty.Register("CheckedCommand", typeof(ICommand), typeof(FilterToggleButton));

        public static readonly DependencyProperty UncheckedCommandProperty =
            DependencyProperty.Register("UncheckedCommand", typeof(ICommand), typeof(FilterToggleButton));

        /// <summary>
        /// The explicit PropertyMetadata(null) gives the same null default that the other
        /// reference-typed registrations get implicitly, so Parameter stays null until it is bound.
        /// </summary>
        public static readonly DependencyProperty ParameterProperty =
            DependencyProperty.Register("Parameter", typeof(ParameterViewModel), typeof(FilterToggleButton), new PropertyMetadata(null));
        
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public bool IsThreeState
        {
            get { return (bool)GetValue(IsThreeStateProperty); }
            set { SetValue(IsThreeStateProperty, value); }
        }

        public ICommand CheckedCommand
        {
            get { return (ICommand)GetValue(CheckedCommandProperty); }
            set { SetValue(CheckedCommandProperty, value); }
        }

        public ICommand UncheckedCommand
        {
            get { return (ICommand)GetValue(UncheckedCommandProperty); }
            set { SetValue(UncheckedCommandProperty, value); }
        }

        public ParameterViewModel Parameter
        {
            get { return (ParameterViewModel)GetValue(ParameterProperty); }
            set { SetValue(ParameterProperty, value); }
        }

        public FilterToggleButton()
        {
            InitializeComponent();
        }
    }
}
