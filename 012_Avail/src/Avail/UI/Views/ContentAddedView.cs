/*
 * Dialog that only loads its XAML layout on the DialogBase base, with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Avail.UI.Controls;
using Avail.UI.Interfaces;
using MaterialDesignThemes.Wpf;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for ContentAddedView.xaml
    /// </summary>
    public partial class ContentAddedView : DialogBase, IView
    {
        public ContentAddedView() : base()
        {
            InitializeComponent();
        }
    }
}
