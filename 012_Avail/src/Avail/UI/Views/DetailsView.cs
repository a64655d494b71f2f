/*
 * Code-behind for the details view that only loads its XAML layout; everything else is left to the
 * markup and its bindings.
 */
using Avail.UI.Commands;
using Avail.UI.Helpers;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;
using Hydrogen.Net.Core;
using Common.Logging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AVAIL.Infrastructure.Models;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for DetailsView.xaml
    /// </summary>
    public partial class DetailsView : UserControl, IView
    {
        #region constructors
        public DetailsView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
