using System.Windows;
using System.Windows.Controls;
using AVAIL.Infrastructure;
using Avail.UI.ViewModels;

namespace Avail.UI.Controls.CreationWizard
{
    /// <summary>
    /// Stream wizard step: the folders the definition watches. At least one valid folder is
    /// required.
    /// </summary>
    public partial class Directories : UserControl, IValidator
    {
        public Directories()
        {
            InitializeComponent();
        }

        private CreationWizardViewModel ViewModel => DataContext as CreationWizardViewModel;

        public bool HasError()
        {
            var vm = ViewModel;
            return vm?.StreamDefinition == null
                || vm.StreamDefinition.Directories.Count == 0
                || vm.InvalidLocalDirectorySelected
                || vm.InvalidDFSDirectorySelected
                || vm.InvalidDFSNamespaceSelected;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ViewModel?.AddDirectory(dialog.SelectedPath);
                }
            }
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is StreamDirectoryViewModel directory)
            {
                ViewModel?.RemoveDirectory(directory);
            }
        }
    }
}
