/*
 * Dialog view whose constructor only loads its XAML-defined content and sets no data context.
 */
using System.Windows;
using Avail.UI.Controls;
using Avail.UI.Interfaces;

namespace Avail.UI.Views
{
    public partial class AddContentToView : DialogBase, IView
    {
        public AddContentToView()
        {
            this.InitializeComponent();
        }


    }
}
