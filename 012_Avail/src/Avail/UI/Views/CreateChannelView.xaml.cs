namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for CreateChannelView.xaml
    /// </summary>
    public partial class CreateChannelView : DialogBase, IView
    {
        public CreateChannelView()
        {
            InitializeComponent();
        }
    }
}
