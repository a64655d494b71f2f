using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AVAIL.Infrastructure;
using Avail.UI.ViewModels;

namespace Avail.UI.Controls.CreationWizard
{
    /// <summary>
    /// Stream wizard step: the keyword tags given to the streamed content. Enter adds the typed
    /// tag.
    /// </summary>
    public partial class Tags : UserControl, IValidator
    {
        public Tags()
        {
            InitializeComponent();
        }

        private CreationWizardViewModel ViewModel => DataContext as CreationWizardViewModel;

        public bool HasError()
        {
            return false;
        }

        private void TagTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && ViewModel != null && !string.IsNullOrWhiteSpace(ViewModel.AddTagText))
            {
                ViewModel.AddTag(ViewModel.AddTagText);
                e.Handled = true;
            }
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is ParameterViewModel tag)
            {
                ViewModel?.RemoveTag(tag);
            }
        }
    }
}
