namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for RequestAccessView.xaml
    /// </summary>
    public partial class RequestAccessView : DialogBase, IView
    {
        public RequestAccessView()
        {
            InitializeComponent();
        }
    }
}
