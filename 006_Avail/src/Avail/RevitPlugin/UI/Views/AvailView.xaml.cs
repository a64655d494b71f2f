/*
 * Page that Revit hosts as a dockable pane. SetupDockablePane hands this page to Revit as the pane
 * content, docks it as a tab behind the Project Browser, and shows it at start only when
 * RevitApp.LaunchOnStartup is set. The constructor and the Loaded handler both tie
 * mainViewbox.ParentVisual to this page.
 */
using AVAIL.UI.Core;
using Avail.Plugin;
using Avail.Plugin.Attributes;
using Avail.RevitPlugin.UI.Helpers;
using Autodesk.Revit.UI;
using Common.Logging;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
  public partial class AvailView : Page, IView, IDockablePaneProvider
  {
    private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

    public AvailView()
    {
      InitializeComponent();
      ( mainViewbox ).ParentVisual = this;
    }

    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
      // Re-links the viewbox on load only if its parent reference was cleared after construction.
      if (mainViewbox.ParentVisual == null)
      {
        mainViewbox.ParentVisual = this;
      }
    }

    private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    private void ErrorRegion_Loaded(object sender, RoutedEventArgs e)
    {
    }

    public void BeginMessageAnimation(string storyboard)
    {
    }

    public void SetupDockablePane(DockablePaneProviderData data)
    {
      data.FrameworkElement = this;

      data.InitialState = new Autodesk.Revit.UI.DockablePaneState
      {
        DockPosition = DockPosition.Tabbed,
        TabBehind = ( Autodesk.Revit.UI.DockablePanes.BuiltInDockablePanes.ProjectBrowser ),
      };

      data.FrameworkElement = this;
      // Whether the pane appears on startup follows the plugin setting instead of a fixed value.
      data.VisibleByDefault = RevitApp.LaunchOnStartup;
    }
  }
}
