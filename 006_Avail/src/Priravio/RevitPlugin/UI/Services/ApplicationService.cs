/*
 * Sealed application service with no behaviour of its own; constructing it runs the base
 * Initialize hook, which it does not override.
 */
using Autodesk.Revit.DB;
using Avail.RevitPlugin.UI.Interfaces;
using Avail.RevitPlugin.UI.ViewModels;

namespace Avail.RevitPlugin.UI.Services
{
    internal sealed class ApplicationService : AServiceBase, IApplicationService
    {
        public ApplicationService() : base()
        {

        }
    }
}
