using System.Windows;
using System.Windows.Controls;
using AVAIL.Infrastructure;
using Avail.UI.ViewModels;

namespace Avail.UI.Controls.CreationWizard
{
    /// <summary>
    /// Stream wizard step: the inclusion and exclusion filter groups; every filter must be valid.
    /// </summary>
    public partial class Filters : UserControl, IValidator
    {
        public Filters()
        {
            InitializeComponent();
        }

        private CreationWizardViewModel ViewModel => DataContext as CreationWizardViewModel;

        public bool HasError()
        {
            return ViewModel?.ValidateFilterGroups() == false;
        }

        /// <summary>
        /// Selects the Include panel button again.
        /// </summary>
        public void ResetSelectedFiltersPanelButton()
        {
            IncludeRadioButton.IsChecked = true;
        }

        private void IncludeRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.ActiveFilterGroupsPanel = FilterType.Include;
            }
        }

        private void ExcludeRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.ActiveFilterGroupsPanel = FilterType.Exclude;
            }
        }

        private void AddGroupButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel?.AddFilterGroup(FilterAssociation.And);
        }
    }
}
