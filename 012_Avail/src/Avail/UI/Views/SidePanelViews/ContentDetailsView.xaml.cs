using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Avail.UI.Commands;

namespace Avail.UI.Views.SidePanelViews
{
    /// <summary>
    /// Interaction logic for ContentDetailsView.xaml
    /// </summary>
    public partial class ContentDetailsView : UserControl, IView
    {
        public ContentDetailsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the details from the top again, as for a newly selected item.
        /// </summary>
        public void Reset()
        {
            DetailsScrollViewer.ScrollToTop();
        }

        /// <summary>
        /// Shows the "copied to clipboard" note for a moment, then fades it out.
        /// </summary>
        public void BeginClipboardAnimation()
        {
            var animation = new DoubleAnimation
            {
                From = 1,
                To = 0,
                BeginTime = TimeSpan.FromSeconds(1.5),
                Duration = TimeSpan.FromSeconds(0.2)
            };
            ClipboardGrid.BeginAnimation(OpacityProperty, animation);
        }

        /// <summary>
        /// An image dropped on the preview becomes the content's thumbnail.
        /// </summary>
        private void Preview_Drop(object sender, DragEventArgs e)
        {
            ContentDetailsCommands.PreviewDropCommand.TryExecute(e);
        }
    }
}
