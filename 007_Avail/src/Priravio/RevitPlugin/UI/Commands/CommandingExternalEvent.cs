/*
 * Turns a WPF command into a Revit external event. Execute only calls Raise; Revit later calls the
 * handler, which was given the execute delegate, with a UIApplication, outside the caller's stack.
 * The base command gets a null execute action because the work lives in the handler, while
 * canExecute is passed through unchanged. The generic form also stores the command parameter on
 * the handler before raising. Both forms log and swallow exceptions from Execute and follow the
 * dispose pattern, releasing the ExternalEvent once.
 */
using System;
using Autodesk.Revit.UI;
using AVAIL.UI.Core.Commands;
using Common.Logging;
using Avail.RevitPlugin.RevitExternalEventHandlers;

namespace Avail.RevitPlugin.UI.Commands
{
    public class CommandingExternalEvent : CommandBase, IDisposable
    {
        private static readonly ILog LOG = LogManager.GetLogger("Priravio.RevitPlugin.UI");

        private IExternalEventHandler mExternalEventHandler;
        private ExternalEvent mExternalEvent;
        private bool mIsDisposed = false;

        public CommandingExternalEvent(Action<UIApplication> execute, Func<bool> canExecute) : base(null, canExecute)
        {
            mExternalEventHandler = new ExternalEventHandler(execute);
            mExternalEvent = ExternalEvent.Create(mExternalEventHandler);
        }

        /// <summary>
        /// Returns as soon as the request is queued; the delegate has not run yet, so callers
        /// cannot see its effects at this point.
        /// </summary>
        public override void Execute(object parameter)
        {
            try
            {
                mExternalEvent.Raise();
            }
            catch (Exception e)
            {
                LOG.Error("Execute command exception occurred! - ERROR ", e);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only a disposing call frees the ExternalEvent. The finalizer path (disposing false)
        /// leaves it alone, and any later call returns at the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (mIsDisposed)
            {
                return;
            }

            if (disposing)
            {
                mExternalEvent.Dispose();
                mExternalEvent = null;
                mExternalEventHandler = null;
            }

            mIsDisposed = true;
        }

        ~CommandingExternalEvent()
        {
            Dispose(false);
        }
    }

    public class CommandingExternalEvent<T> : CommandBase<T>, IDisposable
    {
        private static readonly ILog LOG = LogManager.GetLogger("Priravio.RevitPlugin.UI");

        private ExternalEventHandler<T> mExternalEventHandler;
        private ExternalEvent mExternalEvent;
        private bool mIsDisposed = false;

        public CommandingExternalEvent(Action<UIApplication, T> execute, Func<bool> canExecute) : base(null, canExecute)
        {
            mExternalEventHandler = new ExternalEventHandler<T>(execute);
            mExternalEvent = ExternalEvent.Create(mExternalEventHandler);
        }

        public override void Execute(object parameter)
        {
            try
            {
                // Data holds a single value, set before Raise so it is in place when Revit calls
                // the handler; a second Execute before then overwrites it. A parameter of the
                // wrong type makes the cast throw, which is logged and skips Raise.
                mExternalEventHandler.Data = (T)parameter;
                mExternalEvent.Raise();
            }
            catch (Exception e)
            {
                LOG.Error("Execute command exception occurred! - ERROR ", e);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (mIsDisposed)
            {
                return;
            }

            if (disposing)
            {
                mExternalEvent.Dispose();
                mExternalEvent = null;
                mExternalEventHandler = null;
            }

            mIsDisposed = true;
        }

        ~CommandingExternalEvent()
        {
            Dispose(false);
        }
    }
}
