/*
 * Code-behind for a user control with no logic beyond loading its layout.
 */
using System.Windows;
using System.Windows.Controls;
using Avail.UI.Interfaces;

namespace Avail.UI.Views
{
    public partial class IndexContentView : UserControl, IView
    {
        public IndexContentView()
        {
            InitializeComponent();
        }
    }
}
