using System.Windows.Controls;
using Avail.UI.ViewModels;

namespace Avail.UI.Views.IndexViews
{
    /// <summary>
    /// The introduction page of the index wizard.
    /// </summary>
    public partial class IndexFirstStep : UserControl
    {
        public IndexFirstStep(IndexContentViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
