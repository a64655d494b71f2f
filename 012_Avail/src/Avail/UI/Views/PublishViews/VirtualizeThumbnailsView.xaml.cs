using System.Windows.Controls;
using Avail.UI.ViewModels;

namespace Avail.UI.Views.PublishViews
{
    /// <summary>
    /// The thumbnail upload (or removal) step of the publish wizard; Step says which of the four
    /// thumbnail steps it shows.
    /// </summary>
    public partial class VirtualizeThumbnailsView : UserControl
    {
        public VirtualizeThumbnailsView(int step)
        {
            InitializeComponent();
            Step = step;
            IsDelete = step == (int)PublishSteps.DeleteVirtualized || step == (int)PublishSteps.DeleteSelectedVirtualized;
            MessageText.Text = IsDelete
                ? "Remove the uploaded thumbnails from the cloud?"
                : "Upload the thumbnails to the cloud?";
        }

        public int Step { get; }

        public bool IsDelete { get; }
    }
}
