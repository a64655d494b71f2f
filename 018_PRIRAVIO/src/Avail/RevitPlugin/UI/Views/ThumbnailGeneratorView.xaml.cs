using AVAIL.UI.Core;
using AVAIL.UI.Core.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for ThumbnailGeneratorView.xaml
    /// </summary>
    public partial class ThumbnailGeneratorView : DialogBase, IView
    {
        public ThumbnailGeneratorView()
        {
            InitializeComponent();
        }
    }
}
