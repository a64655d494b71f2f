/*
 * A window titled with the Revit view's title that hosts a Revit PreviewControl for the given
 * document and view id inside pcViewGrid.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Window hosting a preview of a view
    /// </summary>
    public partial class PreviewControlView : Window
    {
        public PreviewControlView(Document doc, View view)
        {
            InitializeComponent();

            this.Title = view.Title;
            PreviewControl pc = new PreviewControl(doc, view.Id);
            pcViewGrid.Children.Add(pc);
        }
    }
}
