/*
 * Handles a checkbox's Checked and Unchecked events and a selection change, keeping
 * SelectionOption, IsChecked and IsThreeState in step and reporting choices through
 * SelectionChangedCommand. Checking selects All and unchecking selects None, and each then
 * executes the command with that option. A selection change sets IsChecked from the current
 * option: All gives true, None gives false, and any other option gives null and executes the
 * command. A null IsChecked turns on three-state mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AVAIL.UI.Core;
using Avail.RevitPlugin.UI.Enums;

namespace Avail.RevitPlugin.UI.Controls
{
    /// <summary>
    ///     Interaction logic for CheckboxMenuControl.xaml
    /// </summary>
    public partial class CheckboxMenuControl : UserControl
    {
        public static readonly DependencyProperty SelectionChangedCommandProperty = DependencyProperty.Register(
            "SelectionChangedCommand",
            typeof(ICommand),
            typeof(CheckboxMenuControl));

        public static readonly DependencyProperty SelectionOptionProperty =
            DependencyProperty.Register(nameof(SelectionOption), typeof(SelectionOption), typeof(CheckboxMenuControl));

        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked),
            typeof(bool?), typeof(CheckboxMenuControl));

        public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register(nameof(IsThreeState),
            typeof(bool), typeof(CheckboxMenuControl));

        public CheckboxMenuControl()
        {
            InitializeComponent();
        }

        public ICommand SelectionChangedCommand
        {
            get => (ICommand) GetValue(SelectionChangedCommandProperty);
            set => SetValue(SelectionChangedCommandProperty, value);
        }

        public SelectionOption SelectionOption
        {
            get => (SelectionOption) GetValue(SelectionOptionProperty);
            // WPF bindings and styles write the dependency property directly, so this setter
            // logic, like the one on IsChecked, runs only for assignments made through the
            // property in code.
            set
            {
                // Single clears IsChecked to null before storing the option, which through the
                // IsChecked setter also turns IsThreeState on.
                if (value == SelectionOption.Single)
                {
                    IsChecked = null;
                }

                SetValue(SelectionOptionProperty, value);
            }
        }

        public bool? IsChecked
        {
            get => (bool?) GetValue(IsCheckedProperty);
            set
            {
                // IsThreeState tracks whether the value is null: null gives true, and true or
                // false give false.
                IsThreeState = value == null;
                SetValue(IsCheckedProperty, value);
            }
        }

        public bool IsThreeState
        {
            get => (bool) GetValue(IsThreeStateProperty);
            set => SetValue(IsThreeStateProperty, value);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionOption == SelectionOption.All)
            {
                IsChecked = true;
            }
            else if (SelectionOption == SelectionOption.None)
            {
                IsChecked = false;
            }
            else
            {
                // Only this branch executes the command here; the All and None branches just set
                // IsChecked.
                IsChecked = null;
                SelectOption();
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SelectionOption = SelectionOption.All;
            SelectOption();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SelectionOption = SelectionOption.None;
            SelectOption();
        }

        private void SelectOption()
        {
            // The current option is passed as the command parameter, and with no command set
            // nothing runs.
            SelectionChangedCommand?.TryExecute(SelectionOption);
        }
    }
}
