/*
 * Code-behind for a user control view that only loads its XAML.
 */
using AVAIL.UI.Core;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
  public partial class ContentView : UserControl, IView
  {
    public ContentView()
    {
      InitializeComponent();
    }
  }
}
