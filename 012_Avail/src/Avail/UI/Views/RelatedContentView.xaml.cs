using System.Windows;
using System.Windows.Controls;
using Avail.UI.Commands;
using Avail.UI.Models;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{
    /// <summary>
    /// The related content side panel.
    /// </summary>
    public partial class RelatedContentView : UserControl, IView
    {
        public RelatedContentView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Content dragged from a channel becomes related to the content shown.
        /// </summary>
        private void RelatedContentView_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(typeof(AvailRelatedContentDragFormat)) is AvailRelatedContentDragFormat data)
            {
                ChannelCommands.AddRelatedContentCommand.TryExecute(new AddRelatedContentRequest(data));
            }
        }
    }
}
