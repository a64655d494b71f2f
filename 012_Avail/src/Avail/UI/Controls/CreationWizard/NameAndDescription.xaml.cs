using System.Windows.Controls;
using AVAIL.Infrastructure;
using Avail.UI.ViewModels;

namespace Avail.UI.Controls.CreationWizard
{
    /// <summary>
    /// Stream wizard step: the definition's name and description. A name is required.
    /// </summary>
    public partial class NameAndDescription : UserControl, IValidator
    {
        public NameAndDescription()
        {
            InitializeComponent();
        }

        public bool HasError()
        {
            return string.IsNullOrWhiteSpace((DataContext as CreationWizardViewModel)?.StreamDefinition?.Name);
        }
    }
}
