using System.Windows;
using System.Windows.Controls;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{
    /// <summary>
    /// Creating or editing a stream definition (full view).
    /// </summary>
    public partial class StreamCreateView : UserControl, IView
    {
        public StreamCreateView()
        {
            InitializeComponent();
        }

        private StreamDefinitionViewModel Definition => (DataContext as StreamCreateViewModel)?.Definition;

        private void AddDirectoryButton_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Definition?.Directories.Add(new StreamDirectoryViewModel(dialog.SelectedPath, true));
                }
            }
        }

        private void RemoveDirectoryButton_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is StreamDirectoryViewModel directory)
            {
                Definition?.Directories.Remove(directory);
            }
        }
    }
}
