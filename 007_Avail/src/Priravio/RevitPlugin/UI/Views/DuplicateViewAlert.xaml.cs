/*
 * A topmost modal alert that shows a view name and an IsDrag flag, both bound from the window
 * itself; OK closes it with a true result.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for DuplicateViewAlert.xaml
    /// </summary>
    public partial class DuplicateViewAlert: DialogBase
    {
        private string _viewName;
        public string ViewName
        {
            get => _viewName;
            set => Set(ref _viewName, value);
        }
        
        private bool _isDrag;
        public bool IsDrag
        {
            get => _isDrag;
            set => Set(ref _isDrag, value);
        }

        /// <summary>
        /// isDrag defaults to false; both values are written to their fields before DataContext is
        /// assigned, so the bindings read them when the context is set.
        /// </summary>
        public DuplicateViewAlert(string viewName, bool isDrag = false)
        {
            InitializeComponent();
            _viewName = viewName;
            _isDrag = isDrag;
            DataContext = this;
            Topmost = true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
