/*
 * Modal notice about a view that binds ViewName and IsDrag from itself; OK closes it with a true
 * result.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for DuplicateViewAlert.xaml
    /// </summary>
    public partial class DuplicateViewAlert : DialogBase
    {
        private string _viewName;
        private bool _isDrag;

        public string ViewName
        {
            get => _viewName;
            set { Set(ref _viewName, value); }
        }

        public bool IsDrag
        {
            get => _isDrag;
            set { Set(ref _isDrag, value); }
        }

        /// <summary>
        /// isDrag is optional and defaults to false. Both values go into the backing fields before
        /// DataContext is set, so the first binding pass sees them.
        /// </summary>
        public DuplicateViewAlert(string viewName, bool isDrag = false)
        {
            InitializeComponent();
            _viewName = viewName;
            _isDrag = isDrag;
            DataContext = this;
            this.Topmost = true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
