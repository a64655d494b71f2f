/*
 * Plain window whose constructor only loads its XAML-defined layout.
 */
using System.Windows;

namespace Avail.UI.Views
{
    public partial class FullScreenWindow : Window
    {
        public FullScreenWindow()
        {
            InitializeComponent();
        }
    }
}
