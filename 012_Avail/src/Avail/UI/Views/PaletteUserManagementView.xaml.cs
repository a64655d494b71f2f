/*
 * Dialog view whose constructor only loads its XAML layout and assigns no data context here.
 */
using System.Windows;
using Avail.UI.Controls;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{
    public partial class PaletteUserManagementView : DialogBase, IView
    {
        #region Constructors

        public PaletteUserManagementView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
