using System;
using Autodesk.Revit.UI;

namespace Avail.RevitPlugin.RevitExternalEventHandlers
{
    /// <summary>
    /// Runs an action when the host raises the external event, i.e. on the host's main thread
    /// in a valid API context.
    /// </summary>
    public class ExternalEventHandler : IExternalEventHandler
    {
        private readonly Action<UIApplication> _execute;

        public ExternalEventHandler(Action<UIApplication> execute)
        {
            _execute = execute;
        }

        public void Execute(UIApplication app)
        {
            _execute(app);
        }

        public string GetName()
        {
            return _execute.Method.Name;
        }
    }
}
