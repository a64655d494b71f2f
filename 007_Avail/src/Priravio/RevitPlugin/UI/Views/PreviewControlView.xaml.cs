/*
 * A plain window, not a DialogBase, that shows a live Revit preview of one view from a document,
 * titled with that view's title.
 */
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for PreviewControlView.xaml
    /// </summary>
    public partial class PreviewControlView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="view"></param>
        public PreviewControlView(Document doc, View view)
        {
            InitializeComponent();
            Title = view.Title;

            // The preview is built from the document and the view's id, then hosted as a child of
            // the pcViewGrid panel.
            Autodesk.Revit.UI.PreviewControl previewControl =
                new Autodesk.Revit.UI.PreviewControl(doc, view.Id);

            pcViewGrid.Children.Add(previewControl);
        }
    }
}
