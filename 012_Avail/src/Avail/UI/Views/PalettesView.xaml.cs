using System.Windows.Controls;
using Avail.UI.Interfaces;

namespace Avail.UI.Views
{
    public partial class PalettesView : UserControl, IView
    {
        /// <summary>
        /// Hosting view with no code-behind logic beyond its markup.
        /// </summary>
        public PalettesView()
        {
            this.InitializeComponent();
        }
    }
}
