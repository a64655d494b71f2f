using Autodesk.Revit.DB;
using Priravio.RevitPlugin.UI.Interfaces;
using Priravio.RevitPlugin.UI.ViewModels;

namespace Priravio.RevitPlugin.UI.Services
{
    /// <summary>
    /// Concrete application service; all setup happens through the base constructor's call to
    /// Initialize.
    /// </summary>
    internal sealed class ApplicationService : AServiceBase, IApplicationService
    {
        public ApplicationService() : base()
        {

        }
    }
}
