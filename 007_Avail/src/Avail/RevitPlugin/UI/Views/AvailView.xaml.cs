/*
 * Hosts the plugin's main WPF content as a Revit dockable pane. The constructor and the Loaded
 * handler make sure mainViewbox has this view as its parent visual, and SetupDockablePane hands
 * the view to Revit along with its initial docking state. A view model is attached through IView,
 * whose DataContext forwards to the element's own DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Avail.RevitPlugin.UI.Commands;
using Avail.RevitPlugin.UI.ViewModels;
using Autodesk.Revit.UI;
using AVAIL.UI.Core;
using KeyEventHandler = System.Windows.Input.KeyEventHandler;
using AVAIL.UI.Core.Extensions;
using Common.Logging;
using AVAIL.UI.Core.Helpers;
using Avail.RevitPlugin.UI.Helpers;


namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for AvailView.xaml
    /// </summary>
    public partial class AvailView : IView, IDockablePaneProvider
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

        public AvailView()
        {
            this.InitializeComponent();

            // Linked from construction; Page_Loaded only re-links it if it has become null by
            // then.
            mainViewbox.ParentVisual = this;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (mainViewbox.ParentVisual == null)
            {
                mainViewbox.ParentVisual = this;
            }
        }

        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <inheritdoc />
        object IView.DataContext
        {
            // The explicit implementation lets code holding the view as IView set the WPF
            // DataContext that bindings use.
            get { return base.DataContext; }
            set { base.DataContext = value; }
        }

        private void ErrorRegion_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void BeginMessageAnimation(string storyboard)
        {
        }
        /// <summary>
        /// IDockablePaneProvider implementation method.
        /// This method initializes dockable pane provided by the add-in.
        /// </summary>
        /// <param name="data">Dockable pane provider data</param>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            // The pane opens as a tab grouped behind Revit's Project Browser.
            data.InitialState = new DockablePaneState()
            {
                DockPosition = DockPosition.Tabbed,
                TabBehind = Autodesk.Revit.UI.DockablePanes.BuiltInDockablePanes.ProjectBrowser
            };

            data.FrameworkElement = this;
            // Whether the pane shows when Revit starts follows RevitApp.LaunchOnStartup.
            data.VisibleByDefault = RevitApp.LaunchOnStartup;
        }
    }
}
