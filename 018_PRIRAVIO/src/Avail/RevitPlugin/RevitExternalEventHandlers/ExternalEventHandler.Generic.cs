using System;
using Autodesk.Revit.UI;

namespace Avail.RevitPlugin.RevitExternalEventHandlers
{
    /// <summary>
    /// Runs an action with the value last put in Data when the host raises the external event.
    /// </summary>
    public class ExternalEventHandler<T> : IExternalEventHandler
    {
        private readonly Action<UIApplication, T> _execute;

        public ExternalEventHandler(Action<UIApplication, T> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// The argument for the next run; set it before raising the event.
        /// </summary>
        public T Data { get; set; }

        public void Execute(UIApplication app)
        {
            _execute(app, Data);
        }

        public string GetName()
        {
            return _execute.Method.Name;
        }
    }
}
