using System.Diagnostics;
using System.Reflection;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Services;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.Views;
using Common.Logging;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Avail.RevitPlugin.UI.RevitCommands
{
    /// <summary>
    /// ReadOnly mode means the command cannot open transactions, so it can only read from the
    /// model.
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class AboutCommand : IExternalCommand
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin");
        public Result Execute(
          ExternalCommandData revit,
          ref string message,
          ElementSet elements)
        {
            Autodesk.Revit.ApplicationServices.Application app = revit.Application.Application;
            FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // The host's VersionNumber string follows a space, so the title changes with each
            // Revit release.
            string prodName = "AVAIL for Revit " + app.VersionNumber;
            string prodVersion = fileInfo.ProductVersion;
            string copyRight = fileInfo.LegalCopyright;
            Window Dlg = new About(prodName, prodVersion, copyRight)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            Dlg.ShowDialog();

            return Result.Succeeded;
        }
    }
}
