/*
 * Revit external command that opens the thumbnail generator window modally and then closes it.
 * Execute puts a new presenter in a static field. Start shows its view only if CheckStatus passes,
 * and Close runs after the dialog returns. Execute reports Succeeded whether or not the window was
 * shown.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Models;
using Avail.RevitPlugin.UI.Presenters;
using Common.Logging;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Avail.RevitPlugin.UI.RevitCommands
{
    [Transaction(TransactionMode.Manual)]
    public class BatchImageProcessCommand : IExternalCommand
    {

        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin");
        /// <summary>
        /// Replaced on every Execute, so Start and Close always act on the presenter from the
        /// latest run.
        /// </summary>
        private static ThumbnailGeneratorPresenter Presenter;
        public Result Execute(
          ExternalCommandData revit,
          ref string message,
          ElementSet elements)
        {
            Presenter = new ThumbnailGeneratorPresenter();
            Start();
            Close();
            return Result.Succeeded;
        }

        /// <summary>
        /// Launches the thumbnail generator when its status check passes.
        /// </summary>
        public void Start()
        {
            if (Presenter.CheckStatus())
            {
                DialogAction();
            }
        }

        private void DialogAction()
        {
            Presenter.View.Activate();
            Presenter.View.ShowDialog();
        }

        /// <summary>
        /// Handles close on the thumbnail generator. Closes the windows on the main UI thread.
        /// </summary>
        public void Close()
        {
            Thread.Sleep(400);
                
            if (Presenter.View != null)
            {
                // Invoke runs the close synchronously on the view's dispatcher thread, because a
                // WPF window must be closed by the thread that owns it.
                Presenter.View.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => Presenter.View.Close()));
            }
            
        }
    }
}
