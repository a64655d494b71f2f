using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Helpers;
using Common.Logging;

namespace Avail.RevitPlugin.UI.RevitCommands
{
    /// <summary>
    /// The ribbon's main button: shows or hides the plug-in's dock pane. While the plug-in is not
    /// connected it also launches the desktop app and restarts the connection. The pane's state
    /// is saved, so it is shown again when a document opens.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ToggleCommand : IExternalCommand
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin");

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var application = commandData.Application;
                RevitApp.UIApplication = application;

                if (!RevitApp.IsConnected && AvailDesktop.IsAvailDesktopInstalled() && !AvailDesktop.IsAvailDesktopRunning())
                {
                    var process = AvailDesktop.LaunchAvailDesktop("-login");
                    EventAggregator.GetEvent<Events.AvailEvents.RestartAvailConnection>().Publish(process != null);
                }

                var pane = application.GetDockablePane(AvailDockPanel.DOCKABLE_PANE_ID);
                if (pane.IsShown())
                {
                    pane.Hide();
                }
                else
                {
                    pane.Show();
                }

                var isShown = pane.IsShown();
                SavePanelState(isShown);
                EventAggregator.GetEvent<Events.AvailEvents.TogglePaneChange>().Publish(isShown);
                return Result.Succeeded;
            }
            catch (Exception e)
            {
                LOG.Error(e);
                message = e.Message;
                return Result.Failed;
            }
        }

        /// <summary>
        /// Registers the view as the plug-in's dock pane; must run during start-up.
        /// </summary>
        public static void RegisterDockablePane(UIControlledApplication application, IDockablePaneProvider view)
        {
            application.RegisterDockablePane(AvailDockPanel.DOCKABLE_PANE_ID, AvailDockPanel.DOCKABLE_PANE_TITLE, view);
            RevitApp.IsDockablePanelRegistered = true;
        }

        public static void ShowDockablePane(UIApplication application)
        {
            application.GetDockablePane(AvailDockPanel.DOCKABLE_PANE_ID).Show();
            SavePanelState(true);
            EventAggregator.GetEvent<Events.AvailEvents.TogglePaneChange>().Publish(true);
        }

        /// <summary>
        /// False before the host is idle (no UIApplication yet) or when the pane is not registered.
        /// </summary>
        public static bool IsPanelShown()
        {
            if (RevitApp.UIApplication == null || !RevitApp.IsDockablePanelRegistered)
            {
                return false;
            }

            return RevitApp.UIApplication.GetDockablePane(AvailDockPanel.DOCKABLE_PANE_ID).IsShown();
        }

        public static void SavePanelState(bool isShown)
        {
            Properties.Settings.Default.IsPanelShown = isShown;
            Properties.Settings.Default.Save();
        }

        public static bool GetSavedPanelState()
        {
            return Properties.Settings.Default.IsPanelShown;
        }

        public static void SavePanelFocusedState(bool isFocused)
        {
            Properties.Settings.Default.IsPanelFocused = isFocused;
            Properties.Settings.Default.Save();
        }
    }
}
